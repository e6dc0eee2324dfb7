/*
 * Defines the step sequence for the contacts CSV import wizard. It returns an ordered list that
 * pairs each step key with the static GetData function of that step's view model. The steps run
 * from connecting, through loading the file and configuring customers and contacts, to importing
 * and a completion screen.
 */
using MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV;
using MigrateOnTime.Utility.Repository;
using MigrateOnTime.OnTimeApi;
using System.Collections.Generic;
using System;
using MigrateOnTime.MVC.Controllers;

namespace MigrateOnTime.WPF.Importer.Controllers.ContactsCSV
{
    public class ContactsCSVWorkflowController : BaseWorkflowController
    {
        public ContactsCSVWorkflowController(IRepository repository)
            : base(repository)
        {
        }

        #region IWorkflow.

        /// <summary>
        /// The list has six entries, and their order matches the order of the wizard's pages. Each
        /// value is a method group, so the step's data is built only when the function is called
        /// with an IDataController.
        /// </summary>
        protected override IList<KeyValuePair<string, Func<IDataController, object>>> SetupWorkflowSteps()
        {
            return new List<KeyValuePair<string, Func<IDataController, object>>>
            {
                new KeyValuePair<string, Func<IDataController, object>>("Connect", ConnectViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("LoadFile", LoadFileViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("CustomerConfig", CustomerConfigViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("ContactConfig", ContactConfigViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("Import", ImportViewModel.GetData),
                new KeyValuePair<string, Func<IDataController, object>>("Completed", CompletedViewModel.GetData)
            };
        }

        #endregion
    }
}
