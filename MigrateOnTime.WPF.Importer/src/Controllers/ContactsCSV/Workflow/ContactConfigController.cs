/*
 * Handles the contact field-mapping step of the contacts CSV workflow. A call without a view model
 * steps back. A submitted view model is checked against the stored file columns, then the chosen
 * mappings are saved into the workflow and the workflow advances.
 */
using Magellan.Framework;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.Utility.Extensions;
using MigrateOnTime.Utility.Logging;
using MigrateOnTime.WPF.Importer.Models;
using MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV;
using System;
using System.Collections.Generic;

namespace MigrateOnTime.WPF.Importer.Controllers.ContactsCSV.Workflow
{
    public class ContactConfigController<V> : IProcessController<V, ContactConfigViewModel>
    {
        private readonly BaseWorkflowController<V> workflow;
        private readonly ILogger logger;

        public ContactConfigController(BaseWorkflowController<V> workflow, ILogger logger)
        {
            this.workflow = workflow;
            this.logger = logger;
        }

        public V Process()
        {
            return workflow.PrevStep();
        }

        public V Process(ContactConfigViewModel viewModel)
        {
            var fileFields = workflow.Get<List<Column>>("columns");

            // First name, last name and email must each be chosen and must match the Index of a
            // stored column. Each null check runs before its Index is read. With columns 0 to 2,
            // an email mapped to index 5 fails. Phone is not checked.
            if (viewModel.FirstName == null || !fileFields.HasAny(column => column.Index == viewModel.FirstName.Index)
             || viewModel.LastName == null || !fileFields.HasAny(column => column.Index == viewModel.LastName.Index)
             || viewModel.Email == null || !fileFields.HasAny(column => column.Index == viewModel.Email.Index))
            {
                workflow.ErrorMessage = "You must map all fields before proceeding.";

                return workflow.ErrorView();
            }

            try
            {
                // Saved under lowercase keys, and phone may be null. An exception from any Save or
                // from NextStep is logged and ends in the error view.
                workflow.Save("firstname", viewModel.FirstName);
                workflow.Save("lastname", viewModel.LastName);
                workflow.Save("email", viewModel.Email);
                workflow.Save("phone", viewModel.Phone);
                
                return workflow.NextStep();
            }
            catch (Exception e)
            {
                workflow.ErrorMessage = "An error occurred while mapping Telrino contact fields to file fields.";
                logger.Error(workflow.ErrorMessage, e);
            }

            return workflow.ErrorView();
        }
    }
}
