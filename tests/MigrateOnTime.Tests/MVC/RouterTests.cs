using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MigrateOnTime.MVC.WinForm;
using MigrateOnTime.Utility.Repository;
using Xunit;
using View = MigrateOnTime.MVC.WinForm.View;

namespace MigrateOnTime.Tests.MVC
{
    /// <summary>
    /// The Router and View find types by the entry assembly's name, and under dotnet test on Mono
    /// there is none. So the checks run in the example program: ExecuteAssembly in a new AppDomain
    /// makes it the entry assembly, and the checks run on its UI thread when it first idles.
    /// </summary>
    [Collection("Router")]
    public class RouterTests
    {
        [Fact]
        public void RouteTo_PutsTheActionsViewWithItsModelInTheLayoutBody()
        {
            InExample(ShowsViews);
        }

        [Fact]
        public void RouteTo_ReportsUnknownControllerOrActionAndGetViewMissingViewOrModel()
        {
            InExample(ReportsErrors);
        }

        [Theory]
        [InlineData(null, "Index", "No controller name was specified.")]
        [InlineData("Home", "", "No view name was specified.")]
        public void ControllerView_WithoutDefaultNames_ThrowsBeforeLookingUp(string controller, string view, string message)
        {
            var ctrl = new PlainController();
            ctrl.SetDefaults(controller, view);

            Assert.Equal(message, Assert.Throws<ArgumentNullException>(() => ctrl.View()).ParamName);
        }

        private class PlainController : Controller
        {
        }

        private static void ShowsViews()
        {
            OnFirstIdle(form =>
            {
                form.Size = new Size(200, 100);
                Assert.Empty(Route("Home", "Index", null));

                // HomeController has only an IRepository constructor, so it came through NinjectConfig.
                var index = Body(form).Controls[0];
                Assert.IsType<View>(index);
                Assert.Equal("MigrateOnTime.MVC.Example.Views.Home.IndexView", index.Controls[0].GetType().FullName);
                var layout = form.Controls[0].Controls[0].Controls[0];
                Assert.Equal(layout.Size, form.DisplayRectangle.Size);

                // A second controller, whose view sits one namespace deeper, and back.
                var mapping = index.GetModel();
                Assert.Empty(Route("Mapping", "Show", mapping));
                var shown = Body(form).Controls[0];
                Assert.Equal("MigrateOnTime.MVC.Example.Views.Mapping.Priorities.MappingView", shown.Controls[0].GetType().FullName);
                Assert.Same(mapping, shown.GetModel());
                Assert.Empty(Route("Home", "Index", null));
                Assert.Same(mapping, Body(form).Controls[0].GetModel());
            });
        }

        private static void ReportsErrors()
        {
            OnFirstIdle(form =>
            {
                // A failure of the background step is reported once, on the UI thread.
                Assert.Single(Route("Missing", "Index", null));
                Assert.Single(Route("Home", "Nope", null));

                // An action that throws is reported with its own message.
                new InMemoryRepository().Save("mapping", "no mapping");
                Assert.Equal(new InvalidCastException().Message, Route("Home", "Index", null).Single());

                Assert.Equal("Unable to load view.", Assert.Throws<NullReferenceException>(() => View.GetView("Home", "Missing", null)).Message);
                Assert.Throws<MissingFieldException>(() => View.GetView("Shared", "Layout", new object()));
            });
        }

        private static void InExample(CrossAppDomainDelegate checks)
        {
            // bin/<Configuration>/net48 of the tests, and the same of the example.
            var bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            var configuration = Path.GetFileName(Path.GetDirectoryName(bin));
            var exe = Path.GetFullPath(Path.Combine(bin, "../../../../../MigrateOnTime.MVC/example/bin", configuration, "net48/MigrateOnTime.MVC.Example.exe"));
            Assert.True(File.Exists(exe), "Build the example first: " + exe);

            var domain = AppDomain.CreateDomain("example", null, new AppDomainSetup { ApplicationBase = bin });
            try
            {
                domain.DoCallBack(checks);
                domain.ExecuteAssembly(exe);
                Assert.True((bool?)domain.GetData("ran"), "The checks did not run.");
                var failure = (string)domain.GetData("failure");
                Assert.True(failure == null, failure);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void OnFirstIdle(Action<System.Windows.Forms.Form> checks)
        {
            EventHandler idle = null;
            idle = (s, e) =>
            {
                Application.Idle -= idle;
                AppDomain.CurrentDomain.SetData("ran", true);
                var form = Application.OpenForms[0];
                try
                {
                    // The program's own first route finishes first, so it cannot land after ours.
                    Pump(() => Body(form) != null && Body(form).HasChildren);
                    checks(form);
                }
                catch (Exception ex)
                {
                    AppDomain.CurrentDomain.SetData("failure", ex.ToString());
                }
                finally
                {
                    form.Close();
                }
            };
            Application.Idle += idle;
        }

        /// <summary>
        /// Routes and pumps messages until the continuation on the UI thread has called back; an
        /// error reported from another thread is marked as such.
        /// </summary>
        private static List<string> Route(string controller, string action, object data)
        {
            var errors = new List<string>();
            var loaded = false;
            var ui = Thread.CurrentThread;
            Router.RouteTo(controller, action, data, e => { lock (errors) errors.Add(Thread.CurrentThread == ui ? (string)e : "off the UI thread: " + e); }, _ => loaded = true);
            // The continuation reports last, on this thread.
            Pump(() => loaded || errors.ToArray().Any(e => !e.StartsWith("off the UI thread")));
            return errors;
        }

        private static void Pump(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Application.DoEvents();
            }
        }

        private static Control Body(System.Windows.Forms.Form form)
        {
            // The form's panel holds the Router's root View, which holds the layout.
            var root = form.Controls[0];
            return root.HasChildren ? (Control)((dynamic)root.Controls[0].Controls[0]).Body : null;
        }
    }
}
