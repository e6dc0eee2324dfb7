/*
 * Builds the file selection page of the users CSV wizard. SelectFile opens a dialog filtered to
 * .csv files, starting from the current FileName. When the user confirms, it stores the chosen
 * path and raises PropertyChanged so the bound field refreshes. GetData fills in FileName from the
 * controller's "filename" value when that value is not blank. Next passes this view model to
 * UsersCSVController.LoadFile, and Prev calls LoadFile with no argument.
 */
using System.Windows.Input;
using Magellan.Framework;
using Microsoft.Win32;
using MigrateOnTime.MVC.Controllers;
using System.ComponentModel;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;

namespace MigrateOnTime.WPF.Importer.ViewModels.UsersCSV
{
    public class LoadFileViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// This is a plain auto-property, so setting it directly raises no change event; only
        /// SelectFile notifies.
        /// </summary>
        public string FileName { get; set; }

        private ICommand selectFile;
        public ICommand SelectFile
        {
            get
            {
                if (this.selectFile == null) {
                    this.selectFile = new RelayCommand(() =>
                        {
                            OpenFileDialog dialog = new OpenFileDialog();
                            dialog.DefaultExt = ".csv";
                            dialog.Filter = "CSV files|*.csv";
                            // Seeding the dialog with the current path makes a reopened dialog
                            // start from the last choice.
                            dialog.FileName = this.FileName;
                            bool? result = dialog.ShowDialog();
                            // ShowDialog returns a nullable bool and only true means the user
                            // confirmed, so Cancel leaves FileName unchanged.
                            if (result.HasValue && result.Value)
                            {
                                this.FileName = dialog.FileName;
                                NotifyPropertyChanged("FileName");
                            }
                        });
                }
                return this.selectFile;
            }
        }

        private ICommand prev;
        public ICommand Prev
        {
            get
            {
                if (this.prev == null)
                {
                    this.prev = new RelayCommand(() => Window.Navigator.Navigate<UsersCSVController>(c => c.LoadFile()));
                }
                return this.prev;
            }
        }

        private ICommand next;
        public ICommand Next
        {
            get
            {
                if (this.next == null)
                {
                    this.next = new RelayCommand(() => Window.Navigator.Navigate<UsersCSVController>(c => c.LoadFile(this)));
                }
                return this.next;
            }
        }

        public static LoadFileViewModel GetData(IDataController controller)
        {
            string filename = controller.Get<string>("filename");
            // A name that is only whitespace counts as none, which leaves FileName null.
            if (!string.IsNullOrWhiteSpace(filename))
            {
                return new LoadFileViewModel { FileName = filename };
            }
            else
            {
                return new LoadFileViewModel();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string property)
        {
            // The null check skips the raise when nothing has subscribed.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
