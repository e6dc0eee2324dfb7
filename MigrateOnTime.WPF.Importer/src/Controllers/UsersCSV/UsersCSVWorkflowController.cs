/*
 * Defines the step sequence for the users CSV import wizard. It returns an ordered list that pairs
 * each step key with the static GetData function of that step's view model. The steps run from
 * connecting, through loading the file, configuring the field mapping and choosing users and
 * roles, to importing and a completion screen.
 */
using MigrateOnTime.WPF.Importer.ViewModels.UsersCSV;
using MigrateOnTime.Utility.Repository;
using MigrateOnTime.OnTimeApi;
using System.Collections.Generic;
using System;
using MigrateOnTime.MVC.Controllers;

namespace MigrateOnTime.WPF.Importer.Controllers.UsersCSV
{
    public class UsersCSVWorkflowController : BaseWorkflowController
    {
        public UsersCSVWorkflowController(IRepository repository)
            : base(repository)
        {
        }

        #region IWorkflow.

        /// <summary>
        /// The list has six entries in wizard order. The third and fourth keys, Configuration and
        /// UsersRoles, differ from the contacts workflow.
        /// </summary>
        protected override IList<KeyValuePair<string, Func<IDataController, object>>> SetupWorkflowSteps()
        {
            return new List<KeyValuePair<string, Func<IDataController, object>>>
            {
                new KeyValuePair<string, Func<IDataController, object>>("Connect", ConnectViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("LoadFile", LoadFileViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("Configuration", ConfigurationViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("UsersRoles", UsersRolesViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("Import", ImportViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("Completed", CompletedViewModel.GetData)
            };
        }

        #endregion
    }
}
