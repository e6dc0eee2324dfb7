using System.Collections.Generic;
using System.Linq;
using Magellan.Framework;
using MigrateOnTime.Tests.OnTimeApi;
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.WPF.Importer.App_Start;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.UsersCSV;
using MigrateOnTime.WPF.Importer.ViewModels;
using MigrateOnTime.WPF.Importer.Models;
using MigrateOnTime.WPF.Importer.Utility;
using MigrateOnTime.WPF.Importer.ViewModels.UsersCSV;
using Xunit;
using static MigrateOnTime.Tests.Importer.ImporterSession;
using Workflow = MigrateOnTime.MVC.Controllers.BaseWorkflowController<Magellan.Framework.ActionResult>;

namespace MigrateOnTime.Tests.Importer
{
    /// <summary>
    /// In the Mapper collection, so these tests never run beside the other tests that reset the
    /// static mapper or rebind the shared kernel.
    /// </summary>
    [Collection("Mapper")]
    public class UsersImportTests
    {
        private const string UsersFile =
            "Login Id,First Name,Last Name,Email,Title\n" +
            "jdoe, John ,Doe,john@example.com,Dev\n" +
            "\n" +
            "asmith,Ann,Smith,ann@example.com,QA\n" +
            "kbrown,Kim,Brown,kim@example.com,Ops\n" +
            "JDOE,Jane,Doe,jane@example.com,Dev\n" +
            ",Bad,Row,not-an-email,X\n" +
            "ADMIN,Site,Admin,admin@example.com,Boss\n";

        [Fact]
        public void UsersFromFileAreImportedWithTheRolesTicked()
        {
            Start<UsersCSVWorkflowController>();
            using (var standIn = new StandIn())
            {
                var navigator = new PageNavigator();
                var home = Assert.IsType<HomeViewModel>(Page(new HomeController().Index()).Model);
                home.Navigator = navigator;
                home.StartUsersMigration.Execute(null);
                Assert.Null(Model<ConnectViewModel>(navigator.Result, "Connect").BaseUrl);

                // Asks for read, write and delete scopes together, combined as flags.
                var signedIn = SignIn(standIn, ScopeEnum.DataRead | ScopeEnum.DataWrite | ScopeEnum.DataDelete);
                Assert.Null(Model<LoadFileViewModel>(signedIn, "LoadFile").FileName);
                var controller = NinjectConfig.Get<UsersCSVController>();

                var configuration = Model<ConfigurationViewModel>(controller.LoadFile(new LoadFileViewModel { FileName = WriteFile(UsersFile) }), "Configuration");
                // The default header mapping from the Configuration page is passed on unchanged.
                var roles = Model<UsersRolesViewModel>(controller.Configuration(configuration), "UsersRoles");
                var users = roles.Users.ToDictionary(user => user.LoginId);
                // Six users come back in file order. The blank line is dropped, but the invalid
                // row and the existing row are kept.
                Assert.Equal(new[] { "jdoe", "asmith", "kbrown", "JDOE", "", "ADMIN" }, users.Keys);
                // Values are trimmed: " John " becomes John.
                Assert.Equal("John", users["jdoe"].FirstName);
                // The row with no login id is left unselected and carries a note saying why.
                Assert.False(users[""].IsSelected);
                Assert.Contains("Missing login Id value", users[""].Notes);
                // ADMIN is disabled with a single note, since the service already holds admin in
                // lower case.
                Assert.False(users["ADMIN"].IsEnabled);
                Assert.Equal(new[] { "Exists in Telrino" }, users["ADMIN"].Notes);

                // Developers for everyone through the header, Migration Users for one user, and
                // one user left out.
                var developers = roles.SecurityRoles.Single(role => role.Name == "Developers");
                // Ticking the header and running SelectAll gives Developers to every enabled user.
                // The stored records show Developers has id 3.
                developers.IsSelected = true;
                developers.SelectAll.Execute(null);
                // Role id 2 is Migration Users, which gives the count of 1 in the summary.
                users["asmith"].SecurityRoles.Single(role => role.Id == 2).IsSelected = true;
                users["kbrown"].IsSelected = false;
                var import = Model<ImportViewModel>(controller.UsersRoles(roles), "Import");
                // Three users remain: jdoe, asmith and JDOE. kbrown, the invalid row and the
                // disabled row are unselected. So Developers is 3, Migration Users 1 and
                // Administrators 0.
                var summary = new Dictionary<string, int> { { "Total number of users being imported:", 3 }, { "Administrators(s)", 0 }, { "Migration Users(s)", 1 }, { "Developers(s)", 3 } };
                Assert.Equal(summary, import.UsersSummary);

                // Back on the step, the choices made are shown again.
                roles = Model<UsersRolesViewModel>(controller.Import(), "UsersRoles");
                users = roles.Users.ToDictionary(user => user.LoginId);
                // asmith's roles are in id order 1, 2 and 3, so only Migration Users and
                // Developers are ticked.
                Assert.Equal(new[] { false, true, true }, users["asmith"].SecurityRoles.Select(role => role.IsSelected));
                Assert.Equal(new[] { false, false, true }, roles.SecurityRoles.Select(role => role.IsSelected));
                // In file order: jdoe, asmith, kbrown, JDOE, the unnamed row, ADMIN.
                Assert.Equal(new[] { true, true, false, true, false, false }, roles.Users.Select(user => user.IsSelected));
                import = Model<ImportViewModel>(controller.UsersRoles(roles), "Import");
                // Going back and forward again leaves the summary the same.
                Assert.Equal(summary, import.UsersSummary);

                var completed = Model<CompletedViewModel>(controller.Import(import), "Completed");
                // Of the three selected users, two are created.
                Assert.Equal("2 user(s) uploaded successfully into Telrino.", completed.LoadedUsersMsg);
                Assert.Equal(new[] { "jdoe", "asmith" }, completed.LoadedUsers.Select(user => user.LoginId));
                // The service takes login ids whatever their case, so the second jdoe is refused.
                Assert.Equal("1 user(s) failed to upload.", completed.InvalidUsersMsg);
                Assert.Equal("JDOE", completed.InvalidUsers.Single().LoginId);
                Assert.Contains("taken", completed.InvalidUsers.Single().Result.ErrorMessage);
                var stored = standIn.Service.Records("users").ToDictionary(user => (string)user["login_id"]);
                // admin was already stored, and the refused JDOE added nothing.
                Assert.Equal(new[] { "admin", "jdoe", "asmith" }, stored.Keys);
                Assert.Equal(new[] { 3 }, stored["jdoe"]["security_roles"].Select(role => (int)role["id"]));
                // asmith keeps both ticked roles, and jdoe has only the one the header gave.
                Assert.Equal(new[] { 2, 3 }, stored["asmith"]["security_roles"].Select(role => (int)role["id"]));
                Assert.True((bool)stored["asmith"]["is_active"]);
                Assert.Equal("Smith", (string)stored["asmith"]["last_name"]);
            }
        }

