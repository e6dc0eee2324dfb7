/*
 * Handles the users import step. It maps the users marked as selected into API models, numbers
 * them and posts them in one upload session through the client saved at the connect step. It saves
 * the successes under "loadedUsers" and the failures, with their error messages, under
 * "invalidUsers", then signs out and advances. If anything throws, it tries to delete the users
 * returned by the post. EndUpload runs on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.WPF.Importer.ViewModels.UsersCSV;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.Utility.Logging;
using MigrateOnTime.WPF.Importer.Models;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV.Workflow;
using MigrateOnTime.Utility.Extensions;

namespace MigrateOnTime.WPF.Importer.Controllers.UsersCSV.Workflow
{
    public class ImportController<V> : IProcessController<V, ImportViewModel>
    {
        private readonly BaseWorkflowController<V> workflow;
        private readonly ILogger logger;

        public ImportController(BaseWorkflowController<V> workflow, ILogger logger)
        {
            this.workflow = workflow;
            this.logger = logger;
        }

        public V Process()
        {
            return workflow.PrevStep();
        }

        public V Process(ImportViewModel viewModel)
        {
            OnTime proxy = workflow.Get<OnTime>("ontimeproxy");
            // The list starts empty so the rollback in the catch always has a list, even when the
            // post was never reached.
            var loadedUsers = new List<MigrateOnTime.OnTimeApi.Models.User>();

            try
            {
                proxy.BeginUpload();

                var selectedUsers = workflow.Get<List<MigrateOnTime.WPF.Importer.Models.User>>("users");
                // AutoMapper converts only the entries whose IsSelected is true.
                IEnumerable<MigrateOnTime.OnTimeApi.Models.User> users = Mapper.Map<IEnumerable<MigrateOnTime.OnTimeApi.Models.User>>(selectedUsers.Where(user => user.IsSelected));
                // ExternalId values run "1", "2", "3" and so on in order. This is the only key
                // used to match posted results back to the users that were sent.
                int externalId = 0;
                users.ForEach(user => user.ExternalId = (++externalId).ToString());
                // When no user is selected, the post is skipped, loadedUsers stays empty and both
                // saved lists end up empty.
                if (users.HasAny())
                    loadedUsers = proxy.PostUsers(users, false).ToList();
                // A sent user counts as loaded when some result with the same ExternalId has a
                // successful Result.
                workflow.Save("loadedUsers", users.Where(selectedUser => loadedUsers.HasAny(loadedUser => selectedUser.ExternalId == loadedUser.ExternalId && loadedUser.Result.Successful)).ToList());
                // A user is invalid only when its first matching result failed, and that result's
                // error message is copied onto the user. A user with no matching result is in
                // neither list.
                workflow.Save("invalidUsers", users.Where(selectedUser =>
                {
                    IEnumerable<OnTimeApi.Models.User> matchingUsers = loadedUsers.Where(loadedUser => selectedUser.ExternalId == loadedUser.ExternalId);

                    if (matchingUsers.HasAny() && !matchingUsers.FirstOrDefault().Result.Successful)
                    {
                        selectedUser.Result.ErrorMessage = matchingUsers.FirstOrDefault().Result.ErrorMessage;

                        return true;
                    }

                    return false;
                }).ToList());

                workflow.SignOut();

                return workflow.NextStep();
            }
            catch (Exception e)
            {
                try
                {
                    // This deletes every user in loadedUsers. If the exception came from the post
                    // itself or from an earlier line, that list is still empty.
                    proxy.DeleteUsers(loadedUsers);
                    
                    workflow.ErrorMessage = "An error occurred while migrating the data. The system was able to rollback.";
                    logger.Error(workflow.ErrorMessage, e);
                }
                catch (Exception er)
                {
                    workflow.ErrorMessage = "An error occurred while migrating the data. The system was unable to rollback.";
                    logger.Error(workflow.ErrorMessage, er);
                }
            }
            finally
            {
                // EndUpload pairs with BeginUpload and runs whether the import succeeded, rolled
                // back or failed to roll back.
                proxy.EndUpload();
            }

            // This line is reached only after one of the catch branches has set the error message.
            return workflow.ErrorView();
        }
    }
}
