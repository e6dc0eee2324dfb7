/*
 * Holds the loaded and not-loaded counts for the final screen of the contacts import, plus two
 * commands. Prev navigates to HomeController.Index, and Next asks for confirmation and closes the
 * main window on Yes. GetData builds an instance from the counts the workflow saved.
 */
namespace MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using Magellan;
    using Magellan.Framework;
    using MigrateOnTime.MVC.Controllers;
    using MigrateOnTime.WPF.Importer.Controllers;
    using Window = MigrateOnTime.WPF.Importer.Window;

    public class CompletedViewModel
    {
        private ICommand prev;
        private ICommand next;

        public List<KeyValuePair<string, object>> ContactsResults { get; set; }

        #region Commands
        public ICommand Prev
        {
            get
            {
                // Each command is created on first read and then cached, so later reads return the
                // same instance.
                if (this.prev == null)
                {
                    // Window here is the importer's own Window class through the using alias, not
                    // System.Windows.Window.
                    this.prev = new RelayCommand(() => Window.Navigator.Navigate<HomeController>(c => c.Index()));
                }

                return this.prev;
            }
        }

        public ICommand Next
        {
            get
            {
                if (this.next == null)
                {
                    this.next = new RelayCommand(
                       () =>
                       {
                           var result = MessageBox.Show("Do you want to close this application?", "Thanks for using OnTime", MessageBoxButton.YesNo);
                           if (result == MessageBoxResult.Yes)
                           {
                               Window.MainWindow.Close();
                           }
                       });
                }

                return this.next;
            }
        }
        #endregion

        #region Factory

        public static CompletedViewModel GetData(IDataController controller)
        {
            // The counts are read from "loadedContacts" and "invalidContacts". Each becomes a
            // label and value pair for the view, in that order.
            var loaded = controller.Get<int>("loadedContacts");
            var notLoaded = controller.Get<int>("invalidContacts");

            return new CompletedViewModel()
            {
                ContactsResults = new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("Total number of contacts successfully imported:", loaded),
                    new KeyValuePair<string, object>("Total number of contacts not loaded:", notLoaded)
                }
            };
        }
        #endregion
    }
}
