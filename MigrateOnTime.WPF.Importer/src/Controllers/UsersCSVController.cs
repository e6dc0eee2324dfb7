/*
 * Exposes the users CSV import as Magellan controller actions for the steps Connect, LoadFile,
 * Configuration, UsersRoles and Import. Each action asks Factory for a step controller typed to
 * ActionResult and delegates to it. The parameterless overload calls the step's GET Process, and
 * the overload taking a view model calls its POST Process. The ActionResult the step returns is
 * passed straight back to Magellan.
 */
namespace MigrateOnTime.WPF.Importer.Controllers
{
    using Controllers.UsersCSV.Workflow;
    using Magellan.Framework;
    using ViewModels.UsersCSV;

    public class UsersCSVController : Controller
    {
        private BaseWorkflowController workflowController;

        public UsersCSVController(BaseWorkflowController workflowController)
        {
            this.workflowController = workflowController;
        }

        public ActionResult Connect()
        {
            // The ActionResult type argument makes the step's generic V the Magellan result type,
            // so the value from PrevStep, NextStep or ErrorView can be returned as is.
            return Factory.UsersCSV.CreateConnectController<ActionResult>().Process();
        }

        public ActionResult Connect(ConnectViewModel viewModel)
        {
            return Factory.UsersCSV.CreateConnectController<ActionResult>().Process(viewModel);
        }

        public ActionResult LoadFile()
        {
            return Factory.UsersCSV.CreateLoadFileController<ActionResult>().Process();
        }

        public ActionResult LoadFile(LoadFileViewModel viewModel)
        {
            return Factory.UsersCSV.CreateLoadFileController<ActionResult>().Process(viewModel);
        }

        public ActionResult Configuration()
        {
            return Factory.UsersCSV.CreateConfigurationController<ActionResult>().Process();
        }

        public ActionResult Configuration(ConfigurationViewModel viewModel)
        {
            return Factory.UsersCSV.CreateConfigurationController<ActionResult>().Process(viewModel);
        }

        public ActionResult UsersRoles()
        {
            return Factory.UsersCSV.CreateUsersRolesController<ActionResult>().Process();
        }

        public ActionResult UsersRoles(UsersRolesViewModel viewModel)
        {
            return Factory.UsersCSV.CreateUsersRolesController<ActionResult>().Process(viewModel);
        }

        public ActionResult Import()
        {
            return Factory.UsersCSV.CreateImportController<ActionResult>().Process();
        }

        public ActionResult Import(ImportViewModel viewModel)
        {
            return Factory.UsersCSV.CreateImportController<ActionResult>().Process(viewModel);
        }
    }
}
