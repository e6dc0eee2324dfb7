using System.Collections.Generic;
using AutoMapper;
using MigrateOnTime.MVC.Example.Models;
using MigrateOnTime.MVC.Models;
using MigrateOnTime.MVC.WinForm;
using MigrateOnTime.Utility.Repository;
using Service = MigrateOnTime.OnTimeApi.Models;

namespace MigrateOnTime.MVC.Example.Controllers
{
    public class HomeController : Controller
    {
        private readonly IRepository repository;

        /// <summary>
        /// The Router makes the controller through NinjectConfig, which injects the repository.
        /// </summary>
        public HomeController(IRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// View.GetView looks the action name up as the class name, so the view is named in full.
        /// </summary>
        public View Index()
        {
            var mapping = repository.Get<PriorityMapping>("mapping") ?? new PriorityMapping
            {
                Sources = new List<PriorityType>
                {
                    new PriorityType { Id = 1, Name = "Trivial" },
                    new PriorityType { Id = 2, Name = "Minor" },
                    new PriorityType { Id = 2, Name = "Major" },
                    new PriorityType { Id = 3, Name = "Blocker" }
                },
                // The service's priorities, as the API client reads them.
                Targets = Mapper.Map<List<PriorityType>>(new List<Service.Priority>
                {
                    new Service.Priority { Id = 1, Name = "Low" },
                    new Service.Priority { Id = 2, Name = "Medium" },
                    new Service.Priority { Id = 3, Name = "High" }
                })
            };

            return View("IndexView", mapping);
        }
    }
}
