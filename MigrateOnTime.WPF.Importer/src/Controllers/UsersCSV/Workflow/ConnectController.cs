/*
 * Handles the connect step. It normalises the entered address to an absolute https URL and shows a
 * modal login window that writes an authorization code or an error back into the view model. It
 * then exchanges the code for an access token through an OnTime client. It authenticates the
 * workflow with the current user's login id and stores the client under "ontimeproxy" for the
 * import step. Any failure sets ErrorMessage and returns the error view.
 */
using System;
using System.Windows;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.WPF.Importer.ViewModels.UsersCSV;
using MigrateOnTime.WPF.Utility.OAuth;
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.Utility.Logging;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV.Workflow;
using MigrateOnTime.Utility.Extensions;
using System.Net.Mail;
using MigrateOnTime.WPF.Importer.Models;

namespace MigrateOnTime.WPF.Importer.Controllers.UsersCSV.Workflow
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
            return workflow.PrevStep();
        }

        public V Process(ConnectViewModel viewModel)
        {
            string baseUrl = viewModel.BaseUrl;

            try
            {
                baseUrl = new UriBuilder("https", baseUrl).Uri.AbsoluteUri;
            }
            catch
            {
            }

            // Blank input and input that is still not an absolute URI are both rejected here.
            if (String.IsNullOrWhiteSpace(baseUrl) || !Uri.IsWellFormedUriString(baseUrl, UriKind.Absolute))
            {
                workflow.ErrorMessage = "You must specify a valid Telrino url.";
                return workflow.ErrorView();
            }

            viewModel.BaseUrl = baseUrl;
            // The client credentials are set on the view model, which is handed to the login
            // window and then copied onto the OnTime client below.
            viewModel.ClientId = "YOUR_CLIENT_ID";
            viewModel.ClientSecret = "YOUR_CLIENT_SECRET";

            // Invoke runs the dialog on the UI thread and blocks until it closes. Error and Code
            // are read only after that.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                new LoginWindow
                {
                    ConnectViewModel = viewModel,
                    Owner = Application.Current.MainWindow
                }.ShowDialog();
            }));

            // A reported error takes precedence, so the missing-code message appears only when no
            // error text was set.
            if (!String.IsNullOrWhiteSpace(viewModel.Error))
            {
                workflow.ErrorMessage = String.Format("Obtaining an access token from Telrino failed with an error: {0}", viewModel.Error);
                return workflow.ErrorView();
            }

            if (String.IsNullOrWhiteSpace(viewModel.Code))
            {
                workflow.ErrorMessage = "Unable to obtain access token from Telrino. Please verify your credentials and Telrino's settings.";
                return workflow.ErrorView();
            }

            try
            {
                // The client comes from the Ninject container and is filled in from the view model
                // before the token request.
                var onTime = NinjectConfig.Get<OnTime>();
                onTime.UserName = viewModel.UserName;
                onTime.Url = viewModel.BaseUrl;
                onTime.ClientId = viewModel.ClientId;
                onTime.ClientSecret = viewModel.ClientSecret;
                // The redirect URL must be the same LoginWindow.DefaultRedirectUrl used during
                // login. The requested scope combines the read, write and delete flags.
                onTime.ObtainAccessTokenFromAuthorizationCode(viewModel.Code, LoginWindow.DefaultRedirectUrl, ScopeEnum.DataRead | ScopeEnum.DataWrite | ScopeEnum.DataDelete);
                // GetMe is the first call that uses the new token, and its LoginId is what the
                // workflow records as the signed-in user.
                workflow.Authenticate(onTime.GetMe().LoginId, onTime.Url);
                workflow.Save("ontimeproxy", onTime);
                return workflow.NextStep();
            }
            catch (OnTimeException<ErrorResponse> oe)
            {
                // The API-specific exception is caught before the general one. Both paths show the
                // same message but log their own exception.
                workflow.ErrorMessage = "An error occurred when obtaining access to Telrino.";
                logger.Error(workflow.ErrorMessage, oe);
            }
            catch (Exception e)
            {
                workflow.ErrorMessage = "An error occurred when obtaining access to Telrino.";
                logger.Error(workflow.ErrorMessage, e);
            }

            return workflow.ErrorView();
        }
    }
}
