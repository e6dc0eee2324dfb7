/*
 * Code-behind for the contacts CSV completed page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace MigrateOnTime.WPF.Importer.Views.ContactsCSV
{
    public partial class CompletedView : Page
    {
        public CompletedView()
        {
            InitializeComponent();
        }
    }
}
