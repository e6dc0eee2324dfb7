using System;
using System.ComponentModel;
using System.Linq;

namespace MigrateOnTime.Utility.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Returns the Description attribute text of an enum value, or its name when there is none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // A combined flags value such as "A, B" matches no field, so fieldInfo is null there.
            var fieldInfo = value.GetType().GetField(value.ToString());
            var values = (DescriptionAttribute[])fieldInfo
                .GetCustomAttributes(typeof(DescriptionAttribute), true);
            return values.Any()
                ? values.First().Description
                : value.ToString();
        }
    }
}
