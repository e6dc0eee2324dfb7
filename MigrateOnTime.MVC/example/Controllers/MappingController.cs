using MigrateOnTime.MVC.Example.Models;
using MigrateOnTime.MVC.WinForm;
using MigrateOnTime.Utility.Repository;

namespace MigrateOnTime.MVC.Example.Controllers
{
    /// <summary>
    /// A second controller: the Router goes from Home to here and back.
    /// </summary>
    public class MappingController : Controller
    {
        private readonly IRepository repository;

        public MappingController(IRepository repository)
        {
            this.repository = repository;
        }

        public View Show(PriorityMapping mapping)
        {
            repository.Save("mapping", mapping);
            return View("MappingView", mapping);
        }
    }
}
