// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit), which no package registry here serves,
// written from its one caller, the importer's Window.xaml: a BusyIndicator around the main frame
// with IsBusy. While busy, its content takes no input and the wait cursor shows.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false, OnIsBusyChanged));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        private static void OnIsBusyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (BusyIndicator)element;
            var busy = (bool)e.NewValue;

            // Disabling the indicator disables everything inside it, so no second request starts
            // while one runs.
            indicator.IsEnabled = !busy;
            indicator.Cursor = busy ? Cursors.Wait : null;
            indicator.ForceCursor = busy;
        }
    }
}
