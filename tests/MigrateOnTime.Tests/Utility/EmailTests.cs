/*
 * Tests two e-mail senders. SmtpEmailSender runs in a separate AppDomain that loads the test
 * assembly's config file, and talks to a one-session SMTP listener bound to the configured port,
 * which hands back the whole dialogue for assertions. The failure test depends on nothing
 * listening on that port, so the delivery test stops its listener in a finally block.
 * InMemoryEmailSender keeps the last accepted message in a static Email property, which a rejected
 * send sets back to null.
 */
using MigrateOnTime.Utility.Email;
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
    /// U1: e-mail through SMTP from the test assembly's config file, and in memory.
    /// </summary>
    [Collection("Utility")]
    public class EmailTests
    {
        // The port of system.net/mailSettings in the test project's App.config.
        private const int SmtpPort = 25025;

        /// <summary>
        /// Every message has the same sender, one Cc address, subject and body; only To varies, and
        /// NewEmail() with no arguments gives an empty To array, which serves as the no-recipient
        /// case.
        /// </summary>
        private static Email NewEmail(params string[] to) => new Email
        {
            From = "importer@example.com",
            To = to,
            Cc = new[] { "lead@example.com" },
            Subject = "Import finished",
            Message = "Users imported."
        };

        /// <summary>
        /// Sends through SmtpEmailSender in a fresh AppDomain that reads the test assembly's config
        /// file: under the test host, Mono's System.Web, once used (HttpUtility in
        /// UriBuilderExtensions.AddParameters), swaps in a configuration system that no longer reads it.
        /// </summary>
        public class IsolatedSender : MarshalByRefObject
        {
            /// <summary>
            /// This runs inside the other domain. Because the class derives from
            /// MarshalByRefObject, the caller holds a proxy, and only the string array and the bool
            /// cross the boundary.
            /// </summary>
            public bool Send(string[] to) => new SmtpEmailSender().SendEmail(NewEmail(to));
        }

        private static bool SendFromConfig(params string[] to)
        {
            // The same base directory lets the new domain load the test assembly, and the current
            // domain's config file supplies the mailSettings that SmtpEmailSender reads.
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            };
            var domain = AppDomain.CreateDomain("smtp", null, setup);
            try
            {
                // The type is created in the new domain by the assembly's full name, so the SMTP
                // code loads there and not in the test domain.
                var sender = (IsolatedSender)domain.CreateInstanceAndUnwrap(typeof(IsolatedSender).Assembly.FullName, typeof(IsolatedSender).FullName);
                return sender.Send(to);
            }
            finally
            {
                // Unloading in finally frees the domain even when Send throws, so each call starts
                // with a fresh one.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// A minimal SMTP server for one session: answers every command with 250 and gives back
        /// the commands and message it was sent.
        /// </summary>
        private static Task<string> ReceiveOne(TcpListener listener)
        {
            // The accept and the session run on a pool thread while the test thread sends. The
            // listener must already be started, or the client's connect is refused.
            return Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    var received = new StringBuilder();
                    // SMTP clients wait for the 220 greeting before sending their first command.
                    writer.WriteLine("220 localhost");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        received.AppendLine(line);
                        // QUIT is answered with 221 and ends the loop without the 250 reply that
                        // other commands get.
                        if (line.StartsWith("QUIT"))
                        {
                            writer.WriteLine("221 bye");
                            break;
                        }
                        // After DATA, the 354 reply asks for the message, whose lines are recorded
                        // up to the lone "." that ends it. The 250 reply below then acknowledges
                        // the message.
                        if (line.StartsWith("DATA"))
                        {
                            writer.WriteLine("354 end with .");
                            while ((line = reader.ReadLine()) != ".")
                                received.AppendLine(line);
                        }
                        // Every other command, such as EHLO, MAIL FROM or RCPT TO, is accepted
                        // with 250, which is all the sender needs to go on.
                        writer.WriteLine("250 ok");
                    }
                    return received.ToString();
                }
            });
        }

        [Fact]
        public async Task SmtpEmailSender_DeliversToConfiguredServer()
        {
            // This binds the fixed port from App.config, so the sender in the other domain reaches
            // this listener.
            var listener = new TcpListener(IPAddress.Loopback, SmtpPort);
            listener.Start();
            try
            {
                // The session is started before the send so that an accept is already pending when
                // the client connects.
                var session = ReceiveOne(listener);

                Assert.True(SendFromConfig("admin@example.com"));

                // The session ends when the client sends QUIT, which happens inside the send.
                var received = await session;
                Assert.Contains("RCPT TO:<admin@example.com>", received);
                // The Cc address also arrives as its own RCPT TO, so Cc recipients are delivered
                // through the same envelope.
                Assert.Contains("RCPT TO:<lead@example.com>", received);
                Assert.Contains("Subject: Import finished", received);
                Assert.Contains("Users imported.", received);
            }
            finally
            {
                // Stopping in finally releases the port. The failure test needs that port free so
                // that its third send fails.
                listener.Stop();
            }
        }

        [Fact]
        public void SmtpEmailSender_GivesFalseWithoutRecipientOrServerOrForMalformedAddress()
        {
            // The call with no recipients passes an empty To array.
            Assert.False(SendFromConfig());
            Assert.False(SendFromConfig("not an address"));
            // Nothing listens on the configured port here, so the send fails.
            Assert.False(SendFromConfig("admin@example.com"));
        }

        [Fact]
        public void InMemoryEmailSender_KeepsLastAcceptedEmail()
        {
            var sender = new InMemoryEmailSender();
            var first = NewEmail("a@example.com");
            var second = NewEmail("b@example.com");

            Assert.True(sender.SendEmail(first));
            Assert.True(sender.SendEmail(second));
            Assert.Same(second, InMemoryEmailSender.Email);

            // A send with no recipients returns false and also clears the static Email, so the
            // last accepted message does not survive a rejected one.
            Assert.False(sender.SendEmail(NewEmail()));
            Assert.Null(InMemoryEmailSender.Email);
        }
    }
}
