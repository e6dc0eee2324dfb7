/*
 * Extension helpers for hosting views in a control and reading their data: AddView swaps a view
 * into a container, GetModel finds a Model property by reflection, and EnableControls toggles
 * direct children.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.WinForm
{
    public static class Extensions
    {
        #region Extension Methods

        public static void AddView(this Control control, View view)
        {
            if (control == null || control.Controls == null)
            {
                throw new ArgumentNullException("the user control must have been initiated prior to adding a view.");
            }

            // A view already present leaves the children untouched; otherwise every existing child
            // is removed first.
            if (!control.Controls.Contains(view))
            {
                control.Controls.Clear();
                control.Controls.Add(view);
            }
        }

        public static object GetModel(this Control control)
        {
            object result = null;
            // Checks the control's runtime type for a public property named Model.
            var modelProperty = control.GetType().GetProperty("Model");

            if (modelProperty != null)
            {
                result = modelProperty.GetValue(control, null);
            }
            else if (control.HasChildren)
            {
                // Only the first child is searched, recursively; a control with neither a Model
                // property nor children yields null.
                foreach (var childControl in control.Controls)
                {
                    result = GetModel((Control)(childControl));
                    break;
                }
            }

            return result;
        }

        public static void EnableControls(this Control control, bool enabled)
        {
            // Sets direct children only; the control's own Enabled value is not changed.
            foreach (Control childControl in control.Controls)
            {
                childControl.Enabled = enabled;
            }
        }

        #endregion Extension Methods
    }
}
