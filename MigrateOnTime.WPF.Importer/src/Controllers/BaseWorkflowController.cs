/*
 * Adapts the shared MVC workflow controller to the Magellan desktop framework. Views become
 * Magellan pages through a nested Controller, errors appear as message boxes, and the
 * authentication calls do nothing.
 */
using Magellan.Framework;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.Utility.Repository;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MigrateOnTime.WPF.Importer.Controllers
{
    public class BaseWorkflowController : MVC.Controllers.BaseWorkflowController<ActionResult>
    {
        /// <summary>
        /// Static, so the current step is shared by every instance.
        /// </summary>
        public static int UIStep { get; set; }

        public BaseWorkflowController(IRepository repository)
            : base(repository)
        {
        }

        private readonly ViewController viewController = new ViewController();

        public IList<KeyValuePair<string, Func<IDataController, object>>> WorkflowSteps { get; set; }

        protected override IList<KeyValuePair<string, Func<IDataController, object>>> SetupWorkflowSteps()
        {
            return null;
        }

        public override ActionResult Step(object data = null)
        {
            // Copies the inherited step counter into UIStep before delegating to the base Step.
            UIStep = step;

            return base.Step(data);
        }

        public override ActionResult View(object model = null)
        {
            return viewController.View(model);
        }

        public override ActionResult View(string name, object model = null)
        {
            return viewController.View(name, model);
        }

        public override ActionResult BaseView(object model = null)
        {
            // Both branches render the page named Index, passing the model only when one is given.
            return (model == null) ? View("Index") : View("Index", model);
        }

        public override ActionResult ErrorView()
        {
            MessageBox.Show(ErrorMessage, "Error!!!", MessageBoxButton.OK);
            
            // MessageBox.Show blocks until the dialog is closed. Callers then receive null instead
            // of a navigation result.
            return null;
        }

        public override void Authenticate(string name, string token)
        {
        }

        public override void SignOut()
        {
        }

        /// <summary>
        /// Page is a member of Magellan's Controller, which this class does not derive from, so
        /// this private subclass exposes it.
        /// </summary>
        private class ViewController : Controller
        {
            public ActionResult View(object model = null)
            {
                return Page(model);
            }

            public ActionResult View(string name, object model = null)
            {
                return Page(name, model);
            }
        }
    }
}
