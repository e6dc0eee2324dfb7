using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.OnTimeApi.Repository;
using ServiceStandIn;

namespace MigrateOnTime.Tests.OnTimeApi
{
    /// <summary>
    /// One service stand-in per test class, on a free port of 127.0.0.1.
    /// </summary>
    public class StandIn : IDisposable
    {
        public StandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // xunit runs a shadow copy of the assemblies, without the seed beside them.
            Service = new Service(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
            Service.Start();
        }

        public Service Service { get; private set; }

        /// <summary>
        /// A client as a caller sets one up, signed in as admin by password.
        /// </summary>
        public OnTime SignedIn(IRepository repository = null)
        {
            var onTime = new OnTime(repository ?? new InMemoryRepository()) { Url = Service.BaseUrl + "/", ClientId = "tests" };
            onTime.ObtainAccessTokenFromUsernamePassword("admin", "secret", ScopeEnum.DataRead | ScopeEnum.DataWrite);
            return onTime;
        }

        /// <summary>
        /// Signs in on the service's page, as the login window does, and reads the code it
        /// redirects with.
        /// </summary>
        public string AuthorizationCode(string clientId, string redirectUri)
        {
            var request = (HttpWebRequest)WebRequest.Create(Service.BaseUrl + "/auth");
            request.Method = "POST";
            request.AllowAutoRedirect = false;
            request.ContentType = "application/x-www-form-urlencoded";
            var form = Encoding.UTF8.GetBytes(string.Format("client_id={0}&redirect_uri={1}&username=admin&password=secret",
                Uri.EscapeDataString(clientId), Uri.EscapeDataString(redirectUri)));
            using (var body = request.GetRequestStream())
            {
                body.Write(form, 0, form.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                // The redirect may have no scheme, e.g. "www.telrino.com?code=...".
                return Regex.Match(response.Headers["Location"], "[?&]code=([^&]+)").Groups[1].Value;
            }
        }

        public void Dispose()
        {
            Service.Dispose();
        }
    }
}
