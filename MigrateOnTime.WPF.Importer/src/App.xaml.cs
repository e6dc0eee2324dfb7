/*
 * Boots the app: after WPF's base startup it shows unhandled dispatcher exceptions in a message
 * box, then runs the App_Start steps in order, ending with controller, route and navigator
 * registration into GlobalConfig; exit stops the Ninject and AutoMapper setup.
 */
using Magellan.Events;
using Magellan.Framework;
using MigrateOnTime.WPF.Importer.App_Start;
using System;
using System.Windows;
using System.Windows.Threading;

namespace MigrateOnTime.WPF.Importer
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Handled stays false, so the exception still ends the app after the box closes.
            this.Dispatcher.UnhandledException += (_, ex) => MessageBox.Show(ex.Exception.Message);

            App_Start.NinjectConfig.Start();
            App_Start.AutoMapperConfig.Start();
            App_Start.ControllerConfig.RegisterControllers(App_Start.GlobalConfig.Controllers);
            App_Start.RouteConfig.RegisterRoutes(App_Start.GlobalConfig.Routes);
            App_Start.NavigatorConfig.RegisterNavigators(App_Start.GlobalConfig.Navigators);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            App_Start.NinjectConfig.Stop();
            App_Start.AutoMapperConfig.Stop();
        }              
    }
}
