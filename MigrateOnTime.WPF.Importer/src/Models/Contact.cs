/*
 * Holds one contact's fields as plain settable properties: name, url, person and contact details,
 * whether it can log in, and a status.
 */
namespace MigrateOnTime.WPF.Importer.Models
{
    public class Contact
    {
        public string Name { get; set; }

        public string Url { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public bool CanLogin { get; set; }

        public string Status { get; set; }
    }
}
