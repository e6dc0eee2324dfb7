/*
 * Declares typed retrieval and saving of data by string key.
 */
using MigrateOnTime.MVC.WinForm;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.Controllers
{
    public interface IDataController
    {
        T Get<T>(string key);

        T Save<T>(string key, T data);
    }
}
