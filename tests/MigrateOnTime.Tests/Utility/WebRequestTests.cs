/*
 * Tests the Get and Post request extensions against an HttpListener on a free loopback port. The
 * listener echoes each request's method, content type and body as JSON under "data". Send arms one
 * answer before making the call and waits for it afterwards, so each call is served exactly once.
 */
using MigrateOnTime.Utility.Extensions;
using MigrateOnTime.Utility.Json;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MigrateOnTime.Tests.Utility
{
    /// <summary>
    /// U3: the web-request helpers against a small HttpListener on 127.0.0.1 that answers each
    /// request with what it was sent, inside a "data" object.
    /// </summary>
    public class WebRequestTests : IDisposable
    {
        /// <summary>
        /// The helpers read the object under "data", matching the anonymous wrapper the listener
        /// writes.
        /// </summary>
        [JsonClass("data")]
        public class Echo
        {
            public string Method { get; set; }

            public string ContentType { get; set; }

            public string Body { get; set; }
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly string url;

        public WebRequestTests()
        {
            // Port 0 makes the system pick a free port. The probe is stopped so HttpListener can
            // bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private Echo Send(Func<WebRequest, Echo> call)
        {
            // The context is awaited before the request is sent, so the listener is ready when the
            // call arrives.
            var answer = listener.GetContextAsync().ContinueWith(task =>
            {
                var context = task.Result;
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var echo = new { data = new Echo { Method = context.Request.HttpMethod, ContentType = context.Request.ContentType, Body = body } };
                var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(echo));
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            });
            // The call runs on this thread and blocks until the echo has been written and the
            // response closed.
            var result = call(WebRequest.Create(url + "api"));
            // Waiting makes sure the handler has finished, and an exception thrown in the handler
            // surfaces here.
            answer.Wait();
            return result;
        }

        [Fact]
        public void Get_ReadsJsonAnswer()
        {
            Assert.Equal("GET", Send(request => request.Get<Echo>()).Method);
        }

        [Fact]
        public void Post_SendsObjectAsJsonAndStreamAsRawBytes()
        {
            var json = Send(request => request.Post<Echo>(new { Name = "Ann" }));
            Assert.Equal("POST", json.Method);
            // An object is sent as JSON with a UTF-8 content type. A Stream is sent as its raw
            // bytes with application/octet-stream.
            Assert.Equal("application/json; charset=utf-8", json.ContentType);
            Assert.Equal("{\"Name\":\"Ann\"}", json.Body);

            var raw = Send(request => request.Post<Echo>(new MemoryStream(Encoding.ASCII.GetBytes("file bytes"))));
            Assert.Equal("application/octet-stream", raw.ContentType);
            Assert.Equal("file bytes", raw.Body);
        }
    }
}
