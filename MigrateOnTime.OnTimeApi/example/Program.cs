/*
 * Runs a small migration end to end against the service whose URL is the first argument: it signs
 * in, maps the source ids of item types and a custom field, posts users, a project tree, a
 * release, items, a work log, an attachment and a customer, prints each outcome, then deletes what
 * it posted. Records refer to each other only by ExternalId, so later posts rely on the id
 * mappings that earlier posts left in the SQL file that Connect opens. BeginUpload comes before
 * the first post and EndUpload after the last delete. The exit code is 0 when the run gets
 * through, 1 when sign-in is refused and 2 on bad usage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.OnTimeApi.Repository;
using MigrateOnTime.Utility.Extensions;
using SqlServerStandIn;

namespace MigrateOnTime.OnTimeApi.Example
{
    /// <summary>
    /// Migrates a small set of records to the service at the given URL, keeping the id mappings
    /// in SQL, prints the new ids, and deletes what it made.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Takes one to four arguments, by position: the URL, then an optional user, password
            // and mappings file.
            if (args.Length < 1 || args.Length > 4)
            {
                Console.Error.WriteLine("Usage: MigrateOnTime.OnTimeApi.Example.exe URL [USER [PASSWORD [MAPPINGS_FILE]]]");
                return 2;
            }
            // A missing argument falls back to its default, and the mappings file defaults to a
            // fixed name in the temp folder, so runs share that file unless a path is given.
            var user = args.Length > 1 ? args[1] : "admin";
            var password = args.Length > 2 ? args[2] : "secret";
            var mappings = args.Length > 3 ? args[3] : Path.Combine(Path.GetTempPath(), "ontime-example-mappings.sqlite");

            // The connection from Connect backs the repository of id mappings that each post below
            // reads and writes.
            var onTime = new OnTime(new BaseModelSqlRepository(Connect(mappings))) { Url = args[0], ClientId = "example" };
            try
            {
                // Read, write and delete scopes are all asked for because the run both posts and
                // deletes; a refusal arrives as OnTimeException carrying the parsed error body.
                onTime.ObtainAccessTokenFromUsernamePassword(user, password, ScopeEnum.DataRead | ScopeEnum.DataWrite | ScopeEnum.DataDelete);
            }
            catch (OnTimeException<ErrorResponse> ex)
            {
                Console.Error.WriteLine("Sign-in refused: {0} ({1})", ex.Error.ErrorDescription, ex.Error.Error);
                return 1;
            }
            var me = onTime.GetMe();
            Console.WriteLine("Signed in to {0} as {1} (id {2}); mappings in {3}", onTime.Url, me.LoginId, me.Id, mappings);

            // Paired with EndUpload at the end, so every post and delete in the run happens
            // between the two.
            onTime.BeginUpload();
            // The source system's ids: its item types 1 and 2, its custom field "ref".
            onTime.ItemsTypesMapping = new[]
            {
                new ItemType { Id = 1, Type = ItemTypeEnum.Defect },
                new ItemType { Id = 2, Type = ItemTypeEnum.Feature },
            };
            // Takes the service's first custom field, so the service needs at least one, because
            // First throws on an empty list; only its Id is sent, paired with the source key ref
            // that item i-1 uses.
            var customField = onTime.GetCustomFields().First();
            onTime.PostCustomField(new CustomField { Id = customField.Id, ExternalId = "ref" });

            // Kept as a list because it is read twice: by Show now and by DeleteUsers at the end.
            var users = onTime.PostUsers(new[]
            {
                new User { ExternalId = "admin", LoginId = "admin" },
                new User { ExternalId = "u-7", LoginId = "ann", FirstName = "Ann", LastName = "Lee", Email = "ann@example.com", Password = "changeme" },
            }).ToList();
            Show("Users", users, model => model.LoginId);

            var project = onTime.PostProject(new Project
            {
                ExternalId = "p-1",
                Name = "Website",
                SubProjects = new[] { new Project { ExternalId = "p-2", Name = "Shop" } },
            });
            // Lists the project and its direct subprojects; the ?? operator turns a missing
            // subproject list into an empty one.
            Show("Projects", new[] { project }.Concat(project.SubProjects ?? new Project[0]), model => model.Name);

            // Names its project only by ExternalId p-1, which the project post above keyed in the
            // mappings.
            var release = onTime.PostRelease(new Release { ExternalId = "r-1", Name = "1.0", AssociatedProjects = new[] { new Project { ExternalId = "p-1" } } });
            Show("Release", new[] { release }, model => model.Name);

            // Both items point at earlier records by ExternalId alone: i-1 at project p-1, release
            // r-1 and user u-7, and i-3 at subproject p-2. ItemTypeId 1 and 2 resolve through
            // ItemsTypesMapping to Defect and Feature.
            var items = onTime.PostItems(new[]
            {
                new Item
                {
                    ExternalId = "i-1",
                    Name = "Checkout fails",
                    ItemTypeId = 1,
                    Project = new Project { ExternalId = "p-1" },
                    Release = new Release { ExternalId = "r-1" },
                    AssignedTo = new User { ExternalId = "u-7" },
                    CustomFields = new Dictionary<string, object> { { "ref", "ACME-42" } },
                    SubItems = new[] { new Item { ExternalId = "i-2", Name = "Reproduce on staging", ItemTypeId = 1 } },
                },
                new Item { ExternalId = "i-3", Name = "Gift cards", ItemTypeId = 2, Project = new Project { ExternalId = "p-2" } },
            }).ToList();
            // Lists the top-level items plus one level of sub-items; a line shows the custom
            // fields only when the item has any, as key=value pairs.
            Show("Items", items.Concat(items.SelectMany(item => item.SubItems ?? new Item[0])),
                model => model.ItemType + " " + model.Name + (model.CustomFields.HasAny() ? " " + string.Join(", ", model.CustomFields.Select(field => field.Key + "=" + field.Value)) : ""));

            // A bare reference to item i-1 by its ExternalId, shared by the work log and the
            // attachment.
            var source = new Item { ExternalId = "i-1", ItemTypeId = 1 };
            var worklog = onTime.PostWorklog(new Worklog { ExternalId = "w-1", User = new User { ExternalId = "u-7" }, Item = source });
            Show("Work log", new[] { worklog }, model => "on item " + source.ExternalId);

            // The file content goes in Data, which is never serialized; the other members describe
            // the file.
            var attachment = onTime.PostAttachment(new Attachment
            {
                ExternalId = "a-1",
                FileName = "steps.txt",
                Description = "Steps to reproduce",
                Item = source,
                Data = new MemoryStream(Encoding.UTF8.GetBytes("1. Add to cart\n2. Pay\n")),
            });
            Show("Attachment", new[] { attachment }, model => model.FileName);

            var customer = onTime.PostCustomer(new Company
            {
                ExternalId = "c-1",
                Name = "Acme",
                Contacts = new[] { new Contact { FirstName = "Dora", Email = "dora@acme.example" }, new Contact { FirstName = "Eve", Email = "eve@acme.example" } },
            });
            Show("Customer", new[] { customer }, model => model.Name);
            if (!customer.Result.Successful)
            {
                // The SQL repository keeps no customer mappings, so the post fails after the
                // service has made the customer; the client has no delete for customers.
                var made = onTime.GetCustomers().LastOrDefault(company => company.Name == "Acme");
                // Null when no customer of that name is listed; when there are several, the last
                // one listed is taken.
                if (made != null)
                {
                    Console.WriteLine("  made on the service all the same: {0} with contacts {1}; it stays there",
                        made.Id, string.Join(", ", made.Contacts.Select(contact => contact.Id)));
                }
            }

            Console.WriteLine("Deleting what was made");
            // Deletes in roughly the reverse of posting order: the attachment and work log point
            // at an item, and items point at a release and a project, so each record goes before
            // whatever it points at.
            onTime.DeleteAttachment(attachment);
            onTime.DeleteWorklog(worklog);
            onTime.DeleteItems(items);
            onTime.DeleteRelease(release);
            onTime.DeleteProject(project);
            // The admin user keeps its account; only its mapping goes.
            onTime.DeleteUsers(users);
            onTime.EndUpload();
            Console.WriteLine("Done");
            return 0;
        }

        /// <summary>
        /// One line per record: its source id, its new id and what it is, or why it failed.
        /// </summary>
        static void Show<T>(string title, IEnumerable<T> models, Func<T, string> describe)
            where T : BaseModel
        {
            // A failed record prints its error message instead, and describe is never called for
            // it.
            Console.WriteLine(title + ":");
            foreach (var model in models)
            {
                Console.WriteLine(model.Result.Successful
                    ? string.Format("  {0} -> {1} {2}", model.ExternalId, model.Id, describe(model))
                    : string.Format("  {0} failed: {1}", model.ExternalId, model.Result.ErrorMessage));
            }
        }

        /// <summary>
        /// The mappings' database, with the shipped schema run first when its tables are missing.
        /// </summary>
        static IDbConnection Connect(string file)
        {
            // The file path becomes the connection's data source.
            var connection = new SqlConnection("Data Source=" + file);
            connection.Open();
            var command = connection.CreateCommand();
            // Probes one mapping table; a DbException from this query is taken to mean the schema
            // is missing.
            command.CommandText = "SELECT TOP 1 1 FROM [dbo].[Users]";
            try
            {
                command.ExecuteScalar();
            }
            catch (DbException)
            {
                // The schema script is read from the program's own folder, so a missing script
                // file throws here.
                command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BaseModelSqlRepository.sql"));
                command.ExecuteNonQuery();
                Console.WriteLine("Mapping tables created in " + file);
            }
            // Closed before it is returned, so whoever uses it has to open it again.
            connection.Close();
            return connection;
        }
    }
}
