/*
 * Handles the users-and-roles step. GET returns the workflow's previous step. POST requires at
 * least one selected user and requires every selected user to have at least one selected security
 * role, then saves the users under "users" and moves to the next step.
 */
namespace MigrateOnTime.WPF.Importer.Controllers.UsersCSV.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MigrateOnTime.MVC.Controllers;
    using MigrateOnTime.Utility.Extensions;
    using MigrateOnTime.Utility.Logging;
    using MigrateOnTime.WPF.Importer.Models;
    using MigrateOnTime.WPF.Importer.ViewModels.UsersCSV;

    public class UsersRolesController<V> : IProcessController<V, UsersRolesViewModel>
    {
        private readonly BaseWorkflowController<V> workflow;
        private readonly ILogger logger;

        public UsersRolesController(
            BaseWorkflowController<V> workflow,
            ILogger logger)
        {
            this.workflow = workflow;
            this.logger = logger;
        }

        // GET: UsersRoles
        public V Process()
        {
            return workflow.PrevStep();
        }

        // POST: UsersRoles
        public V Process(UsersRolesViewModel viewModel)
        {
            // This is a deferred query, so it is evaluated again by each HasAny and Count call
            // below.
            var selectedUsers = viewModel.Users.Where(user => user.IsSelected);

            if (!selectedUsers.HasAny())
            {
                workflow.ErrorMessage = "You must select at least one user.";
                return workflow.ErrorView();
            }

            // Compares the number of selected users with a selected role against the number of
            // selected users, e.g. three selected users of which two have a role gives 2 != 3 and
            // the error.
            if (selectedUsers.Count(user => user.SecurityRoles.HasAny(sr => sr.IsSelected)) != selectedUsers.Count())
            {
                workflow.ErrorMessage = "All users must be assigned to at least one Security Role.";
                return workflow.ErrorView();
            }

            try
            {
                // The whole list is saved, unselected users included, and each user keeps its
                // IsSelected flag.
                workflow.Save<IEnumerable<User>>("users", viewModel.Users);
                return workflow.NextStep();
            }
            catch (Exception e)
            {
                workflow.ErrorMessage = "An error occurred while processing the users and security mappings.";
                logger.Error(workflow.ErrorMessage, e);
            }

            return workflow.ErrorView();
        }
    }
}
