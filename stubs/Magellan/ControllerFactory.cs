// Stand-in for the Magellan framework, which no package registry here serves, written from its
// callers in the importer: controllers registered by name, and the way a request's action is run.
// No WPF here: the asynchronous factory returns to the UI thread through its SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Magellan.Framework
{
    /// <summary>
    /// Makes controllers by the names routes use, and runs each action on the calling thread.
    /// </summary>
    public class ControllerFactory
    {
        private readonly IDictionary<string, Func<Controller>> factories = new Dictionary<string, Func<Controller>>(StringComparer.OrdinalIgnoreCase);

        public void Register(string name, Func<Controller> factory)
        {
            factories[name] = factory;
        }

        internal Controller Create(string name)
        {
            Func<Controller> factory;
            if (!factories.TryGetValue(name, out factory))
            {
                throw new InvalidOperationException(string.Format("No controller named {0} is registered.", name));
            }

            return factory();
        }

        /// <summary>
        /// Runs the action, hands its result to show, and calls done last whatever happens.
        /// </summary>
        internal virtual void Execute(Func<ActionResult> action, Action<ActionResult> show, Action done)
        {
            try
            {
                show(action());
            }
            finally
            {
                done();
            }
        }
    }

    /// <summary>
    /// Runs each action off the UI thread, so the window stays responsive while a step calls the
    /// service or reads a file, and shows the result back on the UI thread.
    /// </summary>
    public class AsyncControllerFactory : ControllerFactory
    {
        internal override void Execute(Func<ActionResult> action, Action<ActionResult> show, Action done)
        {
            // With no UI thread to come back to, the request runs in place.
            var ui = SynchronizationContext.Current;
            if (ui == null)
            {
                base.Execute(action, show, done);
                return;
            }

            Task.Run(() =>
            {
                ActionResult result = null;
                ExceptionDispatchInfo error = null;
                try
                {
                    result = action();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }

                ui.Post(state =>
                {
                    try
                    {
                        // A failed action fails on the UI thread, where the application reports it.
                        if (error != null)
                        {
                            error.Throw();
                        }

                        show(result);
                    }
                    finally
                    {
                        done();
                    }
                }, null);
            });
        }
    }
}
