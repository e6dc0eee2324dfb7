/*
 * Holds the OnTime server URL for the first step of the contacts CSV import and lets the view
 * observe changes to it. GetData prefills the URL from an OnTime proxy stored under "ontimeproxy".
 * Next hands this instance to the contacts CSV controller's Connect action, and Prev returns to
 * the home page.
 */
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.WPF.Importer.Controllers;
using Magellan;
using Magellan.Framework;
using System.ComponentModel;
using System.Windows.Input;

namespace MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV
{
    public class ConnectViewModel : MigrateOnTime.MVC.ViewModels.ConnectViewModel, INotifyPropertyChanged
    {
        private string baseUrl;
        public override string BaseUrl
        {
            get { return baseUrl; }
            set
            {
                // Returning early on an unchanged value keeps bindings from getting a notification
                // when nothing changed.
                if (baseUrl == value) return;
                baseUrl = value;
                NotifyPropertyChanged("BaseUrl");
            }
        }

        private ICommand prev;
        public ICommand Prev
        {
            // Created on first read and cached, so every binding gets the same command instance.
            get { return prev ?? (prev = new RelayCommand(() => Window.Navigator.Navigate<HomeController>(c => c.Index()))); }
        }

        private ICommand next;
        public ICommand Next
        {
            get { return next ?? (next = new RelayCommand(() => Window.Navigator.Navigate<ContactsCSVController>(c => c.Connect(this)))); }
        }

        public static ConnectViewModel GetData(IDataController controller)
        {
            var proxy = controller.Get<OnTime>("ontimeproxy");

            // Without a stored proxy the model starts with an empty URL.
            return proxy != null ? new ConnectViewModel { BaseUrl = proxy.Url } : new ConnectViewModel();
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
