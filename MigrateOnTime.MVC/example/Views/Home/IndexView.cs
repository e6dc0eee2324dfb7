using System.Drawing;
using System.Windows.Forms;
using MigrateOnTime.MVC.Example.Models;
using MigrateOnTime.MVC.Helpers;
using MigrateOnTime.MVC.Models;
using MigrateOnTime.MVC.WinForm;

namespace MigrateOnTime.MVC.Example.Views.Home
{
    /// <summary>
    /// An Accordion of two Expanders: the priority rows, and a note on how to use them.
    /// </summary>
    public class IndexView : UserControl
    {
        private PriorityMapping model;

        public IndexView()
        {
            Size = new Size(420, 350);
        }

        /// <summary>
        /// View.GetView sets the model after construction, so the controls are built here.
        /// </summary>
        public PriorityMapping Model
        {
            get { return model; }
            set
            {
                model = value;
                Controls.Clear();

                var accordion = new Accordion { Width = 400, Location = new Point(10, 5) };
                var rows = new Panel { Dock = DockStyle.Fill };
                // Sized before the rows are made: ListToColumn takes their width from the panel.
                var priorities = new Expander { Size = new Size(accordion.Width, 150) };
                ExpanderHelper.CreateLabelHeader(priorities, "Priorities", Color.LightSteelBlue);
                priorities.Controls.Add(rows);
                OptionsControl<PriorityType>.ListToColumn(rows, model.Sources, model.Targets);

                var about = new Expander { Size = new Size(accordion.Width, 80) };
                about.Controls.Add(new Label
                {
                    Text = "Pick the service priority each source priority becomes.",
                    Dock = DockStyle.Fill
                });
                ExpanderHelper.CreateLabelHeader(about, "About", Color.LightSteelBlue);

                accordion.Add(priorities, false);
                accordion.Add(about);

                var show = new Button { Text = "Show mapping", Width = 120, Location = new Point(10, 310) };
                show.Click += (s, e) => Router.RouteTo("Mapping", "Show", model, error => Program.ShowError(this, error));

                Controls.Add(accordion);
                Controls.Add(show);
            }
        }
    }
}
