// Stand-in for SQL Server's SqlConnection (System.Data.SqlClient), since no SQL Server can be had
// here. It hands on to SQLite through Mono.Data.Sqlite; the data lives in the file named by the
// connection string (e.g. "Data Source=/tmp/x.db"), so it survives the repositories' Close/Open.
using Mono.Data.Sqlite;
using System.Data;

namespace SqlServerStandIn
{
    public class SqlConnection : IDbConnection
    {
        internal readonly SqliteConnection Inner;

        public SqlConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        public string ConnectionString
        {
            get => Inner.ConnectionString;
            set => Inner.ConnectionString = value;
        }

        public int ConnectionTimeout => Inner.ConnectionTimeout;

        public string Database => Inner.Database;

        public ConnectionState State => Inner.State;

        public IDbTransaction BeginTransaction() => Inner.BeginTransaction();

        public IDbTransaction BeginTransaction(IsolationLevel il) => Inner.BeginTransaction(il);

        public void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);

        public void Open() => Inner.Open();

        public void Close() => Inner.Close();

        public IDbCommand CreateCommand() => new SqlCommand(this);

        public void Dispose() => Inner.Dispose();
    }
}
