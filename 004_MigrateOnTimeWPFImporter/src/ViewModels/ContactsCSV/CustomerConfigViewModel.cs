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
    /// <summary>
    /// View model for matching file columns to the customer's name and URL; a field stays null when
    /// nothing matches.
    /// </summary>
    public class CustomerConfigViewModel
    {
        public Column Name { get; set; }

        public Column Url { get; set; }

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

            // The variables named firstName and lastName hold the saved "name" and "url" columns,
            // not any person's names.
            var firstName = controller.Get<Column>("name");
            var lastName = controller.Get<Column>("url");

            // The saved column is reused only if it still equals a column in the list, and it is
            // then read by position, so its Index must equal its place in the list.
            var fn = firstName == null || columns.FirstOrDefault(c => c == firstName) == null ? null : columns[firstName.Index];

            var ln = lastName == null || columns.FirstOrDefault(c => c == lastName) == null ? null : columns[lastName.Index];

            // Matching ignores case, and the first header that fits wins; a saved choice is never
            // replaced by a header match.
            foreach (var col in columns)
            {
                if (fn == null)
                {
                    if (col.Name.ToLower() == "name" || col.Name.ToLower() == "customer_name" || col.Name.ToLower() == "customer name")
                    {
                        fn = col;
                    }
                }
                if (ln == null)
                {
                    if (col.Name.ToLower() == "url" || col.Name.ToLower() == "customer_url" || col.Name.ToLower() == "customer url")
                    {
                        ln = col;
                    }
                }
            }

            return new CustomerConfigViewModel
            {
                Name = fn,
                Url = ln,
                FileColumns = columns,
            };
        }
    }
}
