/*
 * String helpers for JSON deserialization, UTF-8 Base64 encoding and decoding, and splitting a
 * full name on spaces. The JSON helper can first narrow the text to a nested node named by a
 * JsonClass path on the target type.
 */
using MigrateOnTime.Utility.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MigrateOnTime.Utility.Extensions
{
    public static class StringExtensions
    {
        public static T DeserializeToJson<T>(this string content)
        {
            var jsonClass = typeof(T)
                .GetCustomAttributes(typeof(JsonClassAttribute), true)
                .FirstOrDefault();

            string path = jsonClass == null ? null : ((JsonClassAttribute)jsonClass).Path;
            // Example: with [JsonClass("data.items")], content {"data":{"items":[...]}} is
            // narrowed to the items array before being deserialized as T. JObject.Parse requires
            // the top level to be a JSON object.
            if (!string.IsNullOrWhiteSpace(path))
            {
                JObject obj = JObject.Parse(content);
                JToken token = null;
                // Empty segments are dropped, so "data..items" walks the same two names as
                // "data.items".
                var splittedPaths = path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string nextPath in splittedPaths)
                    token = token == null ? obj[nextPath] : token[nextPath];

                content = token.ToString();
            }

            return JsonConvert.DeserializeObject<T>(content);
        }

        public static string EncodeBase64(this string value)
        {
            // UTF-8, so non-ASCII characters such as accents survive the round trip.
            var data = Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(data);
        }

        public static string DecodeFrom64(this string value)
        {
            // Throws FormatException when the input is not valid Base64.
            var data = Convert.FromBase64String(value);
            return Encoding.UTF8.GetString(data);
        }

        public static string ParseFirstName(this string value)
        {
            // Split always returns at least one element, so "Ann Lee" gives "Ann" and a single
            // word gives itself.
            string[] nameParts = value.Split(' ');
            return nameParts.HasAny() ? nameParts[0] : string.Empty;
        }

        public static string ParseLastName(this string value)
        {
            // A bracketed part counts as one token, e.g. "Ann [Van Dyke]" gives "[Van Dyke]"; the
            // last token is the last name.
            if (value.Contains('[') || value.Contains(']'))
            {
                var matches = Regex.Matches(value, @"\[[^\]]+\]|\S+");
                if (matches.Count == 2)
                    return matches[1].Value;
                // With more than two tokens, the last one is taken. A single token falls through
                // to string.Empty.
                if (matches.Count > 2)
                    return matches[matches.Count - 1].Value;
            }
            else
            {
                // Example: "Ann Lee" gives "Lee", "Ann B Lee" gives "Lee", and a lone "Ann" gives
                // string.Empty.
                string[] nameParts = value.Split(' ');
                if (nameParts.Length == 2)
                    return nameParts[1];
                if (nameParts.Length > 2)
                    return nameParts[nameParts.Length - 1];
            }
            return string.Empty;
        }
    }
}
