namespace MigrateOnTime.WPF.Importer.Models
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Magellan.Framework;
    using MigrateOnTime.Utility.Extensions;

    /// <summary>
    /// Backs a column-header checkbox for one security role across a list of users. Its SelectAll
    /// command pushes the header's IsSelected value down to the matching role of every enabled
    /// user. UserSecurityRoleUpdated works the other way, setting the header to selected only when
    /// every enabled user has that role selected. IsSelected raises PropertyChanged only on a real
    /// change.
    /// </summary>
    public class HeaderSecurityRole : MigrateOnTime.MVC.Models.SecurityRole, INotifyPropertyChanged
    {
        // Backing fields
        private bool isSelected;
        private ICommand selectAll;

        // Public properties
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected == value)
                {
                    return;
                }

                this.isSelected = value;
                this.NotifyPropertyChanged("IsSelected");
            }
        }

        public IEnumerable<User> Users { get; set; }

        public ICommand SelectAll
        {
            get
            {
                if (this.selectAll == null)
                {
                    this.selectAll = new RelayCommand(() =>
                    {
                        // Pushing through HeaderSecurityRoleUpdated sets the role's field
                        // directly, so the role does not call UserSecurityRoleUpdated back for
                        // each user.
                        this.Users.ForEach(
                            user => user.SecurityRoles
                                        .Where(sr => user.IsEnabled && sr.Id == Id)
                                        .ForEach(sr => sr.HeaderSecurityRoleUpdated(this.IsSelected)));
                    });
                }

                return this.selectAll;
            }
        }

        public void UserSecurityRoleUpdated()
        {
            // For example, four enabled users with three of them having this role selected gives 3
            // != 4, so the header is cleared. With no enabled users both counts are 0, so the
            // header is set.
            var counter = this.Users.Count(
                user => user.IsEnabled && user.SecurityRoles.HasAny(sr => sr.Id == this.Id && sr.IsSelected));

            this.IsSelected = counter == this.Users.Count(user => user.IsEnabled);
        }

        // Property change notification
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
