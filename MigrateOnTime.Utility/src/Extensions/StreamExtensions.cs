/*
 * Reads a whole stream as UTF-8 text and closes the stream even when reading fails. The text is
 * then parsed by the string DeserializeToJson.
 */
using System.IO;
using System.Text;

namespace MigrateOnTime.Utility.Extensions
{
    public static class StreamExtensions
    {
        public static T DeserializeToJson<T>(this Stream stream)
        {
            var reader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));

            string response;
            try
            {
                response = reader.ReadToEnd();
            }
            finally
            {
                stream.Close();
            }

            return response.DeserializeToJson<T>();
        }
    }
}
