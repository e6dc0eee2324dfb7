/*
 * Runs the utility library end to end, sending the e-mail first and then working with the
 * database. The e-mail result alone decides the exit code. The schema check runs before the
 * repository is built, so the first Save finds the tables on a fresh database. The repository
 * calls run in a fixed order (save, read, check, delete, check again), so the last check shows
 * whether the delete took effect. The connection is opened only inside the schema check and is
 * closed again before the repository gets it.
 */
using MigrateOnTime.Utility.Email;
using MigrateOnTime.Utility.Repository;
using SqlServerStandIn;
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;

namespace MigrateOnTime.Utility.Example
{
    /// <summary>
    /// Sends one e-mail through the SMTP server named in App.config, then saves, reads, checks and
    /// deletes a value with JsonSqlRepository.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var email = new Email.Email
            {
                From = "importer@example.com",
                To = new[] { "admin@example.com" },
                Subject = "Import finished",
                Message = "The users were imported."
            };
            var sent = new SmtpEmailSender().SendEmail(email);
            Console.WriteLine("E-mail sent: " + sent);

            // The ConnectionStrings indexer gives null for a name that App.config lacks, so a
            // missing MigrateOnTime entry fails here with a NullReferenceException.
            var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["MigrateOnTime"].ConnectionString);
            CreateTablesIfMissing(connection);

            var repository = new JsonSqlRepository(connection);
            repository.Save("lastImport", new[] { "ann.lee", "bob.ray" });
            // Reads the key back as the type it was saved as, and the two names print joined by ",
            // ".
            Console.WriteLine("Read back: " + string.Join(", ", repository.Get<string[]>("lastImport")));
            Console.WriteLine("Exists: " + repository.Exists<string[]>("lastImport"));
            repository.Delete<string[]>("lastImport");
            Console.WriteLine("Exists after delete: " + repository.Exists<string[]>("lastImport"));

            // Gives 0 only when the e-mail was sent; an exception from the repository steps ends
            // the program before this line.
            return sent ? 0 : 1;
        }

        private static void CreateTablesIfMissing(IDbConnection connection)
        {
            // Opened here because ExecuteScalar and ExecuteNonQuery both need an open connection.
            connection.Open();
            var command = connection.CreateCommand();
            // The probe fails when the table is missing but succeeds when it is empty, since TOP 1
            // reads at most one row.
            command.CommandText = "SELECT TOP 1 1 FROM [dbo].[WorkflowData]";
            try
            {
                command.ExecuteScalar();
            }
            catch (DbException)
            {
                // First run: the tables are missing, so run the shipped schema script.
                command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JsonSqlRepository.sql"));
                // The same command object is reused, its text replaced by the whole script, which
                // is sent as one command.
                command.ExecuteNonQuery();
                Console.WriteLine("Tables created.");
            }
            connection.Close();
        }
    }
}
