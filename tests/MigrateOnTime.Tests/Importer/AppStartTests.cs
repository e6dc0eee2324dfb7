/*
 * Tests the importer's startup wiring. Start picks a workflow and NinjectConfig.SetWorkflow
 * rebinds it, and the step controllers built through Factory or NinjectConfig must then answer
 * inside the workflow chosen last. The tests read and write the shared "step" value through
 * whatever BaseWorkflowController is bound at the time, so every test that touches the workflow
 * begins with Start. Further tests check that AutoMapper carries users and roles between the
 * service and importer models, and that Column equality depends on both Index and Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Magellan.Framework;
using MigrateOnTime.WPF.Importer;
using MigrateOnTime.WPF.Importer.App_Start;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.ContactsCSV;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;
using MigrateOnTime.WPF.Importer.Models;
using MigrateOnTime.WPF.Importer.ViewModels;
using Xunit;
using static MigrateOnTime.Tests.Importer.ImporterSession;
using Api = MigrateOnTime.OnTimeApi.Models;
using Workflow = MigrateOnTime.MVC.Controllers.BaseWorkflowController<Magellan.Framework.ActionResult>;

namespace MigrateOnTime.Tests.Importer
{
    /// <summary>
    /// Naming the "Mapper" collection puts this class in one xUnit collection with any other class
    /// that names it, and xUnit runs the tests of a collection one after another.
    /// </summary>
    [Collection("Mapper")]
    public class AppStartTests
    {
        [Fact]
        public void StepControllersWorkInTheWorkflowChosenLast()
        {
            Start<UsersCSVWorkflowController>();
            // Each step's Process goes one step back; from step 2 that shows the workflow's own
            // Connect page.
            AssertConnectPages<WPF.Importer.ViewModels.UsersCSV.ConnectViewModel>(
                () => NinjectConfig.Get<UsersCSVController>().Connect(),
                () => Factory.UsersCSV.CreateConnectController<ActionResult>().Process(),
                () => Factory.UsersCSV.CreateLoadFileController<ActionResult>().Process(),
                () => Factory.UsersCSV.CreateConfigurationController<ActionResult>().Process(),
                () => Factory.UsersCSV.CreateUsersRolesController<ActionResult>().Process(),
                () => Factory.UsersCSV.CreateImportController<ActionResult>().Process());

            NinjectConfig.SetWorkflow<ContactsCSVWorkflowController>();
            // A type that is no workflow leaves the binding alone.
            NinjectConfig.SetWorkflow<HomeController>();
            // The Contacts Connect page must come back from every step. This shows that the Users
            // binding made by Start was replaced and that the HomeController call kept the
            // Contacts binding.
            AssertConnectPages<WPF.Importer.ViewModels.ContactsCSV.ConnectViewModel>(
                () => NinjectConfig.Get<ContactsCSVController>().Connect(),
                () => Factory.ContactsCSV.CreateConnectController<ActionResult>().Process(),
                () => Factory.ContactsCSV.CreateLoadFileController<ActionResult>().Process(),
                () => Factory.ContactsCSV.CreateCustomerConfigurationController<ActionResult>().Process(),
                () => Factory.ContactsCSV.CreateContactConfigurationController<ActionResult>().Process(),
                () => Factory.ContactsCSV.CreateImportController<ActionResult>().Process());
        }

        [Fact]
        public void HomeStartsEitherWorkflowAtConnectAfterAnotherWasLeftPartWay()
        {
            Start<UsersCSVWorkflowController>();
            var navigator = new PageNavigator();
            var home = new HomeViewModel { Navigator = navigator };

            home.StartUsersMigration.Execute(null);
            // A saved step of 6 stands for a workflow left part way through. Starting the other
            // workflow must still land on its Connect page rather than resume at step 6.
            NinjectConfig.Get<Workflow>().Save("step", 6);
            home.StartContactsMigration.Execute(null);
            Model<WPF.Importer.ViewModels.ContactsCSV.ConnectViewModel>(navigator.Result, "Connect");

            // The step is set again because the Contacts start moved it back to Connect, and this
            // case also needs a workflow left part way.
            NinjectConfig.Get<Workflow>().Save("step", 6);
            home.StartUsersMigration.Execute(null);
            Model<WPF.Importer.ViewModels.UsersCSV.ConnectViewModel>(navigator.Result, "Connect");
        }

        /// <summary>
        /// Each step starts from a saved step of 2 and must show the "Connect" view with a
        /// TConnectViewModel model, leaving the step at 1. For example, 2 goes back to 1, and step
        /// 1 is Connect.
        /// </summary>
        private static void AssertConnectPages<TConnectViewModel>(params Func<ActionResult>[] steps)
        {
            foreach (var step in steps)
            {
                NinjectConfig.Get<Workflow>().Save("step", 2);
                Model<TConnectViewModel>(step(), "Connect");
                Assert.Equal(1, NinjectConfig.Get<Workflow>().Get<int>("step"));
            }
        }

        [Fact]
        public void UsersAndRolesMapBetweenServiceAndImporter()
        {
            Start<UsersCSVWorkflowController>();

            // Every role on a user fetched from the service comes back ticked, so existing roles
            // start out selected.
            var user = Mapper.Map<User>(new Api.User
            {
                LoginId = "jdoe",
                FirstName = "John",
                SecurityRoles = new[] { new Api.SecurityRole { Id = 2 }, new Api.SecurityRole { Id = 3 } }
            });
            Assert.Equal("jdoe", user.LoginId);
            Assert.Equal(new[] { 2, 3 }, user.SecurityRoles.Select(role => role.Id));
            Assert.All(user.SecurityRoles, role => Assert.True(role.IsSelected));

            // Ticked the way a role header ticks it.
            var ticked = new SecurityRole { Id = 2 };
            // Role 2 is ticked the way a header does it, while role 1 stays unticked. Only Id 2
            // may reach the posted user, so unticked roles are dropped when mapping back.
            ticked.HeaderSecurityRoleUpdated(true);
            var posted = Mapper.Map<IEnumerable<Api.User>>(new[]
            {
                new User
                {
                    LoginId = "asmith",
                    Email = "ann@example.com",
                    SecurityRoles = new List<SecurityRole> { new SecurityRole { Id = 1 }, ticked }
                }
            }).Single();
            Assert.Equal("asmith", posted.LoginId);
            Assert.Equal("ann@example.com", posted.Email);
            // The importer user sets no password and no active flag, so the mapping itself must
            // supply an empty password and IsActive true.
            Assert.Equal(string.Empty, posted.Password);
            Assert.True(posted.IsActive);
            Assert.Equal(new int?[] { 2 }, posted.SecurityRoles.Select(role => role.Id));

            // Header roles keep the service role's Id and Name.
            var header = Mapper.Map<List<HeaderSecurityRole>>(new[] { new Api.SecurityRole { Id = 2, Name = "Migration Users" } }).Single();
            Assert.Equal(2, header.Id);
            Assert.Equal("Migration Users", header.Name);
        }

        [Fact]
        public void ColumnsAreEqualOnlyWithTheSameIndexAndName()
        {
            // Equality compares Name case-sensitively, since "email" differs from "Email". A null
            // on either side of == gives false unless both sides are null.
            var email = new Column { Index = 2, Name = "Email" };
            var same = new Column { Index = 2, Name = "Email" };
            Assert.True(email == same);
            Assert.True(email.Equals((object)same));
            Assert.Equal(email.GetHashCode(), same.GetHashCode());
            Assert.True(email != new Column { Index = 3, Name = "Email" });
            Assert.True(email != new Column { Index = 2, Name = "email" });
            Assert.True(email != null);
            Assert.False(null == email);
            Assert.True((Column)null == null);
        }
    }
}
