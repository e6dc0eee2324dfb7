/*
 * Builds a fixed-height, vertically centered, left-aligned header label for an Expander. It
 * installs the label as the expander's header and returns it, and clicking the label toggles the
 * expander.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.Helpers
{
  public static class ExpanderHelper
  {
    public static Label CreateLabelHeader(Expander expander, string text, Color backColor, Image collapsedImage = null, Image expandedImage = null, int height = 25, Font font = null)
    {
      Label headerLabel = new Label();
      headerLabel.Text = text;
      headerLabel.AutoSize = false;
      headerLabel.Height = height;
      if (font != null) headerLabel.Font = font;
      headerLabel.TextAlign = ContentAlignment.MiddleLeft;

      // Images are used only when both are given. The label starts with the collapsed image,
      // aligned to the right.
      if (collapsedImage != null && expandedImage != null)
      {
        headerLabel.Image = collapsedImage;
        headerLabel.ImageAlign = ContentAlignment.MiddleRight;
      }

      headerLabel.BackColor = backColor;

      if (collapsedImage != null && expandedImage != null)
      {
        // Each state change swaps the label's image based on the expander's new Expanded value.
        expander.StateChanged += (x, y) =>
          {
            headerLabel.Image = expander.Expanded ? collapsedImage : expandedImage;
          };
      }

      headerLabel.Click += (x, y) => expander.Toggle();
      expander.Header = headerLabel;

      return headerLabel;
    }
  }
}