        [Theory]
        [InlineData("John", "Doe", "john.doe@example.com", "jdoe", null)]
        [InlineData(" ", "Doe", "john@example.com", "jdoe", "Missing first name value")]
        [InlineData("John", "", "john@example.com", "jdoe", "Missing last name value")]
        [InlineData("John", "Doe", "john..doe@example.com", "jdoe", "Invalid email address")]
        [InlineData("John", "Doe", "john@example.com", "", "Missing login Id value")]
        public void UserNeedsNamesAnEmailAndALoginId(string first, string last, string email, string loginId, string note)
        {
            var user = new User { FirstName = first, LastName = last, Email = email, LoginId = loginId, Notes = new List<string>() };
            // Validate.User returns true exactly when no note is expected.
            Assert.Equal(note == null, Validate.User(user));
            // After this second call the notes still hold at most one entry, so validating again
            // does not repeat a note.
            Validate.User(user);
            Assert.Equal(note == null ? new string[0] : new[] { note }, user.Notes);
        }

        [Fact]
        public void UsersAreReadFromTheMappedColumnsAndHeadersMatchedUnlessAChoiceIsSaved()
        {
            Start<UsersCSVWorkflowController>();
            var workflow = NinjectConfig.Get<Workflow>();
            var columns = new[] { "Login ID", "FIRSTNAME", "first name", "Last Name", "e-mail", "Email", "login_id" }
                .Select((name, index) => new Column { Index = index, Name = name }).ToList();
            workflow.Save("columns", columns);

            var configuration = ConfigurationViewModel.GetData(workflow);
            // With nothing saved, FIRSTNAME (1) beats first name (2), Last Name is 3, Email (5) is
            // picked over e-mail (4), and Login ID (0) beats login_id (6).
            Assert.Equal(new[] { 1, 3, 5, 0 }, new[] { configuration.FirstName, configuration.LastName, configuration.Email, configuration.LoginId }.Select(column => column.Index));
            // A saved column wins while the file still has it; one the file lost gives way.
            workflow.Save("firstname", new Column { Index = 2, Name = "first name" });
            // The file's column 4 is e-mail, not Last Name, so this saved choice gives way to 3.
            workflow.Save("lastname", new Column { Index = 4, Name = "Last Name" });
            configuration = ConfigurationViewModel.GetData(workflow);
            Assert.Equal(2, configuration.FirstName.Index);
            Assert.Equal(3, configuration.LastName.Index);

            // The data has a padded login id, a blank line and an empty last name for Bob.
            workflow.Save("filename", WriteFile("Login ID,FIRSTNAME,first name,Last Name,e-mail,Email,login_id\n x1 ,A,Ann,Lee,,ann@example.com,y1\n\nx2,B,Bob,,,bob@example.com,y2\n"));
            // As the Configuration step saves the shown choices.
            workflow.Save("lastname", configuration.LastName);
            workflow.Save("email", configuration.Email);
            workflow.Save("loginid", configuration.LoginId);
            var users = FileHelper.GetUsersFromFile(workflow).ToList();
            // First names come from column 2 (Ann, not A) and login ids are trimmed. The blank
            // line is skipped, and Bob's empty last name is kept as empty.
            Assert.Equal(new[] { "x1 Ann Lee ann@example.com", "x2 Bob  bob@example.com" }, users.Select(user => string.Join(" ", user.LoginId, user.FirstName, user.LastName, user.Email)));
            // Reading records no notes, not even for Bob's missing last name.
            Assert.All(users, user => Assert.Empty(user.Notes));
        }

