// Stand-in for SQL Server's SqlCommand (System.Data.SqlClient): runs the T-SQL it is given on
// SQLite, rewriting only the forms this suite's SQL uses: "[dbo]." prefixes, "(MAX)" lengths,
// "SELECT TOP n" and statements run back to back with no ';' between them. Parameters are
// SQLite's own (it binds @Name as SQL Server does).
using Mono.Data.Sqlite;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public class SqlCommand : IDbCommand
    {
        // A statement starts after a ';' or at a statement keyword following whitespace.
        private static readonly Regex StatementBreak = new Regex(
            @";|\s+(?=(?:SELECT|INSERT|UPDATE|DELETE|CREATE)\b)", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(
            @"^SELECT\s+TOP\s+(\d+)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Dbo = new Regex(@"\[dbo\]\.", RegexOptions.IgnoreCase);
        private static readonly Regex Max = new Regex(@"\(\s*MAX\s*\)", RegexOptions.IgnoreCase);

        private readonly SqliteCommand inner;
        private SqlConnection connection;

        internal SqlCommand(SqlConnection connection)
        {
            this.connection = connection;
            inner = connection.Inner.CreateCommand();
        }

        /// <summary>
        /// The T-SQL as given; it is rewritten for SQLite when the command runs.
        /// </summary>
        public string CommandText { get; set; }

        public int CommandTimeout
        {
            get => inner.CommandTimeout;
            set => inner.CommandTimeout = value;
        }

        public CommandType CommandType
        {
            get => inner.CommandType;
            set => inner.CommandType = value;
        }

        public IDbConnection Connection
        {
            get => connection;
            set
            {
                connection = (SqlConnection)value;
                inner.Connection = connection.Inner;
            }
        }

        public IDataParameterCollection Parameters => inner.Parameters;

        public IDbTransaction Transaction
        {
            get => inner.Transaction;
            set => inner.Transaction = (SqliteTransaction)value;
        }

        public UpdateRowSource UpdatedRowSource
        {
            get => inner.UpdatedRowSource;
            set => inner.UpdatedRowSource = value;
        }

        public IDbDataParameter CreateParameter() => inner.CreateParameter();

        public void Prepare() => inner.Prepare();

        public void Cancel() => inner.Cancel();

        public int ExecuteNonQuery()
        {
            inner.CommandText = ToSqlite(CommandText);
            return inner.ExecuteNonQuery();
        }

        public IDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            inner.CommandText = ToSqlite(CommandText);
            return inner.ExecuteReader(behavior);
        }

        /// <summary>
        /// Mono.Data.Sqlite already answers as SQL Server does here: null with no row, and an Int32
        /// for a column declared INT.
        /// </summary>
        public object ExecuteScalar()
        {
            inner.CommandText = ToSqlite(CommandText);
            return inner.ExecuteScalar();
        }

        public void Dispose() => inner.Dispose();

        private static string ToSqlite(string sql)
        {
            sql = Max.Replace(Dbo.Replace(sql, string.Empty), string.Empty);
            var statements = StatementBreak.Split(sql)
                .Select(statement => statement.Trim())
                .Where(statement => statement.Length > 0)
                .Select(statement => Top.Replace(statement, "SELECT $2 LIMIT $1"));
            return string.Join(";\n", statements);
        }
    }
}
