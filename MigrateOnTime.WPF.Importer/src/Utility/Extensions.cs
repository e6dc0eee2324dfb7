namespace MigrateOnTime.WPF.Importer.Utility
{
    using System;

    public static class Extensions
    {
        /// <summary>
        /// Removes one pair of enclosing double quotes, e.g. "\"abc\"" becomes "abc". A lone "\""
        /// is no pair and is kept as it is.
        /// </summary>
        public static string RemoveQuotes(this string value)
        {
            if (value.Length > 1 && value.StartsWith("\"") && value.EndsWith("\""))
            {
                return value.Substring(1, value.Length - 2);
            }

            return value;
        }
    }
}
