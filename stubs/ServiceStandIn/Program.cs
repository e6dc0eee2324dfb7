// Runs the stand-in for the hosted tracker service (a server that cannot be had here) on
// 127.0.0.1 at the port given on the command line.
using System;
using System.Linq;
using System.Threading;

namespace ServiceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: ServiceStandIn.exe PORT");
                return 2;
            }
            using (var service = new Service(port))
            {
                service.Start();
                var admin = service.Records("users").First(user => (int)user["id"] == 1);
                Console.WriteLine("Listening on {0}", service.BaseUrl);
                Console.WriteLine("Admin user name: {0}, password: {1}", admin["login_id"], admin["password"]);
                Console.WriteLine("Press Enter or Ctrl-C to stop.");
                // With no console input (run in the background) it runs until it is killed.
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            return 0;
        }
    }
}
