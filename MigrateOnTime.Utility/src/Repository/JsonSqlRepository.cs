/*
 * Stores objects as JSON text in SQL tables keyed by a string, choosing the table by whether the
 * key parses as a Guid. Each public method sets the table field, opens the connection if it is
 * closed, runs parameterized commands, and then closes the connection, even one that was already
 * open. Because the table is instance state set on each call, calls on one instance must not
 * overlap.
 */
using Newtonsoft.Json;
using System;
using System.Data;

namespace MigrateOnTime.Utility.Repository
{
    public class JsonSqlRepository:IRepository
    {
        /// <summary>
        /// Only the table name is formatted into these statements; the key and data are passed as
        /// parameters.
        /// </summary>
        private const string SELECT = "SELECT [Data] FROM [dbo].[{0}] WHERE [Key] = @Key";
        private const string INSERT = "INSERT INTO [dbo].[{0}] ([Key],[Data]) VALUES (@Key, @Data)";
        private const string UPDATE = "UPDATE [dbo].[{0}] SET [Data] = @Data WHERE [Key] = @Key";
        private const string DELETE = "DELETE FROM [dbo].[{0}] WHERE [Key] = @Key";
        private const string EXISTS = "SELECT TOP 1 1 FROM [dbo].[{0}] WHERE [Key] = @Key";

        private IDbConnection connection;
        /// <summary>
        /// Set by SetTable at the start of each public method and read when that method formats its
        /// SQL.
        /// </summary>
        private string table;

        #region Method Implementation

        private void SetTable(string value)
        {
            Guid testGuid = Guid.Empty;
            // Example: "3f2504e0-4f89-11d3-9a0c-0305e82c3301" selects CustomerData, while
            // "import-42" or a null key selects WorkflowData.
            if (Guid.TryParse(value, out testGuid))
                table = "CustomerData";
            else
                table = "WorkflowData";
        }

        private static void AddKeyParameter(IDbCommand command, string key)
        {
            var parameter = command.CreateParameter();
            parameter.DbType = DbType.String;
            parameter.ParameterName = "@Key";
            // A null key is sent as an empty string, so it reads and writes the WorkflowData row
            // whose key is empty.
            parameter.Value = key ?? string.Empty;
            command.Parameters.Add(parameter);
        }

        #endregion

        #region Constructor

        public JsonSqlRepository(IDbConnection connection) 
        {
            this.connection = connection;
        }

        #endregion

        #region IRepository Implementation

        public T Get<T>(string key)
        {
            SetTable(key);

            if (connection.State == ConnectionState.Closed)
                connection.Open();

            var sql = string.Format(SELECT, table);
            var command = connection.CreateCommand();
            command.CommandText = sql;
            command.CommandType = CommandType.Text;
            AddKeyParameter(command, key);
            // ExecuteScalar returns null when no row matches, and that case becomes default(T).
            var dataString = command.ExecuteScalar();
            connection.Close();

            if (dataString != null)
                return JsonConvert.DeserializeObject<T>(dataString.ToString());

            return default(T);
        }

        public T Save<T>(string key, T data)
        {
            SetTable(key);

            if (connection.State == ConnectionState.Closed)
                connection.Open();

            var dataString = JsonConvert.SerializeObject(data);
            var command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = string.Format(EXISTS, table);
            AddKeyParameter(command, key);
            // EXISTS returns 1 when a row matches and null otherwise, which decides between INSERT
            // and UPDATE below.
            var existingData = command.ExecuteScalar();

            // The same command is reused, so its @Key parameter stays attached and only @Data and
            // the command text are added.
            var parameter = command.CreateParameter();
            parameter.DbType = DbType.String;
            parameter.ParameterName = "@Data";
            parameter.Value = dataString;
            command.Parameters.Add(parameter);

            if (existingData == null)
                command.CommandText = string.Format(INSERT, table);
            else
                command.CommandText = string.Format(UPDATE, table);

            command.ExecuteNonQuery();
            connection.Close();
            return data;
        }

        public bool Delete<T>(string key)
        {
            SetTable(key);

            if (connection.State == ConnectionState.Closed)
                connection.Open();

            var command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = string.Format(DELETE, table);
            AddKeyParameter(command, key);
            var deleted = command.ExecuteNonQuery();
            connection.Close();
            // False when no row matched, like the in-memory repository.
            return deleted > 0;
        }

        public bool Exists<T>(string key)
        {
            SetTable(key);

            if (connection.State == ConnectionState.Closed)
                connection.Open();

            var command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = string.Format(EXISTS, table);
            AddKeyParameter(command, key);
            var existingData = command.ExecuteScalar();
            connection.Close();
            // Any returned row means the key is present in the table that the key selects.
            return existingData != null;
        }

        #endregion
    }
}
