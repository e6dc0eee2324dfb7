using Magellan;

namespace MigrateOnTime.WPF.Importer.App_Start
{
    public static class NavigatorConfig
    {
        public static void RegisterNavigators(NavigatorFactory navigators)
        {
            // Setup the window
            Window.MainWindow = new Window();
            // The window is shown before its frame is handed to the navigator, so the first page
            // has a visible host.
            Window.MainWindow.Show();

            // Create the navigator for the main window's frame
            Window.Navigator = navigators.CreateNavigator(Window.MainWindow.Frame);

            // Add the window request progress
            Window.Navigator.ProgressListeners.Add(Window.MainWindow);

            // Navigate to the default action
            Window.Navigator.Navigate(string.Empty);
        }
    }
}
