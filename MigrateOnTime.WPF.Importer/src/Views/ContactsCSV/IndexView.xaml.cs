using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using MigrateOnTime.WPF.Importer.Controllers;

namespace MigrateOnTime.WPF.Importer.Views.ContactsCSV
{
    public partial class IndexView : UserControl
    {
        public IndexView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Captions and the selected tab are refreshed on every render, but not in the designer,
        /// where the static UIStep has no meaning.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                UpdateUI();
            }
        }

        private void UpdateUI()
        {
            // UIStep is 1-based. The first step goes back to the menu, and the step equal to the
            // chevron count is the import step. The hidden tab added below is no chevron.
            var chevrons = Chevrons.Items.Cast<TabItem>().Count(tab => tab.Visibility == Visibility.Visible);
            if (BaseWorkflowController.UIStep == 1) { this.Prev.Content = "Menu"; }
            else
            {
                this.Prev.Content = "Back";
            }

            if (BaseWorkflowController.UIStep == chevrons) { this.Next.Content = "Import"; }
            else
            {
                this.Next.Content = "Next";
            }

            // Past the last chevron the wizard is finished, and this overrides the captions set above.
            if (BaseWorkflowController.UIStep > chevrons)
            {
                this.Prev.Content = "Menu";
                this.Next.Content = "Close";
            }

            foreach (TabItem tab in Chevrons.Items)
            {
                tab.IsSelected = false;
            }
            if (BaseWorkflowController.UIStep - 1 < Chevrons.Items.Count)
            {
                TabItem t = (TabItem)Chevrons.Items[BaseWorkflowController.UIStep - 1];
                t.IsSelected = true;
            }
            else
            {
                // With no tab for the finished state, a hidden tab is added and selected so no
                // chevron looks selected. It stands at index UIStep - 1, so later renders select
                // it above instead of adding another.
                Chevrons.Items.Add(new TabItem { Visibility = Visibility.Collapsed, IsSelected = true });
            }
        }
    }
}
