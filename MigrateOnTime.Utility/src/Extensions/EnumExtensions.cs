using System;
using System.ComponentModel;
using System.Linq;

namespace MigrateOnTime.Utility.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Returns the Description attribute text of an enum value, or its name when there is none.
        /// A combined flags value gives the texts of the flags it holds, separated by spaces.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo == null)
            {
                return string.Join(" ", Enum.GetValues(value.GetType()).Cast<Enum>()
                    .Where(flag => Convert.ToInt64(flag) != 0 && value.HasFlag(flag))
                    .Select(flag => flag.GetDescription()));
            }

            var values = (DescriptionAttribute[])fieldInfo
                .GetCustomAttributes(typeof(DescriptionAttribute), true);
            return values.Any()
                ? values.First().Description
                : value.ToString();
        }
    }
}
