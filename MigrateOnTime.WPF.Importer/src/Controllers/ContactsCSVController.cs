/*
 * Exposes the contacts CSV import as Magellan actions, one pair per step: connect, load file,
 * customer configuration, contact configuration and import. Each action builds a fresh step
 * controller from the factory and hands it the call. The parameterless overload handles entry
 * without input, and the view-model overload handles a submitted form.
 */
using Magellan.Framework;
using ViewModel = MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV;

namespace MigrateOnTime.WPF.Importer.Controllers
{
    public class ContactsCSVController : Controller
    {
        private BaseWorkflowController workflowController;

        public ContactsCSVController(BaseWorkflowController workflowController)
        {
            this.workflowController = workflowController;
        }

        public ActionResult Connect()
        {
            // Every step controller is given ActionResult as its result type, the Magellan result
            // returned to the navigator.
            return Factory.ContactsCSV.CreateConnectController<ActionResult>().Process();
        }

        public ActionResult Connect(ViewModel.ConnectViewModel viewModel)
        {
            return Factory.ContactsCSV.CreateConnectController<ActionResult>().Process(viewModel);
        }

        public ActionResult LoadFile()
        {
            return Factory.ContactsCSV.CreateLoadFileController<ActionResult>().Process();
        }

        public ActionResult LoadFile(ViewModel.LoadFileViewModel viewModel)
        {
            return Factory.ContactsCSV.CreateLoadFileController<ActionResult>().Process(viewModel);
        }

        public ActionResult CustomerConfiguration()
        {
            return Factory.ContactsCSV.CreateCustomerConfigurationController<ActionResult>().Process();
        }

        public ActionResult CustomerConfiguration(ViewModel.CustomerConfigViewModel viewModel)
        {
            return Factory.ContactsCSV.CreateCustomerConfigurationController<ActionResult>().Process(viewModel);
        }

        /// <summary>
        /// For this step, the parameterless call moves the workflow back one step instead of
        /// showing a form.
        /// </summary>
        public ActionResult ContactConfiguration()
        {
            return Factory.ContactsCSV.CreateContactConfigurationController<ActionResult>().Process();
        }

        public ActionResult ContactConfiguration(ViewModel.ContactConfigViewModel viewModel)
        {
            return Factory.ContactsCSV.CreateContactConfigurationController<ActionResult>().Process(viewModel);
        }

        public ActionResult Import()
        {
            return Factory.ContactsCSV.CreateImportController<ActionResult>().Process();
        }

        public ActionResult Import(ViewModel.ImportViewModel viewModel)
        {
            return Factory.ContactsCSV.CreateImportController<ActionResult>().Process(viewModel);
        }
    }
}
