/*
 * Builds the first page of the users CSV wizard, which holds the server base URL the user enters.
 * GetData fills in BaseUrl from the OnTime proxy stored under "ontimeproxy" when there is one, and
 * otherwise leaves it empty. BaseUrl overrides the base class property so it can raise
 * PropertyChanged for the bound field. Next hands this view model to UsersCSVController.Connect,
 * and Prev returns to the home menu.
 */
using System.Windows.Input;
using Magellan.Framework;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.MVC.ViewModels;
using MigrateOnTime.OnTimeApi;
using System.ComponentModel;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;

namespace MigrateOnTime.WPF.Importer.ViewModels.UsersCSV
{
    public class ConnectViewModel : MigrateOnTime.MVC.ViewModels.ConnectViewModel, INotifyPropertyChanged
    {
        private string baseUrl;
        public override string BaseUrl
        {
            get { return this.baseUrl; }
            set
            {
                // An equal value returns early, so setting the same URL raises no PropertyChanged
                // event.
                if (this.baseUrl == value) { return; }
                this.baseUrl = value;
                NotifyPropertyChanged("BaseUrl");
            }
        }

        private ICommand prev;
        public ICommand Prev
        {
            get
            {
                if (this.prev == null)
                {
                    this.prev = new RelayCommand(() => Window.Navigator.Navigate<HomeController>(c => c.Index()));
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
                    // Passing this lets the controller read the entered BaseUrl and anything else
                    // the base ConnectViewModel carries.
                    this.next = new RelayCommand(() => Window.Navigator.Navigate<UsersCSVController>(c => c.Connect(this)));
                }
                return this.next;
            }
        }

        public static ConnectViewModel GetData(IDataController controller)
        {
            OnTime ontimeproxy = controller.Get<OnTime>("ontimeproxy");
            if (ontimeproxy != null)
            {
                return new ConnectViewModel
                {
                    BaseUrl = ontimeproxy.Url
                };
            }
            else
            {
                // With no proxy stored yet, BaseUrl starts as null.
                return new ConnectViewModel();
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
