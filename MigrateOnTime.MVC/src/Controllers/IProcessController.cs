/*
 * Declares producing a V result with or without a VM input.
 */
namespace MigrateOnTime.MVC.Controllers
{
    public interface IProcessController<V, VM>
    {
        V Process();

        V Process(VM viewModel);
    }
}
