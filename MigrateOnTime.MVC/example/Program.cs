using System;
using System.Windows.Forms;
using MigrateOnTime.MVC.WinForm;
using MigrateOnTime.Utility.Repository;
using Ninject;

namespace MigrateOnTime.MVC.Example
{
    /// <summary>
    /// A small window on the Windows Forms MVC framework: priorities of a source system mapped onto
    /// the service's priorities, then the chosen mapping.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            AutoMapperConfig.CreateMappings();

            var kernel = new StandardKernel();
            kernel.Bind<IRepository>().To<InMemoryRepository>();
            NinjectConfig.RegisterServices(kernel);

            var form = new MigrateOnTime.MVC.WinForm.Form { Text = "MigrateOnTime MVC example" };
            // RouteTo needs the UI synchronization context, which exists once the loop runs.
            form.Load += (s, e) => Router.RouteTo("Home", "Index", error => ShowError(form, error));
            Application.Run(form);
        }

        /// <summary>
        /// The message box is shown once the Router has finished reporting, so the route ends first.
        /// </summary>
        public static void ShowError(Control owner, object error)
        {
            owner.BeginInvoke((Action)(() => MessageBox.Show(error.ToString(), "Routing error")));
        }
    }
}
