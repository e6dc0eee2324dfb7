/*
 * A user control that pairs a label with a drop-down list of options in two equal columns, plus a
 * helper that stacks one such control per item down a panel. Setting DataSource binds the options
 * by Id and Name, preselects the option whose Id matches SelectedItem, and hooks a handler that
 * copies the chosen option's Id back into SelectedItem. SelectedItem must therefore be set before
 * DataSource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.Helpers
{
    public class OptionsControl<T> : UserControl where T : OptionsType
    {
        #region Fields

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private ComboBox combobox;
        private Label label;

        #endregion Fields

        #region Properties

        public string Label { get { return label.Text; } set { label.Text = value; } }
        public T SelectedItem { get; set; }
        public List<T> DataSource
        {
            get { return (List<T>)combobox.DataSource; }
            set
            {
                combobox.DataSource = value;
                combobox.ValueMember = "Id";
                combobox.DisplayMember = "Name";

                // Without a prior SelectedItem nothing is preselected; two null Ids also count as
                // a match.
                if (SelectedItem != null)
                {
                    IEnumerable<T> results = value.Where(x => x.Id == SelectedItem.Id);
                    if (results != null && results.Any())
                    {
                        combobox.SelectedIndex = combobox.Items.IndexOf(results.FirstOrDefault());
                    }
                }

                combobox.SelectedIndexChanged += new EventHandler(delegate (object s, EventArgs e)
                {
                    // Writes into the object held in SelectedItem, so with ListToColumn the
                    // caller's own item receives the chosen option's Id.
                    SelectedItem.Id = (int?)((T)combobox.SelectedItem).Id;
                });
            }
        }

        #endregion Properties

        #region Constructors

        public OptionsControl()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Public Static Methods

        public static void ListToColumn(ScrollableControl panel, List<T> items, List<T> options)
        {
            int y = 0, height = 30, width = panel.Width, comboWidth = 25;

            // Example: 5 items need (5 - 1) * 30 + 25 = 145 pixels; a panel shorter than that
            // turns on scrolling and narrows each row by 20.
            if (((items.Count - 1) * height) + comboWidth > panel.Height)
            {
                width -= 20;
                panel.AutoScroll = true;
            }

            foreach (T item in items)
            {
                // The initializer assigns SelectedItem before DataSource, which the preselection
                // depends on.
                panel.Controls.Add(new OptionsControl<T>
                {
                    Label = item.Name,
                    SelectedItem = item,
                    DataSource = options,
                    Size = new Size(width, comboWidth),
                    Location = new Point(0, y)
                });

                y += height;
            }
        }

        #endregion Public Static Methods

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            label = new Label();
            combobox = new ComboBox();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();

            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(label, 0, 0);
            tableLayoutPanel1.Controls.Add(combobox, 1, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(4, 4, 4, 4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Size = new Size(327, 38);
            tableLayoutPanel1.TabIndex = 0;

            label.AutoSize = true;
            label.Dock = DockStyle.Fill;
            label.Location = new Point(4, 0);
            label.Margin = new Padding(4, 0, 4, 0);
            label.Name = "label";
            label.Size = new Size(155, 38);
            label.TabIndex = 0;
            label.Text = "[Text]";
            label.TextAlign = ContentAlignment.MiddleLeft;

            combobox.Dock = DockStyle.Fill;
            combobox.DropDownStyle = ComboBoxStyle.DropDownList;
            combobox.FormattingEnabled = true;
            combobox.Location = new Point(167, 4);
            combobox.Margin = new Padding(4, 4, 4, 4);
            combobox.Name = "combobox";
            combobox.Size = new Size(156, 24);
            combobox.TabIndex = 1;

            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Margin = new Padding(4, 4, 4, 4);
            Name = "OptionsControl";
            Size = new Size(327, 38);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion Private Methods
    }
}
