/*
 * A model class with no members, so it carries no data.
 */
namespace MigrateOnTime.MVC.ViewModels
{
    public class IndexViewModel
    {
    }
}
