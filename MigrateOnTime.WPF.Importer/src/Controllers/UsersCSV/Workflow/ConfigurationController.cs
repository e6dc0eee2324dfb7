/*
 * Handles the users field-mapping step. It loads the header columns stored under "columns" and
 * requires first name, last name, email and login id to each be mapped to one of those columns. It
 * then saves the four mappings under lowercase keys for later steps and advances. A failure sets
 * ErrorMessage and returns the error view. The parameterless Process moves back a step.
 */
using System;
using System.Linq;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.WPF.Importer.Models;
using MigrateOnTime.WPF.Importer.ViewModels.UsersCSV;
using MigrateOnTime.Utility.Logging;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV.Workflow;
using MigrateOnTime.Utility.Extensions;
using System.Collections.Generic;

namespace MigrateOnTime.WPF.Importer.Controllers.UsersCSV.Workflow
{
    public class ConfigurationController<V> : IProcessController<V, ConfigurationViewModel>
    {
        private readonly BaseWorkflowController<V> workflow;
        private readonly ILogger logger;

        public ConfigurationController(BaseWorkflowController<V> workflow, ILogger logger)
        {
            this.workflow = workflow;
            this.logger = logger;
        }

        public V Process()
        {
            return workflow.PrevStep();
        }

        public V Process(ConfigurationViewModel viewModel)
        {
            var columns = workflow.Get<List<Column>>("columns");

            // Each of the four fields must be non-null and have an Index equal to some stored
            // column's Index. One missing or unmatched field rejects the whole mapping. The Name
            // is not compared.
            if (viewModel.FirstName == null || !columns.HasAny(column => column.Index == viewModel.FirstName.Index)
                || viewModel.LastName == null || !columns.HasAny(column => column.Index == viewModel.LastName.Index)
                || viewModel.Email == null || !columns.HasAny(column => column.Index == viewModel.Email.Index)
                || viewModel.LoginId == null || !columns.HasAny(column => column.Index == viewModel.LoginId.Index))
            {
                workflow.ErrorMessage = "You must map all fields before proceeding.";
                return workflow.ErrorView();
            }

            try
            {
                // The keys "firstname", "lastname", "email" and "loginid" must match the keys the
                // later steps read.
                workflow.Save("firstname", viewModel.FirstName);
                workflow.Save("lastname", viewModel.LastName);
                workflow.Save("email", viewModel.Email);
                workflow.Save("loginid", viewModel.LoginId);

                return workflow.NextStep();
            }
            catch (Exception e)
            {
                workflow.ErrorMessage = "An error occurred while mapping Telrino user fields to file fields.";
                logger.Error(workflow.ErrorMessage, e);
            }

            // This line is reached only when saving or NextStep threw.
            return workflow.ErrorView();
        }
    }
}
