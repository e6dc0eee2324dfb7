namespace MigrateOnTime.OnTimeApi.Helpers
{
    using System;
    using System.IO;
    using System.Net;
    using MigrateOnTime.Utility.Extensions;

    /// <summary>
    /// The request helpers of MigrateOnTime.Utility, with a failed response's body read as TError
    /// and thrown as OnTimeException.
    /// </summary>
    public static class WebRequestExtensions
    {
        public static T Get<T, TError>(this WebRequest request)
        {
            return Send<T, TError>(() => request.Get<T>());
        }

        public static T Post<T, TError>(this WebRequest request, object content)
        {
            return Send<T, TError>(() => request.Post<T>(content));
        }

        public static T Delete<T, TError>(this WebRequest request)
        {
            return Send<T, TError>(() => request.Delete<T>());
        }

        /// <summary>
        /// A failure without a response, e.g. a refused connection, is thrown as it is.
        /// </summary>
        private static T Send<T, TError>(Func<T> send)
        {
            try
            {
                return send();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                string body;
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    body = reader.ReadToEnd();
                }
                throw new OnTimeException<TError>(string.Format("{0} {1}", ex.Message, body), body.DeserializeToJson<TError>(), ex);
            }
        }
    }
}
