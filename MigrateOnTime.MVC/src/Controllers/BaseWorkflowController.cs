/*
 * Runs an ordered list of views as a wizard. Subclasses pair each view's action name with an
 * optional function that loads its data. The current 1-based step is persisted in the repository
 * under the key "step". MoveSteps reads that value, adds an offset, clamps the result into
 * 1..Steps.Count, saves it and renders the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MigrateOnTime.MVC.Models;
using MigrateOnTime.Utility.Repository;

namespace MigrateOnTime.MVC.Controllers
{
  public abstract class BaseWorkflowController<V> : BaseController<V>
  {
    protected int step;
    private IList<KeyValuePair<string, Func<IDataController, dynamic>>> Steps;

    protected abstract IList<KeyValuePair<string, Func<IDataController, dynamic>>> SetupWorkflowSteps();
    
    public BaseWorkflowController(IRepository repository)
      : base(repository)
    {
      // SetupWorkflowSteps is a virtual call from the base constructor, so it runs before the
      // subclass constructor body and must not rely on fields that body sets.
      Steps = SetupWorkflowSteps();
    }

    public virtual V Step(dynamic data = null)
    {
      if (Steps == null || Steps.Count == 0 || step > Steps.Count)
      {
        ErrorMessage = string.Format("Unable to process step {0}.", step);
        return ErrorView();
      }

      try
      {
        if (data == null)
        {
          if (Steps[step - 1].Value != null)
            data = Steps[step - 1].Value(this);
        }
      }
      catch
      {
        // A failing loader resets the stored step to 0. The next NextStep then computes 0 + 1 = 1,
        // and a PrevStep computes -1, which the clamp raises to 1.
        Save("step", 0);
        throw;
      }

      return View(Steps[step - 1].Key, data);
    }

    public virtual V MoveSteps(int skip, dynamic data = null)
    {
      step = Get<int>("step") + skip;
      step = Math.Min(Math.Max(step, 1), Steps.Count);
      Save("step", step);

      return Step(data);
    }

    public virtual V NextStep(dynamic data = null)
    {
      return MoveSteps(1, data);
    }

    public virtual V PrevStep(dynamic data = null)
    {
      return MoveSteps(-1, data);
    }
  }
}
