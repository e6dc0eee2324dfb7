/*
 * Builds the column-mapping step of the users CSV import, pairing first name, last name, email and
 * login id with columns of the loaded file. GetData reads the column list and any mappings saved
 * under "firstname", "lastname", "email" and "loginid". It keeps each saved mapping only if an
 * equal column is still listed, then fills gaps by header name. The view binds the four properties
 * against FileColumns, and Next passes this instance to the users CSV controller's Configuration
 * action.
 */
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Models;
using Magellan;
using Magellan.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace MigrateOnTime.WPF.Importer.ViewModels.UsersCSV
{
    public class ConfigurationViewModel
    {
        public Column FirstName { get; set; }

        public Column LastName { get; set; }

        public Column Email { get; set; }

        public Column LoginId { get; set; }

        /// <summary>
        /// Every column of the loaded file; the mapped properties hold entries from this list.
        /// </summary>
        public IEnumerable<Column> FileColumns { get; set; }

        private ICommand prev;
        public ICommand Prev
        {
            get { return prev ?? (prev = new RelayCommand(() => Window.Navigator.Navigate<UsersCSVController>(c => c.Configuration()))); }
        }

        private ICommand next;
        public ICommand Next
        {
            get { return next ?? (next = new RelayCommand(() => Window.Navigator.Navigate<UsersCSVController>(c => c.Configuration(this)))); }
        }

        public static ConfigurationViewModel GetData(IDataController controller)
        {
            var columns = controller.Get<List<Column>>("columns");

            var firstName = controller.Get<Column>("firstname");
            var lastName = controller.Get<Column>("lastname");
            var email = controller.Get<Column>("email");
            var loginId = controller.Get<Column>("loginid");

            // When an equal column is found, the entry at the saved column's Index position is
            // used, so the mapping points into the current list. Otherwise the field starts null.
            var fn = firstName == null || columns.FirstOrDefault(c => c == firstName) == null ? null : columns[firstName.Index];

            var ln = lastName == null || columns.FirstOrDefault(c => c == lastName) == null ? null : columns[lastName.Index];
            var em = email == null || columns.FirstOrDefault(c => c == email) == null ? null : columns[email.Index];
            var li = loginId == null || columns.FirstOrDefault(c => c == loginId) == null ? null : columns[loginId.Index];

            // Header matching ignores letter case and accepts a spaced or joined form, so "Login
            // ID" and "loginid" both map to LoginId. The first matching column wins, and a field
            // that is already mapped is left alone.
            foreach (var col in columns)
            {
                if (fn == null)
                {
                    if (col.Name.ToLower() == "first name" || col.Name.ToLower() == "firstname")
                    {
                        fn = col;
                    }
                }
                if (ln == null)
                {
                    if (col.Name.ToLower() == "last name" || col.Name.ToLower() == "lastname")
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
                if (li == null)
                {
                    if (col.Name.ToLower() == "login id" || col.Name.ToLower() == "loginid")
                    {
                        li = col;
                    }
                }
            }

            // Fields with neither a saved mapping nor a matching header stay null, for the user to
            // choose.
            return new ConfigurationViewModel
            {
                FirstName = fn,
                LastName = ln,
                Email = em,
                LoginId = li,
                FileColumns = columns,
            };
        }
    }
}
