using System.Drawing;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.Example.Views.Shared
{
    /// <summary>
    /// The frame around every view: a title bar and the Body the Router puts views into.
    /// </summary>
    public class Layout : UserControl
    {
        public Panel Body { get; private set; }

        public Layout()
        {
            Size = new Size(420, 380);
            Body = new Panel { Dock = DockStyle.Fill };
            Controls.Add(Body);
            Controls.Add(new Label
            {
                Text = "Priority mapping",
                Dock = DockStyle.Top,
                Height = 30,
                Font = new Font(Font.FontFamily, 12, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            });
        }
    }
}
