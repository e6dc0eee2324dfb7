/*
 * Code-behind for the shared layout user control; only loads its XAML.
 */
using System.Windows.Controls;

namespace MigrateOnTime.WPF.Importer.Views.Shared
{    
    public partial class _Layout : UserControl
    {
        public _Layout()
        {
            InitializeComponent();
        }
    }
}
