/*
 * Runs the connect step of the contacts CSV import. It turns the typed host into an https URL,
 * opens a modal login window to collect an authorization code, and trades that code for an access
 * token on an OnTime proxy. On success it authenticates the workflow with the user's login id and
 * URL, saves the proxy under "ontimeproxy" and moves to the next step. Every failure sets
 * workflow.ErrorMessage and returns the error view. The parameterless Process goes back a step.
 */
using System;
using System.Windows;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.Utility.Logging;
using MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV;
using MigrateOnTime.WPF.Utility.OAuth;

namespace MigrateOnTime.WPF.Importer.Controllers.ContactsCSV.Workflow
{
    public class ConnectController<V> : IProcessController<V, ConnectViewModel>
    {
        private readonly BaseWorkflowController<V> workflow;
        private readonly ILogger logger;

        public ConnectController(BaseWorkflowController<V> workflow, ILogger logger)
        {
            this.workflow = workflow;
            this.logger = logger;
        }

        public V Process()
        {
            return this.workflow.PrevStep();
        }

        public V Process(ConnectViewModel viewModel)
        {
            // Construct url
            var baseUrl = viewModel.BaseUrl;
            try
            {
                var uriBuilder = new UriBuilder("https", baseUrl);

                baseUrl = uriBuilder.Uri.AbsoluteUri;
            }
            catch
            {
                // Eat this fella
            }

            // Whether or not the URL was rebuilt, it must be an absolute, well-formed URI before
            // any login is tried.
            if (
                String.IsNullOrWhiteSpace(baseUrl) ||
                !Uri.IsWellFormedUriString(baseUrl, UriKind.Absolute)
                )
            {
                this.workflow.ErrorMessage = "You must specify a valid Telrino url.";
                return this.workflow.ErrorView();
            }

            // The normalized URL is written back so the login window and the proxy setup below
            // both use it.
            viewModel.BaseUrl = baseUrl;

            // Send off oauth request message
            viewModel.ClientId = "[needs value]";
            viewModel.ClientSecret = "[needs value]";
            
            // Dispatcher.Invoke runs synchronously on the UI thread and ShowDialog blocks until
            // the window closes. Error and Code are therefore read only after the user has
            // finished with the login window.
            Window.MainWindow.Dispatcher.Invoke(new Action(() =>
            {
                var loginWindow = new LoginWindow
                {
                    ConnectViewModel = viewModel,
                    Owner = Window.MainWindow
                };

                loginWindow.ShowDialog();
            }));

            // Did an error occur?
            if (!String.IsNullOrWhiteSpace(viewModel.Error))
            {
                this.workflow.ErrorMessage =
                    String.Format("Obtaining an access token from Telrino failed with an error: {0}",
                        viewModel.Error);
                return workflow.ErrorView();
            }

            // Is there no error and no code?
            if (String.IsNullOrWhiteSpace(viewModel.Code))
            {
                this.workflow.ErrorMessage =
                    "Unable to obtain access token from Telrino. Please verify your credentials and Telrino's settings.";
                return workflow.ErrorView();
            }

            try
            {
                // Get off proxy onto entity queried
                var onTimeProxy = NinjectConfig.Get<OnTime>();
                onTimeProxy.UserName = viewModel.UserName;
                onTimeProxy.Url = viewModel.BaseUrl;
                onTimeProxy.ClientId = viewModel.ClientId;
                onTimeProxy.ClientSecret = viewModel.ClientSecret;

                // The token is obtained before GetMe and Authenticate run. The proxy is saved only
                // after both succeed, so a failure at any point leaves nothing stored under
                // "ontimeproxy".
                onTimeProxy.ObtainAccessTokenFromAuthorizationCode(viewModel.Code, LoginWindow.DefaultRedirectUrl,
                    ScopeEnum.ManagePlanning);
                
                workflow.Authenticate(onTimeProxy.GetMe().LoginId, onTimeProxy.Url);

                // Store off the proxy
                this.workflow.Save("ontimeproxy", onTimeProxy);

                return this.workflow.NextStep();
            }
            catch (OnTimeException<ErrorResponse> e)
            {
                this.workflow.ErrorMessage = "An error occurred when obtaining access to Telrino.";
                logger.Error(this.workflow.ErrorMessage, e);
            }
            catch (Exception e)
            {
                this.workflow.ErrorMessage = "An error occurred when obtaining access to Telrino.";
                logger.Error(this.workflow.ErrorMessage, e);
            }

            return this.workflow.ErrorView();
        }
    }
}
