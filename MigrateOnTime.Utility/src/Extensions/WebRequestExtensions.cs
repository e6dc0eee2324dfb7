/*
 * Thin HTTP helpers over WebRequest. Each verb method sets the method and fetches the response
 * stream; Post writes a body first. The typed overloads then read that stream and deserialize it
 * from JSON through the stream and string extensions.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace MigrateOnTime.Utility.Extensions
{
    public static class WebRequestExtensions
    {
        /// <summary>
        /// Returns the raw response stream, which the caller must close.
        /// </summary>
        public static Stream Get(this WebRequest request)
        {
            request.Method = "GET";
            return request.MakeRequest();
        }

        public static T Get<T>(this WebRequest request)
        {
            request.Method = "GET";
            return request.MakeRequest<T>();
        }

        public static T Post<T>(this WebRequest request, object content)
        {
            // SetContent opens the request stream, so the body has to be written here, before
            // MakeRequest calls GetResponse.
            request.Method = "POST";
            request.SetContent(content);
            return request.MakeRequest<T>();
        }

        public static T Delete<T>(this WebRequest request)
        {
            request.Method = "DELETE";
            return request.MakeRequest<T>();
        }

        public static Stream MakeRequest(this WebRequest request)
        {
            // For HTTP requests, GetResponse throws WebException on error statuses, so failed
            // calls surface as exceptions rather than streams.
            var response = request.GetResponse();
            return response.GetResponseStream();
        }

        public static T MakeRequest<T>(this WebRequest request)
        {
            // DeserializeToJson closes the response stream once it has been read.
            return request.MakeRequest().DeserializeToJson<T>();
        }

        /// <summary>
        /// Must be called before GetResponse. The content type is set before the request stream
        /// is obtained, and that stream is closed once written.
        /// </summary>
        public static void SetContent(this WebRequest request, object content)
        {
            if (content is Stream)
            {
                // Stream content is sent as raw bytes, copied from the stream's current position.
                request.ContentType = "application/octet-stream";
                using (var stream = request.GetRequestStream())
                {
                    (content as Stream).CopyTo(stream);
                }
                return;
            }

            UTF8Encoding encoding = new UTF8Encoding();
            // Any other object is serialized to JSON, and WebName makes the header read
            // application/json; charset=utf-8.
            request.ContentType = "application/json; charset=" + encoding.WebName;
            var data = encoding.GetBytes(JsonConvert.SerializeObject(content));
            using (var stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
        }
    }
}
