using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using Magellan;
using Magellan.Framework;
using Magellan.Progress;
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.Tests.OnTimeApi;
using MigrateOnTime.Utility.Repository;
using MigrateOnTime.WPF.Importer.App_Start;
using MigrateOnTime.WPF.Importer.Controllers.ContactsCSV;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;
using Ninject;
using Xunit;
using OnTime = MigrateOnTime.OnTimeApi.OnTime;
using Workflow = MigrateOnTime.MVC.Controllers.BaseWorkflowController<Magellan.Framework.ActionResult>;

namespace MigrateOnTime.Tests.Importer
{
    /// <summary>
    /// Sets the importer up as the program does, minus the WPF parts: the windows that show
    /// errors and the sign-in page are replaced by what a user would have done in them.
    /// </summary>
    internal static class ImporterSession
    {
        private static readonly string[] Keys =
        {
            "step", "ontimeproxy", "filename", "columns", "firstname", "lastname", "email", "loginid", "users",
            "loadedUsers", "invalidUsers", "name", "url", "phone", "loadedContacts", "invalidContacts"
        };

        /// <summary>
        /// The message of the last refusal a recording workflow showed.
        /// </summary>
        public static string Error { get; set; }

        public static void Start<TWorkflow>()
        {
            NinjectConfig.Start();
            // AutoMapper 8 refuses a second Initialize in one process; the program starts once.
            AutoMapper.Mapper.Reset();
            AutoMapperConfig.Start();
            NinjectConfig.SetWorkflow<TWorkflow>();
            var repository = new InMemoryRepository();
            foreach (var key in Keys)
            {
                repository.Delete<object>(key);
            }
            Error = null;
        }

        /// <summary>
        /// Binds the workflow to one whose ErrorView records the message instead of showing a
        /// message box; the kernel is private to NinjectConfig.
        /// </summary>
        public static void RecordErrors<TWorkflow>()
            where TWorkflow : Workflow
        {
            var kernel = (IKernel)typeof(NinjectConfig).GetField("kernel", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            kernel.Rebind<Workflow>().To<TWorkflow>();
        }

        /// <summary>
        /// What the Connect step does once the sign-in window has brought back a code: the proxy
        /// is saved and the workflow moves from Connect to the next step, whose page is returned.
        /// </summary>
        public static ActionResult SignIn(StandIn standIn, ScopeEnum scope)
        {
            var onTime = NinjectConfig.Get<OnTime>();
            onTime.Url = standIn.Service.BaseUrl;
            onTime.ClientId = "importer";
            onTime.ClientSecret = "secret";
            onTime.ObtainAccessTokenFromAuthorizationCode(standIn.AuthorizationCode(onTime.ClientId, "www.telrino.com"), "www.telrino.com", scope);
            var workflow = NinjectConfig.Get<Workflow>();
            workflow.Authenticate(onTime.GetMe().LoginId, onTime.Url);
            workflow.Save("ontimeproxy", onTime);
            workflow.Save("step", 1);
            KeepAppSettings();
            return workflow.NextStep();
        }

        /// <summary>
        /// Under Mono, System.Web's URL encoder, which the client's requests use, swaps the test
        /// domain's configuration for one without its appSettings: the tests' App.config ones
        /// are put back.
        /// </summary>
        private static void KeepAppSettings()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            foreach (KeyValueConfigurationElement setting in ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).AppSettings.Settings)
            {
                if (ConfigurationManager.AppSettings[setting.Key] == null)
                {
                    ConfigurationManager.AppSettings[setting.Key] = setting.Value;
                }
            }
        }

        public static string WriteFile(string text)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, text);
            return path;
        }

        public static PageResult Page(ActionResult result)
        {
            Assert.Null(Error);
            return Assert.IsType<PageResult>(result);
        }

        public static T Model<T>(ActionResult result, string viewName)
        {
            var page = Page(result);
            Assert.Equal(viewName, page.ViewName);
            return Assert.IsType<T>(page.Model);
        }
    }

    internal class RecordingUsersWorkflow : UsersCSVWorkflowController
    {
        public RecordingUsersWorkflow(IRepository repository)
            : base(repository)
        {
        }

        public override ActionResult ErrorView()
        {
            ImporterSession.Error = ErrorMessage;
            return null;
        }
    }

    internal class RecordingContactsWorkflow : ContactsCSVWorkflowController
    {
        public RecordingContactsWorkflow(IRepository repository)
            : base(repository)
        {
        }

        public override ActionResult ErrorView()
        {
            ImporterSession.Error = ErrorMessage;
            return null;
        }
    }

    /// <summary>
    /// Carries out navigation as the program's navigator does, from the controller the kernel
    /// makes, but keeps the page instead of showing its WPF view.
    /// </summary>
    internal class PageNavigator : INavigator
    {
        public ActionResult Result { get; private set; }

        public ICollection<INavigationProgressListener> ProgressListeners
        {
            get { return new List<INavigationProgressListener>(); }
        }

        public void Navigate(string path)
        {
            throw new NotSupportedException();
        }

        public void Navigate<TController>(Expression<Func<TController, ActionResult>> action)
            where TController : Controller
        {
            Result = action.Compile()(NinjectConfig.Get<TController>());
        }
    }
}
