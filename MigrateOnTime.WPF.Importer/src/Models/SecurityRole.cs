/*
 * Represents one security role for one user, with a selection flag that notifies bindings and
 * keeps an optional header role's summary in step. The property setter recounts the header after a
 * user-driven change. HeaderSecurityRoleUpdated is the path the header uses to set the flag
 * without a recount.
 */
namespace MigrateOnTime.WPF.Importer.Models
{
    using System.ComponentModel;

    public class SecurityRole : INotifyPropertyChanged
    {
        // Backing fields
        private bool isSelected;

        // Public properties
        public int Id { get; set; }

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

                // A role mapped from the service is ticked before it has a header to recount.
                this.HeaderSecurityRole?.UserSecurityRoleUpdated();
            }
        }
        public bool IsEnabled { get; set; }

        public HeaderSecurityRole HeaderSecurityRole { get; set; }

        public void HeaderSecurityRoleUpdated(bool value)
        {
            // Writing the field rather than the property skips both the equality check and the
            // header recount, so PropertyChanged is raised even when the value is unchanged.
            isSelected = value;

            this.NotifyPropertyChanged("IsSelected");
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
