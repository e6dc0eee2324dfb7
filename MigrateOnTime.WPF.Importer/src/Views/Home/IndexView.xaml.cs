/*
 * Code-behind for the home index page; it only loads its XAML markup.
 */
using MigrateOnTime.WPF.Importer.ViewModels;
using System.Windows.Controls;

namespace MigrateOnTime.WPF.Importer.Views.Home
{
    public partial class IndexView : Page
    {
        public IndexView()
        {
            InitializeComponent();
        }
    }
}
