/*
 * Builds the final page of the users CSV wizard. GetData reads the loaded and rejected user lists
 * stored in the controller under "loadedUsers" and "invalidUsers", turns their counts into summary
 * messages, and returns a view model that holds both lists and both messages. Prev leaves the
 * wizard for the home menu. Next asks whether to close and closes the main window only on Yes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Input;
using Magellan.Framework;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.Utility.Extensions;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;

namespace MigrateOnTime.WPF.Importer.ViewModels.UsersCSV
{
    public class CompletedViewModel
    {
        public string LoadedUsersMsg { get; set; }
        public List<User> LoadedUsers { get; set; }
        public string InvalidUsersMsg { get; set; }
        public List<User> InvalidUsers { get; set; }

        private ICommand prev;
        public ICommand Prev
        {
            get
            {
                if (this.prev == null) {
                    // This navigates to HomeController.Index, which leaves the wizard instead of
                    // stepping back to the import page.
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
                    this.next = new RelayCommand(() =>
                    {
                        MessageBoxResult result = MessageBox.Show("Do you want to close this application?", "Thanks for using OnTime", MessageBoxButton.YesNo);
                        // On No the dialog closes and this page stays shown.
                        if (result == MessageBoxResult.Yes) { 
                            Window.MainWindow.Close();
                        }
                    });
                }
                return this.next;
            }
        }

        public static CompletedViewModel GetData(IDataController controller)
        {
            string usersMsg = string.Empty;
            string invalidUsersMsg = string.Empty;
            // Both lists are passed to the view unchanged, so the page can show them beside the
            // messages.
            List<User> loadedUsers = controller.Get<List<User>>("loadedUsers");
            List<User> invalidUsers = controller.Get<List<User>>("invalidUsers");

            // For example, three loaded users give "3 user(s) uploaded successfully into
            // Telrino."
            if (loadedUsers.HasAny()) { usersMsg = string.Format("{0} user(s) uploaded successfully into Telrino.", loadedUsers.Count); }
            else { usersMsg = "No users were uploaded into Telrino."; }

            // For example, two invalid users give "2 user(s) failed to upload.", and a list with
            // no entries gives "No errors."
            if (invalidUsers.HasAny()) { invalidUsersMsg = string.Format("{0} user(s) failed to upload.", invalidUsers.Count); }
            else { invalidUsersMsg = "No errors."; }

            return new CompletedViewModel
            {
                LoadedUsersMsg = usersMsg,
                LoadedUsers = loadedUsers,
                InvalidUsersMsg = invalidUsersMsg,
                InvalidUsers = invalidUsers
            };
        }
    }
}
