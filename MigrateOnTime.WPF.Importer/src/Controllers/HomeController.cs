/*
 * Serves the home page: Index returns a page bound to a fresh HomeViewModel on every call.
 */
using Magellan.Framework;
using MigrateOnTime.WPF.Importer.ViewModels;

namespace MigrateOnTime.WPF.Importer.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return Page(new HomeViewModel());
        }       
    }
}
