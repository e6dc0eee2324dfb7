using System;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.Helpers
{
  /// <summary>
  /// A panel under a header control. Collapsed it shrinks to the header; expanded it takes back
  /// the height it had before.
  /// </summary>
  public class Expander : Panel
  {
    private Control header;
    private int expandedHeight;

    public event EventHandler StateChanged;

    public bool Expanded { get; private set; } = true;

    /// <summary>
    /// Docked on top of the content; setting it replaces the previous header.
    /// </summary>
    public Control Header
    {
      get { return header; }
      set
      {
        if (header != null)
          Controls.Remove(header);

        header = value;
        if (header == null) return;

        header.Dock = DockStyle.Top;
        Controls.Add(header);
        // The control at the back is docked first, so the header stays above the content.
        header.SendToBack();
      }
    }

    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);

      // Content added after the header lands behind it and would be docked first, covering the
      // header's place; the header goes back to the back again.
      if (header != null && e.Control != header)
        header.SendToBack();
    }

    public void Expand()
    {
      if (Expanded) return;

      Height = expandedHeight;
      Expanded = true;
      OnStateChanged();
    }

    public void Collapse()
    {
      if (!Expanded) return;

      expandedHeight = Height;
      Height = header == null ? 0 : header.Height;
      Expanded = false;
      OnStateChanged();
    }

    public void Toggle()
    {
      if (Expanded)
        Collapse();
      else
        Expand();
    }

    private void OnStateChanged()
    {
      if (StateChanged != null)
        StateChanged(this, EventArgs.Empty);
    }
  }
}
