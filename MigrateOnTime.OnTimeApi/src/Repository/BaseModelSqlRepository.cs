/*
 * Records, per migration Key, which Id goes with which ExternalId, using one SQL table per model
 * type and a single shared connection. Each public call checks that Key is set and picks the table
 * from the model's type. It then opens the connection if it is closed, runs one parameterized
 * command and closes the connection again. Lookups return a new instance of the model type, filled
 * only when a row matched, so callers test its Id or ExternalId rather than null.
 */
namespace MigrateOnTime.OnTimeApi.Repository
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Collections;

    using MigrateOnTime.OnTimeApi.Models;

    public class BaseModelSqlRepository : IRepository
    {
        private IDbConnection connection;
        /// <summary>
        /// Maps each model type to its table. A type not listed makes the dictionary indexer throw
        /// KeyNotFoundException before any SQL runs.
        /// </summary>
        private IDictionary<Type, string> tableNames;

        /// <summary>
        /// Every statement filters or writes on this value, so rows written under one Key are
        /// invisible to calls made with another.
        /// </summary>
        public string Key { get; set; }

        public BaseModelSqlRepository(IDbConnection connection)
        {
            this.connection = connection;

            ConfigureTableNames();
        }

        private void ConfigureTableNames()
        {
            this.tableNames = new Dictionary<Type, string>()
            {
                { typeof(Attachment), "Attachments" },
                { typeof(CustomField), "CustomFields" },
                { typeof(Item), "Items" },
                { typeof(Priority), "Priorities" },
                { typeof(Project), "Projects" },
                { typeof(Release), "Releases" },
                { typeof(SecurityRole), "SecurityRoles" },
                { typeof(Status), "Statuses" },
                { typeof(User), "Users" },
                { typeof(Worklog), "Worklogs" },
            };
        }

        private static void AddParameter(IDbCommand cmd, string name, object value)
        {
            var parameter = cmd.CreateParameter();
            parameter.ParameterName = name;
            // ADO.NET sends SQL NULL only for DBNull.Value, not for null, so a null ExternalId is
            // stored as NULL this way.
            parameter.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(parameter);
        }

        public T Insert<T>(T model)
            where T : BaseModel
        {
            if (string.IsNullOrWhiteSpace(this.Key))
            {
                throw new ArgumentException("No value has been assigned to Key.");
            }

            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Table names cannot be passed as parameters, so the name from tableNames is formatted
            // into the text while Key, Id and ExternalId go through parameters.
            var table = this.tableNames[typeof(T)];

            var query = string.Format(
                "INSERT INTO [dbo].[{0}] ([Key], [Id], [ExternalId]) VALUES(@Key, @Id, @ExternalId)",
                table);

            // The connection is opened on demand and closed after the command, so it stays open
            // only for the call.
            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
            }

            var cmd = this.connection.CreateCommand();
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;
            AddParameter(cmd, "@Key", this.Key);
            AddParameter(cmd, "@Id", model.Id);
            AddParameter(cmd, "@ExternalId", model.ExternalId);
            // No existing row is looked up first, so whether a repeated Id adds a second row
            // depends on the table's constraints.
            cmd.ExecuteNonQuery();

            this.connection.Close();
            
            return model;
        }

        public T GetById<T>(T model) where T : BaseModel
        {
            if (string.IsNullOrWhiteSpace(this.Key))
            {
                throw new ArgumentException("No value has been assigned to Key.");
            }

            // A model without an Id raises ArgumentNullException just as a null model does.
            if (model == null || !model.Id.HasValue)
            {
                throw new ArgumentNullException("model");
            }

            var table = this.tableNames[typeof(T)];
            var query = string.Format(
                "SELECT [ExternalId] FROM [dbo].[{0}] WHERE [Key] = @Key AND [Id] = @Id", 
                table);

            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
            }

            var cmd = this.connection.CreateCommand();
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;
            AddParameter(cmd, "@Key", this.Key);
            AddParameter(cmd, "@Id", model.Id);
            // ExecuteScalar returns null only when no row matched.
            var result = cmd.ExecuteScalar();

            this.connection.Close();

            // Activator needs a parameterless constructor on T. Example: Id 42 stored with
            // ExternalId "A-7" returns a new model with Id 42 and ExternalId "A-7". With no row it
            // returns a default instance.
            var newModel = (T)Activator.CreateInstance(typeof(T));

            if (result != null)
            {
                newModel.Id = model.Id;
                newModel.ExternalId = (string)result;
            }
            
            return newModel;
        }

        public T GetByExternalId<T>(T model) where T : BaseModel
        {
            if (string.IsNullOrWhiteSpace(this.Key))
            {
                throw new ArgumentException("No value has been assigned to Key.");
            }

            if (model == null || string.IsNullOrWhiteSpace(model.ExternalId))
            {
                throw new ArgumentNullException("model");
            }

            var table = this.tableNames[typeof(T)];

            var query = string.Format(
                "SELECT [Id] FROM [dbo].[{0}] WHERE [Key] = @Key AND [ExternalId] = @ExternalId",
                table);

            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
            }

            var cmd = this.connection.CreateCommand();
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;
            AddParameter(cmd, "@Key", this.Key);
            AddParameter(cmd, "@ExternalId", model.ExternalId);
            var result = cmd.ExecuteScalar();

            this.connection.Close();

            var newModel = (T)Activator.CreateInstance(typeof(T));

            if (result != null)
            {
                // The unboxing cast expects the Id column to come back as a 32-bit integer.
                newModel.Id = (int)result;
                newModel.ExternalId = model.ExternalId;
            }

            return newModel;
        }

        public T DeleteById<T>(T model) where T : BaseModel
        {
            if (string.IsNullOrWhiteSpace(this.Key))
            {
                throw new ArgumentException("No value has been assigned to Key.");
            }

            if (model == null || !model.Id.HasValue)
            {
                throw new ArgumentNullException("model");
            }

            var table = this.tableNames[typeof(T)];

            var query = string.Format(
                "DELETE FROM [dbo].[{0}] WHERE [Key] = @Key AND [Id] = @Id",
                table);

            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
            }

            var cmd = this.connection.CreateCommand();
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;
            AddParameter(cmd, "@Key", this.Key);
            AddParameter(cmd, "@Id", model.Id);
            cmd.ExecuteNonQuery();

            this.connection.Close();

            // Returns the argument unchanged, whether or not a row was deleted.
            return model;
        }

        public bool DeleteAll()
        {
            if (string.IsNullOrWhiteSpace(this.Key))
            {
                throw new ArgumentException("No value has been assigned to Key.");
            }

            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
            }

            // Builds one batch with a DELETE per mapped table, ten statements in all, and every
            // statement shares the single @Key parameter.
            string queryForDelete = string.Empty;

            foreach (var table in this.tableNames)
            {
                queryForDelete += string.Format(
                    "DELETE FROM [dbo].[{0}] WHERE [Key] = @Key ",
                    table.Value);
            }

            var cmd = this.connection.CreateCommand();
            cmd.CommandText = queryForDelete;
            cmd.CommandType = CommandType.Text;
            AddParameter(cmd, "@Key", this.Key);
            cmd.ExecuteNonQuery();

            this.connection.Close();

            // Returns true whenever the batch ran; a failure surfaces as an exception instead.
            return true;
        }
    }
}
