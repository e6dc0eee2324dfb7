// Stand-in for the Magellan framework, which no package registry here serves, written from its
// callers in the importer. A controller's action returns a page result: the name of a view and
// its model. Nothing here touches WPF, so controllers run without it.
using System;

namespace Magellan.Framework
{
    public abstract class Controller
    {
        /// <summary>
        /// Shows the view named after the action.
        /// </summary>
        protected ActionResult Page(object model)
        {
            return new PageResult(null, model);
        }

        /// <summary>
        /// Shows the view {root}.Views.{controller}.{viewName}View (or {viewName}).
        /// </summary>
        protected ActionResult Page(string viewName, object model)
        {
            return new PageResult(viewName, model);
        }
    }

    /// <summary>
    /// What an action returns; the navigator carries it out once the action is done. An action
    /// that returns null navigates nowhere.
    /// </summary>
    public abstract class ActionResult
    {
        internal abstract void Execute(Navigator navigator, Type controllerType, string controllerName, string actionName);
    }

    public class PageResult : ActionResult
    {
        internal PageResult(string viewName, object model)
        {
            ViewName = viewName;
            Model = model;
        }

        /// <summary>
        /// The view's name without its "View" suffix; null when the action's name is used.
        /// </summary>
        public string ViewName { get; private set; }

        /// <summary>
        /// Becomes the shown view's DataContext.
        /// </summary>
        public object Model { get; private set; }

        internal override void Execute(Navigator navigator, Type controllerType, string controllerName, string actionName)
        {
            // The views sit beside the controllers: MigrateOnTime.WPF.Importer.Controllers gives
            // the root MigrateOnTime.WPF.Importer.
            var space = controllerType.Namespace ?? string.Empty;
            var end = space.IndexOf(".Controllers", StringComparison.Ordinal);
            var name = (end < 0 ? space : space.Substring(0, end)) + ".Views." + controllerName + "." + (ViewName ?? actionName);

            var viewType = controllerType.Assembly.GetType(name + "View") ?? controllerType.Assembly.GetType(name);
            if (viewType == null)
            {
                throw new InvalidOperationException(string.Format("No view {0}View or {0} was found.", name));
            }

            navigator.ShowPage(viewType, Model);
        }
    }
}
