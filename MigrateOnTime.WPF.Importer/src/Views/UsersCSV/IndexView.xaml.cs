using MigrateOnTime.WPF.Importer.Controllers;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MigrateOnTime.WPF.Importer.Views.UsersCSV
{
    public partial class IndexView : UserControl
    {
        public IndexView()
        {
            InitializeComponent();
        }       

        /// <summary>
        /// Refreshes button captions and the selected chevron on every render, skipped in the
        /// designer where the static step is not set up.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {            
            base.OnRender(drawingContext);

            if (!DesignerProperties.GetIsInDesignMode(this))
                UpdateUI();
        }

        private void UpdateUI()
        {
            // UIStep is 1-based; step 1 has no earlier page, so Prev leads back to the menu. The
            // hidden tab added below is no chevron.
            var chevrons = Chevrons.Items.Cast<TabItem>().Count(tab => tab.Visibility == Visibility.Visible);
            if (BaseWorkflowController.UIStep == 1)
                Prev.Content = "Menu";
            else
                Prev.Content = "Back";

            if (BaseWorkflowController.UIStep == chevrons)
                Next.Content = "Import";
            else
                Next.Content = "Next";

            // Past the last chevron the import is done, so this overrides both captions set above.
            if (BaseWorkflowController.UIStep > chevrons)
            {
                Prev.Content = "Menu";
                Next.Content = "Close";
            }

            foreach (System.Windows.Controls.TabItem item in Chevrons.Items)
            {
                item.IsSelected = false;
            }

            // With UIStep 4 and three chevrons no chevron fits, so a hidden tab is added to take
            // the selection. It stands at index 3, so later renders in that state select it.
            if (BaseWorkflowController.UIStep -1 < Chevrons.Items.Count)
                (Chevrons.Items[BaseWorkflowController.UIStep - 1] as TabItem).IsSelected = true;
            else
                Chevrons.Items.Add(new TabItem {Visibility = Visibility.Collapsed, IsSelected = true});
        }
    }
}
