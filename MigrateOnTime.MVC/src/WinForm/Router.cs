namespace MigrateOnTime.MVC.WinForm
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    /// Static class provides routing functionality
    /// </summary>
    public static class Router
    {
        /// <summary>
        /// Current set of controllers
        /// </summary>
        private static IDictionary<Type, Controller> controllers;
        /// <summary>
        /// Action to call to set the main body
        /// </summary>
        private static Action<View> render;
        /// <summary>
        /// Root view node just loaded
        /// </summary>
        private static View root;
        /// <summary>
        /// The layout portion of the view
        /// </summary>
        private static dynamic layout;

        /// <summary>
        /// Initializes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        public static void Initialize(Action<View> action)
        {
            Router.controllers = new Dictionary<Type, Controller>();
            Router.render = action;
        }

        /// <summary>
        /// Routes to the specified controller and action.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="action">The action.</param>
        public static void RouteTo(string controller, string action)
        {
            RouteTo(controller, action, null, null, null);
        }

        /// <summary>
        /// Routes to the specified controller and action and runs the specified action on a successful load.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="action">The action.</param>
        /// <param name="onError">The on error.</param>
        /// <param name="onSuccess">The on success.</param>
        public static void RouteTo(string controller, string action, Action<object> onError, Action<object> onSuccess)
        {
            RouteTo(controller, action, null, onError, onSuccess);
        }

        /// <summary>
        /// Routes to the specified controller and action.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="action">The action.</param>
        /// <param name="data">The data.</param>
        public static void RouteTo(string controller, string action, object data)
        {
            RouteTo(controller, action, data, null, null);
        }

        /// <summary>
        /// Routes to the specified controller, action and handles errors.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="action">The action.</param>
        /// <param name="onError">The error.</param>
        public static void RouteTo(string controller, string action, Action<object> onError)
        {
            RouteTo(controller, action, null, onError, null);
        }

        /// <summary>
        /// Routes to the specified controller, action, passes in the specified data and handles errors.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="action">The action.</param>
        /// <param name="data">The data.</param>
        /// <param name="onError">The error.</param>
        public static void RouteTo(string controller, string action, object data, Action<object> onError)
        {
            RouteTo(controller, action, data, onError, null);
        }

        /// <summary>
        /// Routes to the specified controller, action, passes in the specified data and handles errors.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="action">The action.</param>
        /// <param name="data">The data.</param>
        /// <param name="onError">The on error.</param>
        /// <param name="onSuccess">The on success.</param>
        public static void RouteTo(string controller, string action, object data, Action<object> onError, Action<object> onSuccess)
        {
            if (layout != null)
                ((Control)layout.Body).EnableControls(false);

            // Captured on the calling thread so the continuation below can touch controls; RouteTo
            // must therefore be called from the UI thread.
            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            object view = null;
            Exception error = null;
            
            // The action runs on a pool thread; its failure is kept there and reported by the
            // continuation, on the UI thread, once.
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Initialize must have run first; otherwise every route fails with this
                        // message.
                        if (controllers == null || render == null)
                        {
                            throw new Exception(string.Format("Unable to load controller {0}", controller));
                        }

                        // Get the controller and all methods
                        var ctrl = GetController(controller, action);
                        if (ctrl == null)
                        {
                            throw new Exception(string.Format("Unable to load controller {0}", controller));
                        }
                        
                        // With data, the method is looked up by the exact runtime type of data, so
                        // an action declared with a base type or interface parameter is not found
                        // and method is null.
                        var method = data == null ? 
                                        ctrl.GetType().GetMethod(action, new Type[] { }) : 
                                        ctrl.GetType().GetMethod(action, new Type[] { data.GetType() });
                        
                        // A null method throws here and lands in the catch; an exception thrown by
                        // the action arrives wrapped, and its own is the one kept.
                        view = data == null ? method.Invoke(ctrl, null) : method.Invoke(ctrl, new object[] { data });
                    }
                    catch (TargetInvocationException ex)
                    {
                        error = ex.InnerException;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }

                    return;
                }).ContinueWith(_ =>
                {
                    try
                    {
                        // A failure of the background step is reported as it is.
                        if (error != null)
                        {
                            throw error;
                        }

                        // A null or non-View result ends up here.
                        if (view == null || !(view is View))
                        {
                            throw new Exception(string.Format("Unable to load view {0}", action));
                        }

                        // Load the tree view
                        LoadView((view as View));

                        render(root);

                        // Controls are re-enabled here only when onSuccess is given. Without it
                        // none needs it: LoadView replaced the disabled ones with the new view.
                        if (onSuccess != null)
                        {
                            // Enable all controls
                            if (layout != null)
                                ((Control)layout.Body).EnableControls(true);

                            onSuccess(null);
                        }                        
                    }
                    catch (Exception ex)
                    {
                        // Enable all controls
                        if (layout != null)
                            ((Control)layout.Body).EnableControls(true);

                        if (onError != null)
                        {
                            onError(ex.Message);
                        }
                    }

                    return;
                }, taskScheduler);
        }

        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="action">The action.</param>
        /// <returns>The requested controller</returns>
        private static Controller GetController(string controller, string action)
        {
            Controller ctrl = null;

            // Controllers are resolved by convention: with an entry assembly named App and
            // controller "Home", the type name is "App.Controllers.HomeController, App".
            var assemblyName = Assembly.GetEntryAssembly().GetName().Name;
            var ctrlName = string.Format("{0}.Controllers.{1}Controller, {0}", assemblyName, controller);
            // Type.GetType returns null for an unknown name, and the dictionary lookup below then
            // throws, which the caller reports through onError.
            var type = Type.GetType(ctrlName);

            // Routes run on pool threads, so the cache is checked and filled under a lock.
            lock (controllers)
            {
                // Check to see if we have this controller stored in our cache
                if (controllers.ContainsKey(type))
                {
                    ctrl = controllers[type];
                }
                else
                {
                    // Create a new instance of the controller
                    try
                    {
                        // Ninject is tried first so constructor dependencies are injected; any
                        // failure falls back to the parameterless constructor.
                        ctrl = (Controller)NinjectConfig.Get(type);
                    }
                    catch
                    {
                        ctrl = (Controller)Activator.CreateInstance(type);
                    }

                    // One instance per controller type is cached for the life of the application
                    // and reused on every route.
                    controllers.Add(type, ctrl);
                }
            }

            // Defaults are set on every route, so View(...) resolves under this route's controller
            // and action.
            ctrl.SetDefaults(controller, action);

            return ctrl;
        }

        /// <summary>
        /// Gets the layout.
        /// </summary>
        /// <returns>The layout</returns>
        private static dynamic GetLayout()
        {
            // The layout is built once and reused, so every view is shown inside the same frame.
            if (layout != null)
                return layout;
            
            // Create the layout
            var assemblyName = Assembly.GetEntryAssembly().GetName().Name;
            // Same naming convention as controllers: the layout must be Views.Shared.Layout in the
            // entry assembly.
            var layoutName = string.Format("{0}.Views.Shared.Layout, {0}", assemblyName);
            
            var layoutType = Type.GetType(layoutName);

            try
            {
                layout = (UserControl)NinjectConfig.Get(layoutType);
            }
            catch
            {
                layout = (UserControl)Activator.CreateInstance(layoutType);
            }

            return layout;
        }

        /// <summary>
        /// Loads the view.
        /// </summary>
        /// <param name="view">The view.</param>
        private static void LoadView(View view)
        {
            var layout = GetLayout();
            
            // Set the view's body
            try
            {
                // Clearing first leaves only the new view in the body; removed controls are not
                // disposed. Any failure here is swallowed, leaving the previous body in place.
                layout.Body.Controls.Clear();
                layout.Body.Controls.Add(view);
            }
            catch { }
            
            // Create a new root view
            if (root == null)
            {
                // The root wraps the layout once; later loads only swap the body content.
                root = new View();
                root.Controls.Add(layout);
            }

            // The root is resized to the layout on every load so the rendered frame follows the
            // layout's current size.
            root.Size = layout.Size;
        }
    }
}
