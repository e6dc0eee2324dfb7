// Stand-in for the Magellan framework, which no package registry here serves, written from its
// callers in the importer. The WPF part, which runs only in the application: navigators that show
// views in a Frame, and the place holder through which a page fills its layout.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Magellan
{
    public class NavigatorFactory
    {
        private readonly ControllerRouteCatalog routes;

        public NavigatorFactory(ControllerRouteCatalog routes)
        {
            this.routes = routes;
        }

        public INavigator CreateNavigator(Frame frame)
        {
            return new FrameNavigator(routes, frame);
        }

        private class FrameNavigator : Navigator
        {
            private readonly Frame frame;

            public FrameNavigator(ControllerRouteCatalog routes, Frame frame)
                : base(routes)
            {
                this.frame = frame;
            }

            protected override void Show(object view, object model)
            {
                ((FrameworkElement)view).DataContext = model;
                frame.Navigate(view);
            }
        }
    }
}

namespace Magellan.Controls
{
    /// <summary>
    /// Marks where a layout user control shows its page's content. The page puts the layout in its
    /// XAML and hands it the content through the attached ZoneContent:
    /// &lt;views:IndexView&gt;&lt;magellan:ZonePlaceHolder.ZoneContent&gt;...
    /// </summary>
    public class ZonePlaceHolder : ContentControl
    {
        public static readonly DependencyProperty ZoneContentProperty = DependencyProperty.RegisterAttached(
            "ZoneContent", typeof(object), typeof(ZonePlaceHolder), new PropertyMetadata(null));

        public static object GetZoneContent(DependencyObject layout)
        {
            return layout.GetValue(ZoneContentProperty);
        }

        public static void SetZoneContent(DependencyObject layout, object value)
        {
            layout.SetValue(ZoneContentProperty, value);
        }

        public ZonePlaceHolder()
        {
            // Once in the tree, takes the content from the nearest enclosing element that has
            // some: the layout the page filled.
            Loaded += (sender, e) =>
            {
                for (var parent = VisualTreeHelper.GetParent(this); parent != null; parent = VisualTreeHelper.GetParent(parent))
                {
                    if (parent.ReadLocalValue(ZoneContentProperty) != DependencyProperty.UnsetValue)
                    {
                        Content = GetZoneContent(parent);
                        return;
                    }
                }
            };
        }
    }
}
