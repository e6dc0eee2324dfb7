namespace MigrateOnTime.MVC.Controllers
{
    public interface IViewController<V>
    {
        /// <summary>
        /// Error message for all views
        /// </summary>
        string ErrorMessage { get; set; }

        V View(object model = null);

        /// <summary>
        /// Loads the named action's view instead of the default one.
        /// </summary>
        V View(string action, object model = null);

        V BaseView(object model = null);

        V ErrorView();
    }
}
