/*
 * Defines how an Email is delivered, with success or failure reported as a bool.
 */
namespace MigrateOnTime.Utility.Email
{
    public interface IEmailSender
    {
        bool SendEmail(Email email);
    }
}
