/*
 * Builds a View that wraps a UserControl found by controller and action name in the entry
 * assembly. The private GetView tries the exact type name under the Views namespace, falls back to
 * a reflection scan, and creates the control through NinjectConfig or, failing that, Activator.
 * The public GetView sets any non-null model on the control's Model property and returns a new
 * View holding only that control, sized to match.
 */
using MigrateOnTime.MVC.WinForm;
using MigrateOnTime.Utility.Extensions;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.WinForm
{
    public class View : UserControl
    {
        private static UserControl GetView(string controller, string name)
        {
            var assemblyName = Assembly.GetEntryAssembly().GetName().Name;

            var typeName = $"{assemblyName}.Views.{controller}.{name}, {assemblyName}";

            var type = Type.GetType(typeName);

            // The scan's namespace test ends in a dot, so it matches only types in sub-namespaces
            // below Views.{controller}.
            if (type == null)
            {
                // Path pass failed
                var types = Assembly.GetEntryAssembly().GetTypes()
                    .Where(t => t.IsClass)
                    .Where(t => t.Namespace.Contains($"{assemblyName}.Views.{controller}."))
                    .Where(t => t.Name == name);

                if (!types.HasAny())
                {
                    return null;
                }

                type = types.FirstOrDefault();
            }

            try
            {
                // If container resolution throws for any reason, the type's parameterless
                // constructor is used instead.
                return (UserControl)NinjectConfig.Get(type);
            }
            catch
            {
                return (UserControl)Activator.CreateInstance(type);
            }
        }

        public static View GetView(string controller, string action, object model)
        {
            var view = GetView(controller, action);

            if (view == null)
            {
                throw new NullReferenceException("Unable to load view.");
            }

            if (model != null)
            {
                // A missing Model property or a rejected value both surface as
                // MissingFieldException.
                try
                {
                    var modelProperty = view.GetType().GetProperty("Model");

                    modelProperty.SetValue(view, model, null);
                }
                catch
                {
                    throw new MissingFieldException("A Model property must be defined in the UserControl in order to assign a value to it.");
                }
            }

            var result = new View();
            result.Controls.Clear();
            result.Controls.Add(view);
            result.Size = view.Size;

            return result;
        }
    }
}
