/*
 * Checks the WinForms helpers: the option rows that map each item to a pick-list entry, the
 * accordion of expanders, the expander itself, and the control-tree search and model lookup
 * extensions. Layouts are read back from control sizes and tops. Clicks are raised through
 * reflection, since a label header offers no public way to fire its Click event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MigrateOnTime.MVC.Helpers;
using MigrateOnTime.MVC.Models;
using MigrateOnTime.MVC.WinForm;
using Xunit;

namespace MigrateOnTime.Tests.MVC
{
    public class HelperControlsTests
    {
        [Fact]
        public void OptionsRows_PreselectTheMatchingOptionAndWriteTheChoiceIntoTheItem()
        {
            var items = new List<PriorityType> { new PriorityType { Id = 2, Name = "Minor" }, new PriorityType { Id = 3, Name = "Blocker" } };
            var panel = new Panel { Size = new Size(300, 200) };

            // Each item gets a combo box over the targets, and the preselection follows the item's
            // Id, not its name. So "Minor" with Id 2 shows "Medium", and "Blocker" with Id 3 shows
            // "High".
            OptionsControl<PriorityType>.ListToColumn(panel, items, Targets());
            var combos = panel.Controls.Where(c => c is ComboBox, true).Cast<ComboBox>().ToList();

            Assert.Equal(new[] { "Medium", "High" }, combos.Select(c => ((PriorityType)c.SelectedItem).Name));
            // Picking "Low" writes its Id 1 back into the first item, while the second keeps 3.
            combos[0].SelectedIndex = 0;
            Assert.Equal(new int?[] { 1, 3 }, items.Select(i => i.Id));
        }

        [Theory]
        [InlineData(3, false, 300)]
        [InlineData(4, true, 280)]
        public void OptionsRows_ScrollOnlyWhenTallerThanThePanel(int count, bool scrolls, int rowWidth)
        {
            // Rows are 30 px apart and 25 px high: 3 rows need 85 px, 4 rows 115 px.
            var items = Enumerable.Range(1, count).Select(i => new PriorityType { Id = 1, Name = "P" + i }).ToList();
            var panel = new Panel { Size = new Size(300, 100) };

            OptionsControl<PriorityType>.ListToColumn(panel, items, Targets());

            Assert.Equal(scrolls, panel.AutoScroll);
            // Rows fill the 300 px panel, or 280 px once it scrolls. The last row's top is its
            // index times 30, e.g. 90 for four rows.
            Assert.Equal(rowWidth, panel.Controls[0].Width);
            Assert.Equal((count - 1) * 30, panel.Controls[count - 1].Top);
        }

        [Fact]
        public void Accordion_OpeningOneClosesTheOthersAndTheHeaderTogglesIt()
        {
            var accordion = new Accordion { Width = 300 };
            var expanders = Enumerable.Range(0, 3).Select(i => new Expander { Height = 100 }).ToList();
            var headers = expanders.Select(e => ExpanderHelper.CreateLabelHeader(e, "Header", Color.White)).ToList();
            // The first expander is added with false and stays open at 100 px, while the next two
            // collapse to 25 px headers, stacked at tops 0, 100 and 125.
            accordion.Add(expanders[0], false);
            accordion.Add(expanders[1]);
            accordion.Add(expanders[2]);
            // Each expander as height@top.
            Func<string> stack = () => string.Join(" ", expanders.Select(e => e.Height + "@" + e.Top));
            Assert.Equal("100@0 25@100 25@125", stack());

            // Opening the second closes the first, so the tops become 0, 25 and 125.
            Click(headers[1]);
            Assert.Equal("25@0 100@25 25@125", stack());

            // A second click on the same header closes it, leaving three 25 px headers and an
            // accordion 75 px tall.
            Click(headers[1]);
            Assert.Equal("25@0 25@25 25@50", stack());
            Assert.Equal(75, accordion.Height);
        }

        [Fact]
        public void Expander_KeepsItsHeaderAboveContentAndCollapsesToIt()
        {
            var expander = new Expander { Size = new Size(200, 120) };
            var header = ExpanderHelper.CreateLabelHeader(expander, "Header", Color.White);
            var content = new Panel { Dock = DockStyle.Fill };
            expander.Controls.Add(content);

            // The header is 25 px high and the filled content starts right below it. Collapsing
            // keeps just that height, and expanding restores the full 120.
            Assert.Equal(new[] { 0, 25 }, new[] { header.Top, content.Top });
            expander.Collapse();
            Assert.Equal(25, expander.Height);
            expander.Expand();
            Assert.Equal(120, expander.Height);
        }

        [Fact]
        public void Where_ListsDescendantsBeforeTheirParentWhenSearchingAll()
        {
            var inner = new Panel { Name = "inner" };
            inner.Controls.Add(new Label { Name = "leaf" });
            var outer = new Panel { Name = "outer" };
            outer.Controls.Add(inner);
            var host = new Panel();
            host.Controls.Add(outer);
            host.Controls.Add(new Label { Name = "sibling" });

            // A deep search yields children before their parent, so leaf comes before inner and
            // outer. A shallow search gives only the host's direct children, and the filter
            // applies at every level.
            Assert.Equal(new[] { "leaf", "inner", "outer", "sibling" }, host.Controls.Where(c => true, true).Select(c => c.Name));
            Assert.Equal(new[] { "outer", "sibling" }, host.Controls.Where(c => true, false).Select(c => c.Name));
            Assert.Equal(new[] { "leaf", "sibling" }, host.Controls.Where(c => c is Label, true).Select(c => c.Name));
        }

        [Fact]
        public void GetModel_DescendsIntoTheFirstChildOnly()
        {
            var model = new object();
            var first = new Panel();
            first.Controls.Add(new ModelControl { Model = model });
            var host = new Panel();
            host.Controls.Add(first);
            Assert.Same(model, host.GetModel());

            // The first child here is a bare panel, so the ModelControl in second place is never
            // reached and the result is null.
            var second = new Panel();
            second.Controls.Add(new Panel());
            second.Controls.Add(new ModelControl { Model = model });
            Assert.Null(second.GetModel());
        }

        /// <summary>
        /// A control with a Model property, which is what the GetModel check expects to find.
        /// </summary>
        private class ModelControl : UserControl
        {
            public object Model { get; set; }
        }

        private static List<PriorityType> Targets()
        {
            return new List<PriorityType>
            {
                new PriorityType { Id = 1, Name = "Low" },
                new PriorityType { Id = 2, Name = "Medium" },
                new PriorityType { Id = 3, Name = "High" }
            };
        }

        /// <summary>
        /// Control.OnClick is protected, so it is called through reflection to run the header's
        /// Click handlers.
        /// </summary>
        private static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }
    }
}
