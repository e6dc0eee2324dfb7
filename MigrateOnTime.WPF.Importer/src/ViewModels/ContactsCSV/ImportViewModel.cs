/*
 * Shows a summary before the contacts CSV import runs and asks the user to confirm before starting
 * it. GetData counts the lines of the file whose path is stored under "filename" and reports that
 * count as the number of contacts. Next starts the import through the controller only after the
 * user agrees.
 */
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.Utility;
using MigrateOnTime.WPF.Importer.Controllers;
using Magellan;
using Magellan.Framework;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV
{
    public class ImportViewModel
    {
        /// <summary>
        /// Label and value pairs for the view to list.
        /// </summary>
        public List<KeyValuePair<string, object>> UsersSummary { get; set; }

        private ICommand prev;
        public ICommand Prev
        {
            get { return prev ?? (prev = new RelayCommand(() => Window.Navigator.Navigate<ContactsCSVController>(c => c.Import()))); }
        }

        private ICommand next;
        public ICommand Next
        {
            get
            {
                return next ?? (next = new RelayCommand(() =>
                {
                    // Choosing No leaves the user on this page without navigating.
                    var result = MessageBox.Show("Are you sure you want to continue? This action cannot be undone.", "Start Import", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        Window.Navigator.Navigate<ContactsCSVController>(c => c.Import(this));
                    }
                }));
            }
        }

        public static ImportViewModel GetData(IDataController controller)
        {
            var filename = controller.Get<string>("filename");

            var usersSummary = new Dictionary<string, object>();

            long lines = 0;
            using(var file = new System.IO.StreamReader(filename))
            {
                // Every line is counted, blank ones included.
                while (file.ReadLine() != null)
                {
                    lines++;
                }
            }

            // One line is taken off for the header row, so a header plus 3 contact lines reports
            // 3, and an empty file gives -1.
            usersSummary.Add("Total number of contacts being imported:", lines - 1);
            return new ImportViewModel
            {
                UsersSummary = usersSummary.ToList()
            };
        }
    }
}
