/*
 * Holds one user read from the CSV, along with selection and enabled flags, validation notes and
 * security roles.
 */
namespace MigrateOnTime.WPF.Importer.Models
{
    using System.Collections.Generic;

    public class User
    {
        /// <summary>
        /// Read-only display text, e.g. FirstName F, LastName L and Email E give "F L - E".
        /// </summary>
        public string Name { get { return string.Format("{0} {1} - {2}", FirstName, LastName, Email); } }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string LoginId { get; set; }

        public bool IsSelected { get; set; }

        public bool IsEnabled { get; set; }

        public List<string> Notes { get; set; }

        public List<SecurityRole> SecurityRoles { get; set; }
    }
}
