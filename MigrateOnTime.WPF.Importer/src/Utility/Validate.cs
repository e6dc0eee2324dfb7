/*
 * Checks an imported user's first name, last name, email and login id, records each failure as a
 * note on the user, and returns whether all four checks passed. Every check runs even after an
 * earlier one fails, so a single call collects all problems.
 */
namespace MigrateOnTime.WPF.Importer.Utility
{
    using System.Text.RegularExpressions;
    using MigrateOnTime.WPF.Importer.Models;

    public static class Validate
    {
        private const string MissingFirstName = "Missing first name value";
        private const string MissingLastName = "Missing last name value";
        private const string InvalidEmailAddress = "Invalid email address";
        private const string MissingLoginId = "Missing login Id value";

        /// <summary>
        /// Matched case-insensitively. The part before @ is either a quoted string or characters
        /// with no leading, trailing or doubled dot. The domain must end with a dot and a part of
        /// letters and dots that starts and ends with a letter.
        /// </summary>
        private const string EmailPattern = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";

        public static bool User(User user)
        {
            var dataOkay = true;

            if (string.IsNullOrWhiteSpace(user.FirstName))
            {
                // A note is added only when it is absent, so validating the same user again adds
                // no duplicates. Notes from earlier failures stay on the user even after the field
                // is corrected.
                if (!user.Notes.Contains(MissingFirstName))
                {
                    user.Notes.Add(MissingFirstName);
                }

                dataOkay = false;
            }

            if (string.IsNullOrWhiteSpace(user.LastName))
            {
                if (!user.Notes.Contains(MissingLastName))
                {
                    user.Notes.Add(MissingLastName);
                }

                dataOkay = false;
            }

            if (!Regex.IsMatch(user.Email, Validate.EmailPattern, RegexOptions.IgnoreCase))
            {
                if (!user.Notes.Contains(InvalidEmailAddress))
                {
                    user.Notes.Add(InvalidEmailAddress);
                }

                dataOkay = false;
            }

            if (string.IsNullOrWhiteSpace(user.LoginId))
            {
                if (!user.Notes.Contains(MissingLoginId))
                {
                    user.Notes.Add(MissingLoginId);
                }

                dataOkay = false;
            }

            return dataOkay;
        }
    }
}
