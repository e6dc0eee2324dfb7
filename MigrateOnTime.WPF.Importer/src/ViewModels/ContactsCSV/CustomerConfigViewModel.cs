/*
 * Builds the customer column-mapping step of the contacts CSV import, pairing customer name and
 * URL with columns of the loaded file. GetData restores mappings saved under "name" and "url" when
 * an equal column is still listed and fills any gap by header name. Next passes this instance to
 * the controller's CustomerConfiguration action.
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
    public class CustomerConfigViewModel
    {
        public Column Name { get; set; }

        public Column Url { get; set; }

        /// <summary>
        /// All columns of the loaded file, offered as choices for Name and Url.
        /// </summary>
        public IEnumerable<Column> FileColumns { get; set; }

        private ICommand prev;
        public ICommand Prev
        {
            get { return prev ?? (prev = new RelayCommand(() => Window.Navigator.Navigate<ContactsCSVController>(c => c.CustomerConfiguration()))); }
        }

        private ICommand next;
        public ICommand Next
        {
            get { return next ?? (next = new RelayCommand(() => Window.Navigator.Navigate<ContactsCSVController>(c => c.CustomerConfiguration(this)))); }
        }

        public static CustomerConfigViewModel GetData(IDataController controller)
        {
            var columns = controller.Get<List<Column>>("columns");

            var name = controller.Get<Column>("name");
            var url = controller.Get<Column>("url");

            // The mapping is kept only if an equal column remains in the list, and then the list
            // entry at the saved Index replaces it; otherwise it starts null.
            var nameColumn = name == null || columns.FirstOrDefault(c => c == name) == null ? null : columns[name.Index];

            var urlColumn = url == null || columns.FirstOrDefault(c => c == url) == null ? null : columns[url.Index];

            // A gap takes the first column named name, customer_name or customer name, in any
            // letter case; for the URL the names are url, customer_url or customer url. With no
            // match the field stays null.
            foreach (var col in columns)
            {
                if (nameColumn == null)
                {
                    if (col.Name.ToLower() == "name" || col.Name.ToLower() == "customer_name" || col.Name.ToLower() == "customer name")
                    {
                        nameColumn = col;
                    }
                }
                if (urlColumn == null)
                {
                    if (col.Name.ToLower() == "url" || col.Name.ToLower() == "customer_url" || col.Name.ToLower() == "customer url")
                    {
                        urlColumn = col;
                    }
                }
            }

            return new CustomerConfigViewModel
            {
                Name = nameColumn,
                Url = urlColumn,
                FileColumns = columns,
            };
        }
    }
}
