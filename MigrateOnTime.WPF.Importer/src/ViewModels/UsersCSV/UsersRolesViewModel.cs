/*
 * Builds the users-and-roles page of the users CSV wizard, a grid of the users from the file
 * against the server's security roles. GetData combines three sources: the roles and existing
 * users read from the OnTime proxy, the users parsed from the loaded file, and the users saved
 * under "users" from an earlier pass. Next passes this view model to
 * UsersCSVController.UsersRoles, and Prev calls it with no argument.
 */
using AutoMapper;
using Magellan.Framework;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.Utility.Extensions;
using MigrateOnTime.WPF.Importer.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;
using MigrateOnTime.WPF.Importer.Utility;

namespace MigrateOnTime.WPF.Importer.ViewModels.UsersCSV
{
    public class UsersRolesViewModel : INotifyPropertyChanged
    {
        public IEnumerable<HeaderSecurityRole> SecurityRoles { get; set; }
        public IEnumerable<MigrateOnTime.WPF.Importer.Models.User> Users { get; set; }

        private ICommand prev;
        public ICommand Prev
        {
            get
            {
                if (this.prev == null)
                {
                    this.prev = new RelayCommand(() => Window.Navigator.Navigate<UsersCSVController>(c => c.UsersRoles()));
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
                    this.next = new RelayCommand(() => Window.Navigator.Navigate<UsersCSVController>(c => c.UsersRoles(this)));
                }
                return this.next;
            }
        }

        /// <summary>
        /// Rebuilds the users from the loaded file each time, then lays the earlier ticks back
        /// over them. The order of steps below matters: roles are added before the existing-user
        /// check disables them, and headers are linked last.
        /// </summary>
        public static UsersRolesViewModel GetData(IDataController controller)
        {
            // AutoMapper turns the proxy's roles into HeaderSecurityRole objects, which act as the
            // column headers.
            List<HeaderSecurityRole> securityRoles = Mapper.Map<List<HeaderSecurityRole>>(controller.Get<OnTime>("ontimeproxy").GetSecurityRoles());
            IEnumerable<MigrateOnTime.OnTimeApi.Models.User> onTimeUsers = controller.Get<OnTime>("ontimeproxy").GetUsersSecurityRoles();
            // This list may have no entries on a first pass, which is why it is checked with
            // HasAny before use below.
            List<Models.User> storedUserFiles = controller.Get<List<Models.User>>("users");

            List<MigrateOnTime.WPF.Importer.Models.User> userFiles = FileHelper.GetUsersFromFile(controller).ToList();

            userFiles.ForEach(user =>
            {
                // A user starts out selected only when Validate.User accepts the row.
                user.IsSelected = Validate.User(user);
                securityRoles.ForEach(sr =>
                {
                    // Each user gets one unticked role entry per server role, in the same order as
                    // securityRoles.
                    user.SecurityRoles.Add(new Models.SecurityRole { Id = sr.Id, IsSelected = false });
                });

                // If a user in the file matches an Telrino user, disable it
                if (onTimeUsers.HasAny(ontimeUser => ontimeUser.LoginId.ToLower() == user.LoginId.ToLower()))
                {
                    // A matched user is unticked and locked, and the Contains check keeps the note
                    // from being added twice.
                    user.IsSelected = false;
                    user.IsEnabled = false;
                    if (!user.Notes.Contains("Exists in Telrino")) { user.Notes.Add("Exists in Telrino"); }
                    user.SecurityRoles.ForEach(sr =>
                    {
                        sr.IsEnabled = false;
                    });
                }
                else
                {
                    // An enabled user also enables every one of its role cells.
                    user.IsEnabled = true;
                    user.SecurityRoles.ForEach(sr =>
                    {
                        sr.IsEnabled = true;
                    });
                }

                if (user.IsEnabled)
                {
                    // This lookup matches LoginId exactly, unlike the case-insensitive check
                    // against server users above.
                    Models.User storedUser = !storedUserFiles.HasAny() ? null : storedUserFiles.FirstOrDefault(u => u.LoginId == user.LoginId);
                    if (storedUser != null)
                    {
                        // This swaps in the stored role objects themselves; their
                        // HeaderSecurityRole is set again below. A user left out stays out.
                        user.SecurityRoles = storedUser.SecurityRoles;
                        // This restores the earlier user tick, which can override the validation
                        // result set above.
                        user.IsSelected = storedUser.IsSelected;
                    }
                }
            });

            securityRoles.ForEach(securityRole => {
                // Every header gets the final user list and then calls UserSecurityRoleUpdated, so
                // it works from the ticks restored above.
                securityRole.Users = userFiles;
                securityRole.UserSecurityRoleUpdated();
            });

            userFiles.ForEach(user => {
                user.SecurityRoles.ForEach(sr =>
                {
                    // This links each role cell to its header by Id. A stored role whose Id is not
                    // among the server roles gets null.
                    sr.HeaderSecurityRole = securityRoles.Where(hsr => hsr.Id == sr.Id).FirstOrDefault();
                });
            });

            return new UsersRolesViewModel
            {
                Users = userFiles,
                SecurityRoles = securityRoles
            };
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
