/*
 * Declares signing in with a name and token, and signing out.
 */
using MigrateOnTime.MVC.WinForm;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.Controllers
{
    public interface IAuthenticationController
    {
        void Authenticate(string name, string token);

        void SignOut();
    }
}
