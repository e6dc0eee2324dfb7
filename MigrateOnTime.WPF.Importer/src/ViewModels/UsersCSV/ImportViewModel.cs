/*
 * Builds the confirmation page shown before the users import runs. GetData makes a summary from
 * the user list stored under "users". Its first row is the count of selected users, followed by
 * one "(s)" row per role name that counts the selected users with that role ticked. Next asks for
 * confirmation and passes the view model to UsersCSVController.Import only on Yes. Prev calls
 * Import with no argument.
 */
using System.Linq;
using System.Windows.Input;
using Magellan.Framework;
using MigrateOnTime.MVC.Controllers;
using System.Collections.Generic;
using MigrateOnTime.WPF.Importer.Models;
using System.Windows;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;

namespace MigrateOnTime.WPF.Importer.ViewModels.UsersCSV
{
    public class ImportViewModel
    {
        public List<KeyValuePair<string, int>> UsersSummary { get; set; }

        private ICommand prev;
        public ICommand Prev
        {
            get
            {
                if (this.prev == null)
                {
                    this.prev = new RelayCommand(() => Window.Navigator.Navigate<UsersCSVController>(c => c.Import()));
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
                        MessageBoxResult result = MessageBox.Show("Are you sure you want to continue? This action cannot be undone.", "Start Import", MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes) { 
                            Window.Navigator.Navigate<UsersCSVController>(c => c.Import(this));
                        }
                    });
                }
                return this.next;
            }
        }

        public static ImportViewModel GetData(IDataController controller)
        {
            Dictionary<string, int> summary = new Dictionary<string, int>();

            List<User> users = controller.Get<List<User>>("users");
            // Only users marked IsSelected are counted; unticked users are left out of the total.
            summary.Add("Total number of users being imported:", users.Count(user => user.IsSelected));

            users.ForEach(user => {
                user.SecurityRoles.ForEach(sr => { 
                    // Each role key is added the first time it is seen, so a role that no user
                    // ticked still shows with 0.
                    if (!summary.ContainsKey(sr.HeaderSecurityRole.Name + "(s)"))
                    {
                        summary.Add(sr.HeaderSecurityRole.Name + "(s)", 0);
                    }

                    // A role counts only when both the user and that role are ticked. For example,
                    // two selected users with Admin ticked and one unselected user with Admin
                    // ticked give "Admin(s)" = 2.
                    if (user.IsSelected && sr.IsSelected)
                    {
                        var key = sr.HeaderSecurityRole.Name + "(s)";
                        summary[key] = summary[key] + 1;
                    }
                });
            });
                                       
            return new ImportViewModel
            {
                UsersSummary = summary.ToList()
            };
        }
    }
}
