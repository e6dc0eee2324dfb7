/*
 * Serves as the base for controllers that are generic over a view type V. It keeps the IRepository
 * given at construction and forwards keyed Get and Save calls to it. View creation, error display,
 * authentication and sign-out are left to subclasses.
 */
using MigrateOnTime.Utility.Repository;

namespace MigrateOnTime.MVC.Controllers
{
  public abstract class BaseController<V> : IBaseController<V>, IViewController<V>, IDataController, IAuthenticationController
  {
    protected IRepository Repository { get; set; }
    public virtual string ErrorMessage { get; set; }

    public abstract V View(object model = null);
    public abstract V View(string action, object model = null);
    public abstract V BaseView(object model = null);
    public abstract V ErrorView();

    public BaseController(IRepository repository)
    {
      Repository = repository;
    }

    public virtual T Get<T>(string key)
    {
      return Repository.Get<T>(key);
    }

    public virtual T Save<T>(string key, T data)
    {
      return Repository.Save<T>(key, data);
    }

    public abstract void Authenticate(string name, string token);
    public abstract void SignOut();
  }
}
