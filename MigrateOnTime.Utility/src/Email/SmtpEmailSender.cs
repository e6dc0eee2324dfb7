/*
 * Delivers an Email through System.Net.Mail by copying its fields into a MailMessage. Any failure,
 * including a null or empty To list, is returned as false rather than thrown.
 */
using MigrateOnTime.Utility.Extensions;
using System.Net.Mail;

namespace MigrateOnTime.Utility.Email
{
    public class SmtpEmailSender:IEmailSender
    {
        /// <summary>
        /// One SmtpClient per sender, built with the parameterless constructor, so host and
        /// delivery settings come from the application's mail configuration.
        /// </summary>
        private readonly SmtpClient client = new SmtpClient();

        #region IEmailSender Implementation

        public bool SendEmail(Email email)
        {
            if (!email.To.HasAny())
                return false;

            MailMessage mailmessage = new MailMessage();
            try
            {
                mailmessage.Subject = email.Subject;
                // Address parsing runs inside the try too, so a malformed From, To or Cc address
                // returns false like a failed send.
                mailmessage.From = new MailAddress(email.From);

                email.To.ForEach(to => mailmessage.To.Add(new MailAddress(to)));
                // A null Cc list adds nothing, because ForEach returns early on null.
                email.Cc.ForEach(cc => mailmessage.CC.Add(new MailAddress(cc)));
                mailmessage.Body = email.Message;

                client.Send(mailmessage);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Disposed in finally so the message is released whether Send succeeded or threw.
                mailmessage.Dispose();
            }
        }

        #endregion
    }
}
