/*
 * Groups creators for the step controllers of the two CSV import workflows, users and contacts, in
 * nested static classes. Each creator resolves the requested generic controller, closed over the
 * caller's V, from NinjectConfig.Get. The container then supplies constructor arguments such as
 * the workflow controller and logger that LoadFileController and UsersRolesController take.
 * Controllers whose names exist in both workflow namespaces are written with their full namespace,
 * because both namespaces are imported and a bare name would be ambiguous.
 */
namespace MigrateOnTime.WPF.Importer
{
    using Controllers.ContactsCSV.Workflow;
    using Controllers.UsersCSV.Workflow;
    using MigrateOnTime.WPF.Importer.App_Start;

    public static class Factory
    {
        public static class UsersCSV
        {
            // Create ConnectController
            public static Controllers.UsersCSV.Workflow.ConnectController<V> CreateConnectController<V>()
            {
                // V is passed through unchanged, so UsersCSVController's calls with ActionResult
                // get controllers whose Process methods return ActionResult.
                return NinjectConfig.Get<Controllers.UsersCSV.Workflow.ConnectController<V>>();
            }

            public static Controllers.UsersCSV.Workflow.LoadFileController<V> CreateLoadFileController<V>()
            {
                return NinjectConfig.Get<Controllers.UsersCSV.Workflow.LoadFileController<V>>();
            }

            public static Controllers.UsersCSV.Workflow.ConfigurationController<V> CreateConfigurationController<V>()
            {
                return NinjectConfig.Get<Controllers.UsersCSV.Workflow.ConfigurationController<V>>();
            }

            public static UsersRolesController<V> CreateUsersRolesController<V>()
            {
                return NinjectConfig.Get<UsersRolesController<V>>();
            }

            public static Controllers.UsersCSV.Workflow.ImportController<V> CreateImportController<V>()
            {
                return NinjectConfig.Get<Controllers.UsersCSV.Workflow.ImportController<V>>();
            }
        }

        public static class ContactsCSV
        {
            // Create ConnectController
            public static Controllers.ContactsCSV.Workflow.ConnectController<V> CreateConnectController<V>()
            {
                return NinjectConfig.Get<Controllers.ContactsCSV.Workflow.ConnectController<V>>();
            }

            public static Controllers.ContactsCSV.Workflow.LoadFileController<V> CreateLoadFileController<V>()
            {
                return NinjectConfig.Get<Controllers.ContactsCSV.Workflow.LoadFileController<V>>();
            }

            /// <summary>
            /// The contacts creators offer separate customer and contact configuration controllers,
            /// where the users creators have a single configuration controller.
            /// </summary>
            public static CustomerConfigController<V> CreateCustomerConfigurationController<V>()
            {
                return NinjectConfig.Get<CustomerConfigController<V>>();
            }

            public static ContactConfigController<V> CreateContactConfigurationController<V>()
            {
                return NinjectConfig.Get<ContactConfigController<V>>();
            }

            public static Controllers.ContactsCSV.Workflow.ImportController<V> CreateImportController<V>()
            {
                return NinjectConfig.Get<Controllers.ContactsCSV.Workflow.ImportController<V>>();
            }
        }
    }
}
