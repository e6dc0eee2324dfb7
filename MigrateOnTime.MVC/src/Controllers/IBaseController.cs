namespace MigrateOnTime.MVC.Controllers
{
    /// <summary>
    /// Everything a wizard controller offers: views, keyed data and sign-in.
    /// </summary>
    public interface IBaseController<V> : IViewController<V>, IDataController, IAuthenticationController
    {
    }
}
