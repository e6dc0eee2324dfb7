/*
 * Stacks Expander controls top to bottom in a double-buffered WinForms panel. Add sizes an
 * expander, subscribes to its StateChanged event and lays out the panel. When any expander changes
 * state, every other expanded one is collapsed and the stack is laid out again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.Helpers
{
  public class Accordion : Panel
  {
    private bool processing;
    private IContainer components;

    public Accordion()
    {
      InitializeComponent();

      this.DoubleBuffered = true;
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      this.UpdateStyles();
    }

    public void Add(Expander expander, bool collapse = true)
    {
      if (collapse) 
        expander.Collapse();

      expander.Width = Width - Margin.Horizontal - expander.Margin.Horizontal;
      Controls.Add(expander);
      expander.StateChanged += expander_StateChanged;
      ArrangeLayout();
    }

    private void expander_StateChanged(object sender, EventArgs e)
    {
      // A StateChanged raised while this handler is already running returns at once, so only the
      // outermost call collapses and lays out.
      if (processing) return;
      
      processing = true;
      var current = sender as Expander;

      // Every child must be an Expander, because this foreach casts each control.
      foreach (Expander expander in Controls)
      {
        if (expander != current && expander.Expanded)
          expander.Collapse();
      }

      ArrangeLayout();
      processing = false;
    }

    private void ArrangeLayout()
    {
      var top = Padding.Top;

      foreach (Expander expander in Controls)
      {
        expander.Width = Width;
        expander.Top = top;
        top += expander.Height;
      }

      // The height is Padding.Top plus the sum of the child heights, so padding 4 with expanders
      // of 25 and 100 gives 129.
      Size = new Size(this.Width, top);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      this.ArrangeLayout();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
    }
  }
}
