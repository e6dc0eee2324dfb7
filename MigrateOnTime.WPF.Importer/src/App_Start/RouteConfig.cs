/*
 * Registers one route. An empty path resolves to Home/Index, and "ContactsCSV/Import" resolves to
 * the Import action with no id.
 */
using Magellan;
using Magellan.Routing;

namespace MigrateOnTime.WPF.Importer.App_Start
{
    public static class RouteConfig
    {
        public static void RegisterRoutes(ControllerRouteCatalog routes)
        {
            routes.MapRoute(
                "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
