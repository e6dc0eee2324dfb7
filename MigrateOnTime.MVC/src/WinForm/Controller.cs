/*
 * Base class for controllers that turns a view name and a model into a View, filling in missing
 * names from stored defaults and passing the work to View.GetView.
 */
using System;

namespace MigrateOnTime.MVC.WinForm
{
    public abstract class Controller
    {
        #region Fields

        /// <summary>
        /// Static, so SetDefaults on any controller instance changes the defaults for every
        /// controller.
        /// </summary>
        private static string defaultControllerName;
        private static string defaultViewName;

        #endregion Fields

        #region Public Methods

        public void SetDefaults(string controller, string view)
        {
            defaultControllerName = controller;
            defaultViewName = view;
        }

        public View View(object model = null)
        {
            return View(defaultControllerName, defaultViewName, model);
        }

        /// <summary>
        /// Example: after SetDefaults("Home", "Index"), View("Edit", m) asks GetView for controller
        /// "Home", action "Edit" and model m.
        /// </summary>
        public View View(string action, object model = null)
        {
            return View(defaultControllerName, action, model);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Null or empty names throw before GetView is reached, as happens when no SetDefaults call
        /// has run.
        /// </summary>
        private View View(string controller, string action, object model)
        {
            if (String.IsNullOrEmpty(controller))
                throw new ArgumentNullException("No controller name was specified.");

            if (String.IsNullOrEmpty(action))
                throw new ArgumentNullException("No view name was specified.");

            return MigrateOnTime.MVC.WinForm.View.GetView(controller, action, model);
        }

        #endregion Private Methods
    }
}
