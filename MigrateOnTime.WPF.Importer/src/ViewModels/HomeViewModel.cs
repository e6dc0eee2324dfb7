/*
 * Starts one of two CSV migration wizards from the home menu. Each command picks its workflow
 * controller through NinjectConfig, resets the stored step in the repository to 0, and then
 * navigates to that workflow's Connect action. The workflow is set and the step reset before
 * navigating.
 */
using System.Windows.Input;
using Magellan.Framework;
using MigrateOnTime.Utility.Repository;
using MigrateOnTime.WPF.Importer.App_Start;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;
using MigrateOnTime.WPF.Importer.Controllers.ContactsCSV;

namespace MigrateOnTime.WPF.Importer.ViewModels
{
    public class HomeViewModel : ViewModel
    {
        private ICommand startUsersMigration;
        public ICommand StartUsersMigration
        {
            get
            {
                // The command is built on first read and cached, so a binding that reads the
                // property again gets the same instance.
                if (this.startUsersMigration == null)
                {
                    this.startUsersMigration = new RelayCommand(() =>
                    {
                        NinjectConfig.SetWorkflow<UsersCSVWorkflowController>();
                        // Connect moves one step back from the saved step, so a saved 0 starts the
                        // workflow at Connect whatever ran before.
                        NinjectConfig.Get<IRepository>().Save("step", 0);
                        this.Navigator.Navigate<UsersCSVController>(c => c.Connect());
                    });
                }
                return this.startUsersMigration;
            }
        }

        private ICommand startContactsMigration;
        public ICommand StartContactsMigration
        {
            get
            {
                if (this.startContactsMigration == null)
                {
                    this.startContactsMigration = new RelayCommand(() =>
                    {
                        NinjectConfig.SetWorkflow<ContactsCSVWorkflowController>();
                        // This is the same reset as the users command, so the contacts wizard also
                        // begins at Connect.
                        NinjectConfig.Get<IRepository>().Save("step", 0);
                        this.Navigator.Navigate<ContactsCSVController>(c => c.Connect());
                    });
                }
                return this.startContactsMigration;
            }
        }
    }
}
