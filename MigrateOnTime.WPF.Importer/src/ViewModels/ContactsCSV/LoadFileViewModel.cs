/*
 * Lets the user pick the CSV file for the contacts import and keeps the chosen path. GetData
 * prefills FileName from the value stored under "filename" when that value isn't blank. SelectFile
 * opens a file dialog filtered to .csv files and updates the path, and Next passes this instance
 * to the controller's LoadFile action.
 */
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Models;
using Magellan;
using Magellan.Framework;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV
{
    public class LoadFileViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// This is a plain auto-property, so setting it directly raises no change notification;
        /// SelectFile raises one itself after assigning.
        /// </summary>
        public string FileName { get; set; }

        private ICommand selectFile;
        public ICommand SelectFile
        {
            get
            {
                return selectFile ?? (selectFile = new RelayCommand(() =>
                {
                    var dialog = new OpenFileDialog();
                    dialog.DefaultExt = ".csv";
                    dialog.Filter = "CSV files|*.csv";
                    // Seeding the dialog with the current path opens it on the file chosen before.
                    dialog.FileName = FileName;

                    var result = dialog.ShowDialog();
                    // ShowDialog returns a nullable bool, and only an explicit true, meaning the
                    // user confirmed a file, changes the path. Cancelling keeps the old path.
                    if (result != null && (bool)result)
                    {
                        FileName = dialog.FileName;
                        NotifyPropertyChanged("FileName");
                    }
                }));
            }
        }

        private ICommand prev;
        public ICommand Prev
        {
            get { return prev ?? (prev = new RelayCommand(() => Window.Navigator.Navigate<ContactsCSVController>(c => c.LoadFile()))); }
        }

        private ICommand next;
        public ICommand Next
        {
            get { return next ?? (next = new RelayCommand(() => Window.Navigator.Navigate<ContactsCSVController>(c => c.LoadFile(this)))); }
        }

        public static LoadFileViewModel GetData(IDataController controller)
        {
            var filename = controller.Get<string>("filename");

            // A null, empty or whitespace-only stored name leaves FileName unset.
            return !String.IsNullOrWhiteSpace(filename) ? new LoadFileViewModel
            {
                FileName = filename,
            } : new LoadFileViewModel();
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
