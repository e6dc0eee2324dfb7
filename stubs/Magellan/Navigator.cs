// Stand-in for the Magellan framework, which no package registry here serves, written from its
// callers in the importer: navigation by path or by a controller action expression, with progress
// events for listeners. No WPF here: showing a view is left to a subclass (see Wpf.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Magellan.Events;
using Magellan.Framework;
using Magellan.Progress;

namespace Magellan
{
    public interface INavigator
    {
        /// <summary>
        /// Told when each request begins and when it completes.
        /// </summary>
        ICollection<INavigationProgressListener> ProgressListeners { get; }

        /// <summary>
        /// Runs the action the path routes to, e.g. "Home/Index"; an empty path takes the route
        /// defaults.
        /// </summary>
        void Navigate(string path);

        /// <summary>
        /// Runs the action the expression calls, e.g. c => c.Connect(viewModel), on a controller
        /// from the factory; its arguments are evaluated now.
        /// </summary>
        void Navigate<TController>(Expression<Func<TController, ActionResult>> action) where TController : Controller;
    }

    public abstract class Navigator : INavigator
    {
        private readonly ControllerRouteCatalog routes;

        protected Navigator(ControllerRouteCatalog routes)
        {
            this.routes = routes;
            ProgressListeners = new List<INavigationProgressListener>();
        }

        public ICollection<INavigationProgressListener> ProgressListeners { get; private set; }

        public void Navigate(string path)
        {
            var values = routes.Match(path);
            var controllerName = (string)values["controller"];
            var actionName = (string)values["action"];
            values.Remove("controller");
            values.Remove("action");

            Execute(controllerName, actionName, controller =>
            {
                // The overload with the most parameters that the remaining route values all fill.
                var method = controller.GetType().GetMethods()
                    .Where(m => string.Equals(m.Name, actionName, StringComparison.OrdinalIgnoreCase)
                        && typeof(ActionResult).IsAssignableFrom(m.ReturnType)
                        && m.GetParameters().All(p => values.ContainsKey(p.Name)))
                    .OrderByDescending(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (method == null)
                {
                    throw new InvalidOperationException(string.Format("{0} has no action {1} for these values.", controllerName, actionName));
                }

                var arguments = method.GetParameters().Select(p => Convert.ChangeType(values[p.Name], p.ParameterType)).ToArray();
                return Invoke(method, controller, arguments);
            });
        }

        public void Navigate<TController>(Expression<Func<TController, ActionResult>> action) where TController : Controller
        {
            var call = (MethodCallExpression)action.Body;
            var arguments = call.Arguments
                .Select(argument => Expression.Lambda<Func<object>>(Expression.Convert(argument, typeof(object))).Compile()())
                .ToArray();

            var controllerName = typeof(TController).Name;
            if (controllerName.EndsWith("Controller", StringComparison.Ordinal))
            {
                controllerName = controllerName.Substring(0, controllerName.Length - "Controller".Length);
            }

            Execute(controllerName, call.Method.Name, controller => Invoke(call.Method, controller, arguments));
        }

        /// <summary>
        /// Puts the view on screen with the model as its DataContext.
        /// </summary>
        protected abstract void Show(object view, object model);

        internal void ShowPage(Type viewType, object model)
        {
            var viewModel = model as ViewModel;
            if (viewModel != null)
            {
                viewModel.Navigator = this;
            }

            Show(Activator.CreateInstance(viewType), model);
        }

        private void Execute(string controllerName, string actionName, Func<Controller, ActionResult> invoke)
        {
            Notify(new BeginRequestNavigationEvent());

            Type controllerType = null;
            routes.ControllerFactory.Execute(
                () =>
                {
                    var controller = routes.ControllerFactory.Create(controllerName);
                    controllerType = controller.GetType();
                    return invoke(controller);
                },
                result =>
                {
                    if (result != null)
                    {
                        result.Execute(this, controllerType, controllerName, actionName);
                    }
                },
                () => Notify(new CompleteNavigationEvent()));
        }

        private static ActionResult Invoke(MethodInfo method, Controller controller, object[] arguments)
        {
            try
            {
                return (ActionResult)method.Invoke(controller, arguments);
            }
            catch (TargetInvocationException e)
            {
                // The action's own exception, not reflection's wrapper, reaches the user.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private void Notify(NavigationEvent navigationEvent)
        {
            foreach (var listener in ProgressListeners.ToList())
            {
                listener.UpdateProgress(navigationEvent);
            }
        }
    }
}

namespace Magellan.Events
{
    public abstract class NavigationEvent
    {
    }

    public class BeginRequestNavigationEvent : NavigationEvent
    {
    }

    public class CompleteNavigationEvent : NavigationEvent
    {
    }
}

namespace Magellan.Progress
{
    using Magellan.Events;

    public interface INavigationProgressListener
    {
        void UpdateProgress(NavigationEvent navigationEvent);
    }
}
