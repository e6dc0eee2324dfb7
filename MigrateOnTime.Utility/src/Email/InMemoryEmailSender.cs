/*
 * Keeps the last accepted Email in a static property shared by all instances instead of delivering
 * it, and returns false when the To list is null or empty.
 */
using MigrateOnTime.Utility.Extensions;

namespace MigrateOnTime.Utility.Email
{
    public class InMemoryEmailSender:IEmailSender
    {
        public static Email Email
        {
            get;
            set;
        }

        #region IEmailSender Implementation

        public bool SendEmail(Email email)
        {
            // Cleared first so that a rejected call leaves null rather than the previous message.
            Email = null;
            if (!email.To.HasAny())
                return false;

            try
            {
                Email = email;
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
