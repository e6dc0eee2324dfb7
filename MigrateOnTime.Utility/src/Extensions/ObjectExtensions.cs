namespace MigrateOnTime.Utility.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Null gives the empty string rather than throwing.
        /// </summary>
        public static string ToNullSafeString(this object value)
        {
            return value == null ? string.Empty : value.ToString();
        }
    }
}
