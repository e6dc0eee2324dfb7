/*
 * Exercises the OnTime client against a running service fixture: sign-in by code and by password,
 * error responses, pick lists, users, projects, releases, items, worklogs, attachments, customers
 * and failure handling. The records the service keeps are read back as JSON through the fixture.
 * The mappings the client records are read back from an InMemoryRepository, so each test checks
 * both sides of a post. Models refer to other models by ExternalId, which the client resolves
 * through mappings recorded by earlier posts in the same test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.OnTimeApi.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MigrateOnTime.Tests.OnTimeApi
{
    /// <summary>
    /// The client jobs against one stand-in; each test uses names of its own, since the stand-in
    /// keeps what earlier tests posted.
    /// </summary>
    public class OnTimeTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// Item kinds by ItemTypeId: 10 posts as a defect and 20 as a feature, while 30 is mapped
        /// to be ignored. Any other Id, such as 99, has no mapping and is skipped as well.
        /// </summary>
        static readonly ItemType[] Kinds =
        {
            new ItemType { Id = 10, Type = ItemTypeEnum.Defect },
            new ItemType { Id = 20, Type = ItemTypeEnum.Feature },
            new ItemType { Id = 30, Type = ItemTypeEnum.Ignore },
        };

        /// <summary>
        /// The fixture that xUnit creates once for the class and hands to each test's constructor.
        /// </summary>
        readonly StandIn standIn;

        public OnTimeTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        /// <summary>
        /// Reads what the service currently stores for a resource path, such as "users" or
        /// "picklists/status".
        /// </summary>
        IList<JObject> Records(string resource)
        {
            return standIn.Service.Records(resource);
        }

        /// <summary>
        /// Single throws unless exactly one record has the id. A null id matches nothing, so it
        /// throws too.
        /// </summary>
        JObject Record(string resource, int? id)
        {
            return Records(resource).Single(record => (int)record["id"] == id);
        }

        /// <summary>
        /// A client with the item kinds mapped and one defect, named and keyed by name, posted in a
        /// project of the same name and key.
        /// </summary>
        OnTime WithDefect(string name, out Item defect)
        {
            var onTime = standIn.SignedIn();
            onTime.ItemsTypesMapping = Kinds;
            onTime.PostProject(new Project { ExternalId = name, Name = name });
            // The project is named only by ExternalId, and the client resolves it through the
            // mapping that the previous post recorded.
            defect = onTime.PostItem(new Item { ExternalId = name, Name = name, ItemTypeId = 10, Project = new Project { ExternalId = name } });
            return onTime;
        }

        [Fact]
        public void Tokens_ByAuthorizationCodeAndByPassword_ReadMe()
        {
            var onTime = new OnTime(new InMemoryRepository()) { Url = standIn.Service.BaseUrl, ClientId = "importer" };
            // The fixture issues a code for this client and redirect URI, and the same redirect is
            // passed again when trading the code for a token.
            var code = standIn.AuthorizationCode("importer", "http://localhost/done");

            var token = onTime.ObtainAccessTokenFromAuthorizationCode(code, "http://localhost/done", ScopeEnum.DataRead | ScopeEnum.DataWrite);

            // Trading the code also stores the token on the client, which then reads the signed-in
            // user.
            Assert.Equal(token, onTime.AccessToken);
            Assert.Equal("admin", onTime.GetMe().LoginId);
            var byPassword = standIn.SignedIn();
            // Signing in by password gives a different token for the same user, Id 1.
            Assert.NotEqual(token, byPassword.AccessToken);
            Assert.Equal(1, byPassword.GetMe().Id);
        }

        [Fact]
        public void Refusals_ThrowTheServiceError()
        {
            var onTime = new OnTime(new InMemoryRepository()) { Url = standIn.Service.BaseUrl, AccessToken = "bad" };

            // Both refusals surface as OnTimeException<ErrorResponse>, whose Error carries the
            // error and description the service sent.
            var badToken = Assert.Throws<OnTimeException<ErrorResponse>>(() => onTime.GetMe());
            var wrongPassword = Assert.Throws<OnTimeException<ErrorResponse>>(
                () => onTime.ObtainAccessTokenFromUsernamePassword("admin", "wrong", ScopeEnum.DataRead));

            Assert.Equal("invalid_token", badToken.Error.Error);
            Assert.Equal("invalid_grant", wrongPassword.Error.Error);
            Assert.Equal("The user name or password is wrong.", wrongPassword.Error.ErrorDescription);
        }

        [Fact]
        public void PickLists_AreRead_AndTheirPostsRecordMappingsOnly()
        {
            var repository = new InMemoryRepository();
            var onTime = standIn.SignedIn(repository);

            Assert.Equal(new[] { "Administrators", "Migration Users", "Developers" }, onTime.GetSecurityRoles().Select(role => role.Name));
            Assert.Equal(new[] { "High", "Medium", "Low" }, onTime.GetPriorities().Select(priority => priority.Name));
            Assert.Equal(new[] { "Open", "In Progress", "Closed" }, onTime.GetStatuses().Select(status => status.Name));
            // The field whose service name is custom_2 is listed last. Mapping a custom field to
            // Id 2, as the item test does, sends values under that name.
            var field = onTime.GetCustomFields().Last();
            Assert.Equal(new[] { "custom_2", "Found In Build" }, new[] { field.Name, field.Label });

            onTime.PostSecurityRoles(new[] { new SecurityRole { Id = 3, ExternalId = "dev" } });
            onTime.PostPriorities(new[] { new Priority { Id = 1, ExternalId = "urgent" } });
            onTime.PostStatuses(new[] { new Status { Id = 3, ExternalId = "done" } });
            onTime.PostCustomFields(new[] { new CustomField { Id = 2, ExternalId = "build" } });

            Assert.Equal(3, repository.GetByExternalId(new SecurityRole { ExternalId = "dev" }).Id);
            Assert.Equal(1, repository.GetByExternalId(new Priority { ExternalId = "urgent" }).Id);
            Assert.Equal(3, repository.GetByExternalId(new Status { ExternalId = "done" }).Id);
            Assert.Equal(2, repository.GetByExternalId(new CustomField { ExternalId = "build" }).Id);
            // Every list keeps its original count after the posts, so the posts only recorded
            // mappings and created nothing.
            Assert.Equal(new[] { 3, 3, 3, 2 }, new[] { "security_roles", "picklists/priority", "picklists/status", "fields/custom" }
                .Select(resource => Records(resource).Count));
        }

        [Fact]
        public void Users_PostedWithTheMigrationRoleByDefault_AdminMapped_ThenDeleted()
        {
            var repository = new InMemoryRepository();
            var onTime = standIn.SignedIn(repository);

            // The first user maps onto the existing admin, ann gets no role, bob brings role 3,
            // and the last user has no ExternalId.
            var posted = onTime.PostUsers(new[]
            {
                new User { ExternalId = "Admin", LoginId = "admin", FirstName = "Site", Email = "admin@example.com" },
                new User { ExternalId = "u-ann", LoginId = "ann", FirstName = "Ann", Email = "ann@example.com" },
                new User { ExternalId = "u-bob", LoginId = "bob", FirstName = "Bob", Email = "bob@example.com", SecurityRoles = new[] { new SecurityRole { Id = 3 } } },
                new User { LoginId = "nobody", FirstName = "No", Email = "no@example.com" },
            }).ToList();

            // The user without an ExternalId is left out of the result and never created.
            Assert.Equal(new[] { "Admin", "u-ann", "u-bob" }, posted.Select(user => user.ExternalId));
            // The Admin entry comes back with the admin's Id 1, and no second admin record appears
            // in the login list below.
            Assert.Equal(1, posted[0].Id);
            Assert.Equal(posted[1].Id, repository.GetByExternalId(new User { ExternalId = "u-ann" }).Id);
            var ann = Record("users", posted[1].Id);
            // With no roles given, ann is posted in the migration role, and her missing last name
            // is sent as an empty string.
            Assert.Equal("Migration Users", (string)ann["security_roles"][0]["name"]);
            Assert.Equal("", (string)ann["last_name"]);
            Assert.Equal(3, (int)Record("users", posted[2].Id)["security_roles"][0]["id"]);
            Func<IEnumerable<string>> logins = () => Records("users").Select(user => (string)user["login_id"])
                .Where(login => new[] { "admin", "ann", "bob", "nobody" }.Contains(login));
            Assert.Equal(new[] { "admin", "ann", "bob" }, logins());

            onTime.DeleteUsers(posted);

            // Deleting removes ann and bob along with their mappings, but leaves the existing
            // admin in place.
            Assert.Equal(new[] { "admin" }, logins());
            Assert.Null(repository.GetByExternalId(new User { ExternalId = "u-ann" }));
        }

        [Fact]
        public void Projects_WithSubprojects_Updated_AndDeletedWithThem()
        {
            var repository = new InMemoryRepository();
            var onTime = standIn.SignedIn(repository);

            var web = onTime.PostProjects(new[]
            {
                new Project { ExternalId = "p-web", Name = "Web", SubProjects = new[] { new Project { ExternalId = "p-api", Name = "Api" } } }
            }).Single();
            var api = web.SubProjects.Single();

            // The sub-project is stored under its parent and inherits releases.
            Assert.Equal(web.Id, (int)Record("projects", api.Id)["parent"]["id"]);
            Assert.True((bool)Record("projects", api.Id)["releases"]["inherits"]);
            Assert.Equal(api.Id, repository.GetByExternalId(new Project { ExternalId = "p-api" }).Id);

            // An update sent with just the Id and a new name renames the project.
            onTime.UpdateProject(new Project { Id = web.Id, Name = "Website" });
            Assert.Equal("Website", (string)Record("projects", web.Id)["name"]);

            // Deleting the parent removes its sub-project too, and the sub-project's mapping with
            // it.
            onTime.DeleteProject(web);
            Assert.DoesNotContain(Records("projects"), project => (int)project["id"] == web.Id || (int)project["id"] == api.Id);
            Assert.Null(repository.GetByExternalId(new Project { ExternalId = "p-api" }));
        }

        [Fact]
        public void Releases_ResolveUploadedProjects_AndAreBoundToThem()
        {
            var onTime = standIn.SignedIn();
            var project = onTime.PostProject(new Project { ExternalId = "p-rel", Name = "Planned" });

            // The associated project is named by ExternalId and resolved through the mapping
            // recorded just above. The sub-release is posted under the release.
            var release = onTime.PostRelease(new Release
            {
                ExternalId = "r-1",
                Name = "1.0",
                AssociatedProjects = new[] { new Project { ExternalId = "p-rel" } },
                SubReleases = new[] { new Release { ExternalId = "r-1.1", Name = "1.1" } },
            });

            Assert.Equal(project.Id, (int)Record("releases", release.Id)["associated_projects"][0]["id"]);
            Assert.Equal(release.Id, (int)Record("releases", release.SubReleases.Single().Id)["parent"]["id"]);
            var releases = Record("projects", project.Id)["releases"];
            // The project is marked as not inheriting releases, and its bound list holds just this
            // release.
            Assert.False((bool)releases["inherits"]);
            Assert.Equal(release.Id, (int)releases["bound_releases"].Single()["id"]);

            onTime.DeleteRelease(release);
            // The sub-release goes as well, since no releases are left at all; this is the only
            // test here that posts releases.
            Assert.Empty(Records("releases"));
        }

        [Fact]
        public void Items_PostedByMappedKind_WithCustomFieldsAndSubItems_OthersSkipped()
        {
            var onTime = standIn.SignedIn();
            onTime.ItemsTypesMapping = Kinds;
            var project = onTime.PostProject(new Project { ExternalId = "p-items", Name = "Items" });
            // Maps the external field "build" to Id 2, which the service names custom_2.
            onTime.PostCustomField(new CustomField { Id = 2, ExternalId = "build" });
            Func<string, int, Item> item = (name, kind) => new Item { ExternalId = name, Name = name, ItemTypeId = kind, Project = new Project { ExternalId = "p-items" } };
            var crash = item("Crash", 10);
            // Only "build" is sent: the null value and the field with no mapping are dropped, as
            // the stored JSON below shows.
            crash.CustomFields = new Dictionary<string, object> { { "build", "1.2.3" }, { "unset", null }, { "unmapped", "x" } };
            crash.SubItems = new[] { item("Repro", 20) };

            // Kind 30 is mapped to be ignored and kind 99 has no mapping, so both are left out of
            // the result and never reach the service.
            var posted = onTime.PostItems(new[] { crash, item("Export", 20), item("Ignored", 30), item("Unmapped", 99) }).ToList();

            Assert.Equal(new[] { "Crash", "Export" }, posted.Select(model => model.ExternalId));
            var stored = Record("defects", posted[0].Id);
            Assert.Equal(project.Id, (int)stored["project"]["id"]);
            Assert.Equal("{\"custom_2\":\"1.2.3\"}", stored["custom_fields"].ToString(Formatting.None));
            // The sub-item goes under its parent's kind, not its own.
            Assert.Equal(posted[0].Id, (int)Record("defects", posted[0].SubItems.Single().Id)["parent"]["id"]);
            // Export, of kind 20, is stored among the features.
            Assert.Equal("Export", (string)Record("features", posted[1].Id)["name"]);
            Assert.DoesNotContain(new[] { "defects", "features", "tasks", "incidents" }.SelectMany(Records),
                record => (string)record["name"] == "Ignored" || (string)record["name"] == "Unmapped");

            onTime.DeleteItems(posted);
            // Deleting the posted items also removes the sub-item.
            Assert.DoesNotContain(Records("defects").Concat(Records("features")), record => (string)record["name"] == "Crash" || (string)record["name"] == "Repro");
        }

        [Fact]
        public void Worklogs_Posted_AndSkippedWhenTheUserHasNoMapping()
        {
            // WithDefect posts the project and defect "logged", and carl is posted so that his
            // ExternalId is mapped.
            var onTime = WithDefect("logged", out var defect);
            var carl = onTime.PostUser(new User { ExternalId = "u-carl", LoginId = "carl", FirstName = "Carl", Email = "carl@example.com" });
            var source = new Item { ExternalId = "logged", ItemTypeId = 10 };

            // The second worklog names a user with no mapping, so it is skipped and Single sees
            // only the first.
            var posted = onTime.PostWorklogs(new[]
            {
                new Worklog { ExternalId = "w-1", User = new User { ExternalId = "u-carl" }, Item = source },
                new Worklog { ExternalId = "w-2", User = new User { ExternalId = "u-unknown" }, Item = new Item { ExternalId = "logged", ItemTypeId = 10 } },
            }).Single();

            var log = Record("work_logs", posted.Id);
            Assert.Equal(carl.Id, (int)log["user"]["id"]);
            // The item, named by ExternalId and kind 10, resolves to the defect that WithDefect
            // posted.
            Assert.Equal(defect.Id, (int)log["item"]["id"]);
            onTime.DeleteWorklog(posted);
            Assert.Empty(Records("work_logs"));
        }

        [Fact]
        public void Attachments_PostedAsRawBytes_WithNameAndDescription()
        {
            var onTime = WithDefect("attached", out var defect);
            var bytes = Encoding.UTF8.GetBytes("line 1\nline 2\n");

            var posted = onTime.PostAttachment(new Attachment
            {
                ExternalId = "a-1",
                FileName = "crash.log",
                Description = "The log",
                Item = new Item { ExternalId = "attached", ItemTypeId = 10 },
                Data = new MemoryStream(bytes),
            });

            // The service holds the stream's bytes unchanged, and after the delete it holds no
            // file for that Id.
            Assert.Equal(bytes, standIn.Service.AttachmentFile(posted.Id.Value));
            var stored = Record("attachments", posted.Id);
            Assert.Equal(new[] { "crash.log", "The log" }, new[] { (string)stored["file_name"], (string)stored["description"] });
            Assert.Equal(defect.Id, (int)stored["item"]["id"]);
            Assert.Equal("crash.log", onTime.GetAttachmentById(posted.Id.Value).FileName);
            onTime.DeleteAttachment(posted);
            Assert.Null(standIn.Service.AttachmentFile(posted.Id.Value));
        }

        [Fact]
        public void Customers_WithContacts_AndAContactToAnExistingCustomer()
        {
            var onTime = standIn.SignedIn();

            var customer = onTime.PostCustomer(new Company
            {
                ExternalId = "c-acme",
                Name = "Acme",
                Contacts = new[] { new Contact { FirstName = "Dora", Email = "dora@acme.example" }, new Contact { Phone = "555" } },
            });
            // The contact joins the existing customer by its Id alone.
            var eve = onTime.PostContact(new Contact { ExternalId = "k-eve", FirstName = "Eve", Customer = new Company { Id = customer.Id } });

            Assert.True(eve.Result.Successful);
            // The service creates only the contacts it can know by a name or an email.
            Assert.Equal("Dora", customer.Contacts.Single().FirstName);
            Assert.Equal("Acme", (string)Record("customers", customer.Id)["name"]);
            // The contacts list shows Dora, posted with the customer, and then Eve.
            Assert.Equal(new[] { "Dora", "Eve" }, Records("contacts")
                .Where(contact => (int)contact["customer"]["id"] == customer.Id).Select(contact => (string)contact["first_name"]));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FailedPosts_BecomeInvalidResults_AndMayStopTheList(bool returnOnFirstError)
        {
            var onTime = standIn.SignedIn();
            // Each case uses its own prefix, so the users it posts stay apart from the other
            // case's users on the shared service.
            var prefix = returnOnFirstError ? "stop" : "go";
            Func<string, string, User> user = (name, email) => new User { ExternalId = prefix + name, LoginId = prefix + name, FirstName = name, Email = email };

            // The second user has no email, which the service refuses.
            var posted = onTime.PostUsers(new[] { user("1", "one@example.com"), user("2", null), user("3", "three@example.com") }, returnOnFirstError).ToList();

            Assert.False(posted[1].Result.Successful);
            Assert.Equal(prefix + "2", posted[1].ExternalId);
            Assert.Contains("email is required.", posted[1].Result.ErrorMessage);
            // Stopping on the first error still returns the failed result, so two models come back
            // and only stop1 is created. Going on gives three results, with go1 and go3 created.
            Assert.Equal(returnOnFirstError ? 2 : 3, posted.Count);
            Assert.Equal(returnOnFirstError ? new[] { "stop1" } : new[] { "go1", "go3" },
                Records("users").Select(record => (string)record["login_id"]).Where(login => login.StartsWith(prefix)));
            // Removes the users that were created, so they do not stay on the shared service.
            onTime.DeleteUsers(posted.Where(model => model.Result.Successful));
        }

        [Fact]
        public void WithoutUrl_MappingsAreRefused()
        {
            var onTime = new OnTime(new InMemoryRepository());

            // Without a Url, the post returns an invalid result carrying the message instead of
            // throwing, while the delete throws ArgumentException.
            var invalid = onTime.PostPriority(new Priority { Id = 1, ExternalId = "urgent" });

            Assert.Equal("No value has been assigned to Url", invalid.Result.ErrorMessage);
            Assert.Throws<ArgumentException>(() => onTime.DeletePriority(new Priority { Id = 1, ExternalId = "urgent" }));
        }
    }
}
