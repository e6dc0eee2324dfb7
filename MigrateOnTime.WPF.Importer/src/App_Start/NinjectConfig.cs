/*
 * Wraps one static Ninject kernel. Start creates it and binds in-memory repository and logger
 * implementations, Get resolves types from it, and SetWorkflow switches which workflow controller
 * is injected. Start must run before any other member, since they all use the kernel.
 */
using Magellan.Framework;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.Utility.Logging;
using MigrateOnTime.Utility.Repository;
using MigrateOnTime.WPF.Importer.Controllers.ContactsCSV;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;
using Ninject;

namespace MigrateOnTime.WPF.Importer.App_Start
{
    public static class NinjectConfig
    {
        private static IKernel kernel;

        public static T Get<T>()
        {
            return kernel.Get<T>();
        }

        public static object Get(System.Type type)
        {
            return kernel.Get(type);
        }

        public static void SetWorkflow<T>()
        {
            // Only the two CSV workflow types change the binding. Any other T leaves the current
            // binding in place.
            if (typeof(T) == typeof(UsersCSVWorkflowController))
            {
                kernel.Rebind<BaseWorkflowController<ActionResult>>().To<UsersCSVWorkflowController>();
            }
            else if (typeof(T) == typeof(ContactsCSVWorkflowController))
            {
                kernel.Rebind<BaseWorkflowController<ActionResult>>().To<ContactsCSVWorkflowController>();
            }
        }

        public static void Start()
        {
            kernel = new StandardKernel();

            kernel.Bind<IRepository>().To<InMemoryRepository>();
            kernel.Bind<OnTimeApi.Repository.IRepository>().To<OnTimeApi.Repository.InMemoryRepository>();
            kernel.Bind<ILogger>().To<InMemoryLogger>();
            kernel.Bind<OnTimeApi.OnTime>().ToSelf();
            // The API and MVC modules register their services into the same kernel, after the
            // local bindings.
            OnTimeApi.NinjectConfig.RegisterServices(kernel);
            MVC.NinjectConfig.RegisterServices(kernel);
        }

        public static void Stop()
        {
        }
    }
}
