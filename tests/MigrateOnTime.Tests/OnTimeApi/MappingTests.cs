/*
 * Checks that the OnTime client's priority and status posts only record Id-to-ExternalId mappings,
 * using both the in-memory repository and a SQL repository built from the schema script. The SQL
 * repository stores mappings per key, which the client sets from its Url, and EndUpload clears the
 * mappings under the current key. Each test instance gets its own database file, which Dispose
 * removes.
 */
using System;
using System.Data;
using System.IO;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.OnTimeApi.Repository;
using SqlServerStandIn;
using Xunit;

namespace MigrateOnTime.Tests.OnTimeApi
{
    /// <summary>
    /// Mappings need no service: the priority and status posts only record them.
    /// </summary>
    public class MappingTests : IDisposable
    {
        const string Url = "http://127.0.0.1:1";

        /// <summary>
        /// A new name per test instance, since xUnit builds one instance per test.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public void Dispose()
        {
            File.Delete(file);
        }

        /// <summary>
        /// A database made by the shipped schema script, found from the test output folder up to
        /// the repository root.
        /// </summary>
        IDbConnection Database()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string script;
            // Walks up one folder at a time. If no ancestor holds the script, Parent becomes null
            // at the root and the next FullName throws NullReferenceException.
            while (!File.Exists(script = Path.Combine(folder.FullName, "MigrateOnTime.OnTimeApi", "sql", "BaseModelSqlRepository.sql")))
            {
                folder = folder.Parent;
            }
            var connection = new SqlConnection("Data Source=" + file);
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = File.ReadAllText(script);
            command.ExecuteNonQuery();
            // The schema is in place before the repository sees the connection, which is returned
            // closed.
            connection.Close();
            return connection;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Mappings_AreStoredFoundDeleted_AndClearedByEndUpload(bool sql)
        {
            var repository = sql ? new BaseModelSqlRepository(Database()) : (IRepository)new InMemoryRepository();
            var onTime = new OnTime(repository) { Url = Url };

            onTime.PostStatuses(new[] { new Status { Id = 1, ExternalId = "new" }, new Status { Id = 3, ExternalId = "done" } });
            onTime.PostPriority(new Priority { Id = 2, ExternalId = "normal" });

            Assert.Equal(Url, repository.Key);
            Assert.Equal("done", repository.GetById(new Status { Id = 3 }).ExternalId);
            Assert.Equal(3, repository.GetByExternalId(new Status { ExternalId = "done" }).Id);
            // Deleting status 3 drops just its mapping. The lookup then yields null or a model
            // without an Id, and ?.Id covers both repositories.
            onTime.DeleteStatus(new Status { Id = 3, ExternalId = "done" });
            Assert.Null(repository.GetByExternalId(new Status { ExternalId = "done" })?.Id);
            Assert.Equal(1, repository.GetByExternalId(new Status { ExternalId = "new" }).Id);

            onTime.EndUpload();

            Assert.Null(repository.GetByExternalId(new Status { ExternalId = "new" })?.Id);
            Assert.Null(repository.GetByExternalId(new Priority { ExternalId = "normal" })?.Id);
        }

        [Fact]
        public void SqlMappings_AreKeptPerKey_AndNeedAKey()
        {
            var connection = Database();
            var first = new BaseModelSqlRepository(connection);
            var second = new BaseModelSqlRepository(connection);
            // Both repositories share one connection but get different keys from their clients'
            // Urls, and each maps "new" to a different Id.
            var onTime = new OnTime(first) { Url = "http://one.example" };
            onTime.PostStatus(new Status { Id = 1, ExternalId = "new" });
            new OnTime(second) { Url = "http://two.example" }.PostStatus(new Status { Id = 2, ExternalId = "new" });

            onTime.EndUpload();

            Assert.Null(first.GetByExternalId(new Status { ExternalId = "new" }).Id);
            Assert.Equal(2, second.GetByExternalId(new Status { ExternalId = "new" }).Id);
            // A repository that no client has given a key refuses to insert.
            Assert.Throws<ArgumentException>(() => new BaseModelSqlRepository(connection).Insert(new Status { Id = 1, ExternalId = "new" }));
        }
    }
}
