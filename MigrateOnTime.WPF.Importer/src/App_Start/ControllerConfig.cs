/*
 * Maps the controller names used in routes to factories that resolve each controller from the
 * Ninject kernel whenever the factory runs, so NinjectConfig.Start must have run first.
 */
using Magellan.Framework;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.ContactsCSV.Workflow;

namespace MigrateOnTime.WPF.Importer.App_Start
{
    public static class ControllerConfig
    {
        public static void RegisterControllers(ControllerFactory controllers)
        {
            controllers.Register("Home", () => NinjectConfig.Get<HomeController>());
            controllers.Register("UsersCSV", () => NinjectConfig.Get<UsersCSVController>());
            controllers.Register("ContactsCSV", () => NinjectConfig.Get<ContactsCSVController>());
        }
    }
}
