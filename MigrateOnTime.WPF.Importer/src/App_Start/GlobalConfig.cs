/*
 * Holds the application-wide Magellan controller factory, route catalog and navigator factory.
 * Each is created on first access and reused afterwards.
 */
using Magellan;
using Magellan.Framework;

namespace MigrateOnTime.WPF.Importer.App_Start
{
    public static class GlobalConfig
    {
        private static ControllerFactory _controllers;
        public static ControllerFactory Controllers
        {
            get
            {
                if (_controllers == null)
                    _controllers = new AsyncControllerFactory();

                return _controllers;
            }
        }

        private static ControllerRouteCatalog _routes;
        public static ControllerRouteCatalog Routes
        {
            get
            {
                if (_routes == null)
                    _routes = new ControllerRouteCatalog(Controllers);

                return _routes;
            }
        }

        private static NavigatorFactory _navigators;
        public static NavigatorFactory Navigators
        {
            get
            {
                // Reading Navigators first builds the whole chain: the controller factory, then
                // the route catalog, then the navigator factory.
                if (_navigators == null)
                    _navigators = new NavigatorFactory
                        (
                            Routes
                        );

                return _navigators;
            }
        }
    }
}
