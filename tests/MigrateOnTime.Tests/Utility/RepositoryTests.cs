/*
 * Runs the same save, get, exists and delete sequence against JsonSqlRepository and
 * InMemoryRepository. For SQL, each test instance uses its own database file named by a new Guid
 * in the temp folder and deletes it on Dispose. The SQL test first creates the tables from the
 * shipped script, then checks in which table each kind of key lands. The in-memory test shows that
 * separate instances share their data.
 */
using MigrateOnTime.Utility.Repository;
using SqlServerStandIn;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace MigrateOnTime.Tests.Utility
{
    /// <summary>
    /// U2: keyed JSON data in SQL (through the SQL Server stand-in) and in memory.
    /// </summary>
    [Collection("Utility")]
    public class RepositoryTests : IDisposable
    {
        public class Person
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// The Guid gives each test instance its own file, so tests and repeated runs never share a
        /// database.
        /// </summary>
        private readonly string connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public void Dispose()
        {
            // The path is the connection string without its "Data Source=" prefix.
            File.Delete(connectionString.Substring("Data Source=".Length));
        }

        /// <summary>
        /// The calls both repositories share: a missing key, insert, update, read, delete.
        /// </summary>
        private static void SaveGetExistsDelete(IRepository repository, string key)
        {
            Assert.False(repository.Exists<Person>(key));
            Assert.Null(repository.Get<Person>(key));

            // The second Save on the same key replaces the first, so Get returns "Bob".
            repository.Save(key, new Person { Name = "Ann" });
            repository.Save(key, new Person { Name = "Bob" });
            Assert.Equal("Bob", repository.Get<Person>(key).Name);
            Assert.True(repository.Exists<Person>(key));

            // Delete returns true when it removed a stored value.
            Assert.True(repository.Delete<Person>(key));
            Assert.False(repository.Exists<Person>(key));
        }

        private List<string> Query(string sql)
        {
            var values = new List<string>();
            // Each call opens its own connection and reads column 0 of each row as a string. For
            // the schema script no rows come back and the list is empty.
            var connection = new SqlConnection(connectionString);
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                    values.Add(reader.GetString(0));
            }
            connection.Close();
            return values;
        }

        private void CreateTables()
        {
            // The shipped schema script, found from the test output folder up to the repository root.
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string script;
            // The search walks up from the output folder, one parent at a time, until the script
            // exists under a MigrateOnTime.Utility folder.
            while (!File.Exists(script = Path.Combine(folder.FullName, "MigrateOnTime.Utility", "sql", "JsonSqlRepository.sql")))
                folder = folder.Parent;
            Query(File.ReadAllText(script));
        }

        [Fact]
        public void JsonSqlRepository_KeepsValuesByKeyTable()
        {
            CreateTables();
            var repository = new JsonSqlRepository(new SqlConnection(connectionString));
            var customerKey = Guid.NewGuid().ToString();

            // Both helper runs end with a delete, so the two Saves below leave exactly one row per
            // key.
            SaveGetExistsDelete(repository, "users-workflow");
            SaveGetExistsDelete(repository, customerKey);

            repository.Save("users-workflow", 1);
            repository.Save(customerKey, 2);
            // "users-workflow" lands only in WorkflowData, and the Guid key lands only in
            // CustomerData.
            Assert.Equal(new[] { "users-workflow" }, Query("SELECT [Key] FROM [dbo].[WorkflowData]"));
            Assert.Equal(new[] { customerKey }, Query("SELECT [Key] FROM [dbo].[CustomerData]"));
        }

        [Fact]
        public void InMemoryRepository_KeepsValuesAcrossInstances()
        {
            var key = Guid.NewGuid().ToString();

            SaveGetExistsDelete(new InMemoryRepository(), key);

            // Each call uses a new instance, yet the value saved by one is read and deleted by
            // others. The second Delete returns false because the key is already gone.
            new InMemoryRepository().Save(key, new Person { Name = "Cy" });
            Assert.Equal("Cy", new InMemoryRepository().Get<Person>(key).Name);
            Assert.True(new InMemoryRepository().Delete<Person>(key));
            Assert.False(new InMemoryRepository().Delete<Person>(key));
        }
    }
}