        [Fact]
        public void RoleHeaderTicksEnabledUsersAndFollowsTheirTicks()
        {
            var header = new HeaderSecurityRole { Id = 2, Name = "Migration Users" };
            // The third user is disabled, so the header never ticks that user's role.
            var users = new[] { true, true, false }.Select(enabled => new User
            {
                IsEnabled = enabled,
                SecurityRoles = new List<SecurityRole> { new SecurityRole { Id = 1 }, new SecurityRole { Id = 2, HeaderSecurityRole = header } }
            }).ToList();
            header.Users = users;

            header.IsSelected = true;
            // SelectAll ticks only the header's own role, and only for enabled users.
            header.SelectAll.Execute(null);
            Assert.Equal(new[] { true, true, false }, users.Select(user => user.SecurityRoles[1].IsSelected));
            Assert.All(users, user => Assert.False(user.SecurityRoles[0].IsSelected));
            // Unticking one user's role clears the header, and ticking it again sets the header
            // back.
            users[0].SecurityRoles[1].IsSelected = false;
            Assert.False(header.IsSelected);
            users[0].SecurityRoles[1].IsSelected = true;
            Assert.True(header.IsSelected);
        }

        [Fact]
        public void StepsRefuseWhatTheyCannotUse()
        {
            Start<UsersCSVWorkflowController>();
            RecordErrors<RecordingUsersWorkflow>();
            var controller = NinjectConfig.Get<UsersCSVController>();
            // One column, A at index 0, is saved, so a mapping can be checked against the file's
            // columns.
            NinjectConfig.Get<Workflow>().Save("columns", new List<Column> { new Column { Index = 0, Name = "A" } });
            var column = new Column { Index = 0, Name = "A" };
            var mapped = new ConfigurationViewModel { FirstName = column, LastName = column, Email = column, LoginId = column };
            // This user is selected, but its one role is not ticked.
            var roleless = new User { IsSelected = true, SecurityRoles = new List<SecurityRole> { new SecurityRole() } };

            // A file name of only whitespace counts as no file.
            Refused(controller.LoadFile(new LoadFileViewModel { FileName = " " }), "You must select a file before proceeding.");
            Refused(controller.LoadFile(new LoadFileViewModel { FileName = "/nonexistent/users.csv" }), "You must select a valid file before proceeding. Make sure the file exists.");
            mapped.Email = null;
            Refused(controller.Configuration(mapped), "You must map all fields before proceeding.");
            // B at index 1 is not among the saved columns, so it is refused too.
            mapped.Email = new Column { Index = 1, Name = "B" };
            Refused(controller.Configuration(mapped), "You must map all fields before proceeding.");
            // A new User is not selected, so no user is chosen.
            Refused(controller.UsersRoles(new UsersRolesViewModel { Users = new[] { new User() } }), "You must select at least one user.");
            Refused(controller.UsersRoles(new UsersRolesViewModel { Users = new[] { roleless } }), "All users must be assigned to at least one Security Role.");
        }

        /// <summary>
        /// Each refusal must return null, record exactly the given message and leave the saved step
        /// at 0. Error is then cleared, so the next check sees only its own message.
        /// </summary>
        private static void Refused(ActionResult result, string error)
        {
            Assert.Null(result);
            Assert.Equal(error, Error);
            Error = null;
            Assert.Equal(0, NinjectConfig.Get<Workflow>().Get<int>("step"));
        }
    }
}
