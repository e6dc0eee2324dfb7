/*
 * Names, as a dot-separated path, the JSON node that DeserializeToJson picks out before
 * deserializing the marked class.
 */
using System;

namespace MigrateOnTime.Utility.Json
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class JsonClassAttribute:Attribute
    {
        public string Path
        {
            get;
            private set;
        }

        /// <summary>
        /// An empty path makes DeserializeToJson use the whole document.
        /// </summary>
        public JsonClassAttribute()
            : this(string.Empty)
        { }

        public JsonClassAttribute(string path)
        {
            Path = path;
        }
    }
}
