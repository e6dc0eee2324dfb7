/*
 * Builds the column-mapping step of the contacts CSV import, pairing first name, last name, email
 * and phone with columns of the loaded file. GetData reads the file's column list and any mappings
 * saved under "firstname", "lastname", "email" and "phone". It keeps a saved mapping only if an
 * equal column is still in the list, then fills each remaining gap by matching header names. The
 * view binds the four properties against FileColumns, and Next passes this instance to the
 * controller's ContactConfiguration action.
 */
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Models;
using Magellan;
using Magellan.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV
{
    public class ContactConfigViewModel
    {
        public Column FirstName { get; set; }

        public Column LastName { get; set; }

        public Column Email { get; set; }

        public Column Phone { get; set; }

        /// <summary>
        /// Every column of the loaded file; the four mapped properties hold entries taken from this
        /// list.
        /// </summary>
        public IEnumerable<Column> FileColumns { get; set; }

        private ICommand prev;
        public ICommand Prev
        {
            get { return prev ?? (prev = new RelayCommand(() => Window.Navigator.Navigate<ContactsCSVController>(c => c.ContactConfiguration()))); }
        }

        private ICommand next;
        public ICommand Next
        {
            get { return next ?? (next = new RelayCommand(() => Window.Navigator.Navigate<ContactsCSVController>(c => c.ContactConfiguration(this)))); }
        }

        public static ContactConfigViewModel GetData(IDataController controller)
        {
            var columns = controller.Get<List<Column>>("columns");

            var firstName = controller.Get<Column>("firstname");
            var lastName = controller.Get<Column>("lastname");
            var email = controller.Get<Column>("email");
            var phone = controller.Get<Column>("phone");

            // A saved mapping is kept only when an equal column is still in the list, and then the
            // entry at its Index position is used in its place. Otherwise the field starts empty,
            // and the header match below may fill it.
            var fn = firstName == null || columns.FirstOrDefault(c => c == firstName) == null ? null : columns[firstName.Index];

            var ln = lastName == null || columns.FirstOrDefault(c => c == lastName) == null ? null : columns[lastName.Index];
            var em = email == null || columns.FirstOrDefault(c => c == email) == null ? null : columns[email.Index];
            var ph = phone == null || columns.FirstOrDefault(c => c == phone) == null ? null : columns[phone.Index];

            // Each field that is still empty takes the first column whose lowercased name matches
            // one of its listed spellings, and later matches don't replace it. With headers
            // First_Name and FirstName, First_Name wins; a field with no match stays null.
            foreach (var col in columns)
            {
                if (fn == null)
                {
                    if (col.Name.ToLower() == "firstname" || col.Name.ToLower() == "first_name")
                    {
                        fn = col;
                    }
                }
                if (ln == null)
                {
                    if (col.Name.ToLower() == "lastname" || col.Name.ToLower() == "last_name")
                    {
                        ln = col;
                    }
                }
                if (em == null)
                {
                    if (col.Name.ToLower() == "email")
                    {
                        em = col;
                    }
                }
                if (ph == null)
                {
                    if (col.Name.ToLower() == "phone" || col.Name.ToLower() == "phone_number" || col.Name.ToLower() == "phone number")
                    {
                        ph = col;
                    }
                }
            }

            return new ContactConfigViewModel
            {
                FirstName = fn,
                LastName = ln,
                Email = em,
                Phone = ph,
                FileColumns = columns,
            };
        }
    }
}
