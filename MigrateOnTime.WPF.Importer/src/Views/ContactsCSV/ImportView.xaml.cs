/*
 * Code-behind for the contacts CSV import page; only loads its XAML.
 */
using System.Windows.Controls;

namespace MigrateOnTime.WPF.Importer.Views.ContactsCSV
{
    public partial class ImportView : Page
    {
        public ImportView()
        {
            InitializeComponent();
        }
    }
}
