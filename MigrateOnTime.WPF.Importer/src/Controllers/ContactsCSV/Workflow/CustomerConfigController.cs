/*
 * Checks the customer field mapping step. Name and Url must both be set, and each one's Index must
 * match a column in the "columns" list that an earlier step saved in the workflow. Valid mappings
 * are saved under "name" and "url" and the workflow advances; anything else returns the error
 * view. The parameterless Process goes back a step.
 */
using System;
using System.Collections.Generic;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.MVC.ViewModels;
using MigrateOnTime.Utility.Extensions;
using MigrateOnTime.Utility.Logging;
using MigrateOnTime.WPF.Importer.Models;
using MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV;

namespace MigrateOnTime.WPF.Importer.Controllers.ContactsCSV.Workflow
{
    public class CustomerConfigController<V> : IProcessController<V, CustomerConfigViewModel>
    {
        private readonly BaseWorkflowController<V> workflow;
        private readonly ILogger logger;
        
        public CustomerConfigController(BaseWorkflowController<V> workflow, ILogger logger)
        {
            this.workflow = workflow;
            this.logger = logger;
        }

        public V Process()
        {
            return workflow.PrevStep();
        }

        public V Process(CustomerConfigViewModel viewModel)
        {
            var columns = this.workflow.Get<List<Column>>("columns");

            // Make sure fields have been mapped
            if (viewModel.Name == null || !columns.HasAny(column => column.Index == viewModel.Name.Index) || 
                viewModel.Url == null || !columns.HasAny(column => column.Index == viewModel.Url.Index)
                )
            {
                workflow.ErrorMessage = "You must map all fields before proceeding.";
                return workflow.ErrorView();
            }

            // Attempt to move to next step
            try
            {
                // Save the fields
                workflow.Save("name", viewModel.Name);
                // Both values are saved before NextStep. If NextStep throws, they stay stored
                // while the catch reports the error.
                workflow.Save("url", viewModel.Url);
                
                return workflow.NextStep();
            }
            catch (Exception e)
            {
                workflow.ErrorMessage = "An error occurred while mapping Telrino customer fields to file fields.";
                logger.Error(workflow.ErrorMessage, e);
            }

            // This line is reached only through the catch above.
            return workflow.ErrorView();
        }
    }
}
