/*
 * Code-behind of a WPF page that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MigrateOnTime.WPF.Importer.Views.UsersCSV
{
    public partial class UsersRolesView : Page
    {
        public UsersRolesView()
        {
            InitializeComponent();
        }
    }
}
