/*
 * Holds one process-wide kernel so that code without injection can resolve services.
 * RegisterServices has to run before any Get, and a later call to it replaces the stored kernel.
 */
using System;
using Ninject;

namespace MigrateOnTime.OnTimeApi
{
    public static class NinjectConfig
    {
        #region Fields

        private static IKernel kernel;

        #endregion Fields

        #region Public Static Methods

        public static T Get<T>()
        {
            return kernel.Get<T>();
        }

        public static object Get(Type type)
        {
            return kernel.Get(type);
        }

        public static void RegisterServices(IKernel kernel)
        {
            NinjectConfig.kernel = kernel;
        }

        #endregion Public Static Methods
    }
}
