using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MigrateOnTime.MVC.Example.Models;
using MigrateOnTime.MVC.WinForm;

namespace MigrateOnTime.MVC.Example.Views.Mapping.Priorities
{
    /// <summary>
    /// Lists each source priority with the target it was mapped onto. It sits one namespace below
    /// Views.Mapping, where View.GetView's scan finds it.
    /// </summary>
    public class MappingView : UserControl
    {
        private PriorityMapping model;

        public MappingView()
        {
            Size = new Size(420, 350);
        }

        public PriorityMapping Model
        {
            get { return model; }
            set
            {
                model = value;
                Controls.Clear();

                var lines = model.Sources.Select(s => s.Name + " -> " + model.Targets.First(t => t.Id == s.Id).Name);
                Controls.Add(new Label { Text = string.Join("\n", lines), Location = new Point(10, 10), Size = new Size(400, 120) });

                var back = new Button { Text = "Back", Location = new Point(10, 310) };
                back.Click += (s, e) => Router.RouteTo("Home", "Index", error => Program.ShowError(this, error));
                Controls.Add(back);
            }
        }
    }
}
