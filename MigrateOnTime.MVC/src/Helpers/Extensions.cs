/*
 * Adds index-based iteration and a filtered, optionally recursive search to WinForms control
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.Helpers
{
  public static class Extensions
  {
    public static void ForEach(this Control.ControlCollection ControlCollection, Action<Control> Action)
    {
      for (int i = 0; i < ControlCollection.Count; i++)
        Action.Invoke(ControlCollection[i]);
    }

    /// <summary>
    /// With SearchAllChildren, the search runs depth first and lists each control's matching
    /// descendants before the control itself. Without it, only the direct children are tested.
    /// </summary>
    public static IEnumerable<Control> Where(this Control.ControlCollection ControlCollection, Func<Control, bool> Condition, bool SearchAllChildren)
    {
      var lstControls = new List<Control>();

      ControlCollection.ForEach((ctrl) =>
      {
        if (SearchAllChildren)
        {
          lstControls.AddRange(ctrl.Controls.Where(Condition, true));
        }

        if (Condition.Invoke(ctrl))
        {
          lstControls.Add(ctrl);
        }
      });

      return lstControls;
    }
  }
}
