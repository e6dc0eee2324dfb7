/*
 * A window whose client area is filled by one docked panel that holds the current view; the
 * constructor hands DisplayView to Router.Initialize.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.WinForm
{
    public class Form : System.Windows.Forms.Form
    {
        private IContainer components;
        protected Panel root;

        public Form()
        {
            InitializeComponent();

            Router.Initialize(DisplayView);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            root = new Panel();
            SuspendLayout();

            root.Dock = DockStyle.Fill;
            root.Location = new System.Drawing.Point(0, 0);
            root.Margin = new Padding(0);
            root.Name = "view";
            root.Size = new System.Drawing.Size(0, 0);
            root.TabIndex = 0;

            Controls.Add(root);
            ResumeLayout(false);
            PerformLayout();
        }

        public void DisplayView(View view)
        {
            root.AddView(view);

            int width, height;
            // Resizes the form so its client area matches the view: e.g. a 400x300 view in the
            // 380x260 client area of a 400x300 form gives 420x340.
            width = view.DisplayRectangle.Width - DisplayRectangle.Width;
            height = view.DisplayRectangle.Height - DisplayRectangle.Height;

            width += Width;
            height += Height;

            Size = new System.Drawing.Size(width, height);
        }
    }
}
