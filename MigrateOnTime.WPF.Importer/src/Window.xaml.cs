/*
 * Main window that listens for navigation progress: each event is run through its Dispatcher,
 * where a begin-request event turns the busy indicator on and a complete event turns it off; other
 * event types change nothing.
 */
using Magellan;
using Magellan.Events;
using Magellan.Progress;
using System;
using System.Windows;

namespace MigrateOnTime.WPF.Importer
{
    public partial class Window : System.Windows.Window, INavigationProgressListener
    {
        public static Window MainWindow { get; set; }
        public static INavigator Navigator { get; set; }

        public Window()
        {
            InitializeComponent();
        }

        #region INavigationProgressListener Members

        public void UpdateProgress(NavigationEvent navigationEvent)
        {
            // Invoke waits for the UI thread to run the lambda, so the indicator is only changed
            // on that thread.
            Dispatcher.Invoke(new Action(() =>
            {
                if (navigationEvent is BeginRequestNavigationEvent)
                    BusyIndicator.IsBusy = true;

                if (navigationEvent is CompleteNavigationEvent)
                    BusyIndicator.IsBusy = false;

            }));
        }
        #endregion
    }
}
