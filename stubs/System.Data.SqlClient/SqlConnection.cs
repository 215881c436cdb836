// Stand-in for System.Data.SqlClient.SqlConnection (SQL Server's client): a SQL Server connection
// string is turned into one for PostgreSQL, and the work goes to an NpgsqlConnection.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlClient
{
    /// <summary>
    /// A connection to the PostgreSQL database named by a SQL Server connection string.
    /// </summary>
    public sealed class SqlConnection : DbConnection
    {
        private string _connectionString;
        private readonly NpgsqlConnection _connection = new NpgsqlConnection();

        public SqlConnection()
        {
            _connection.Notice += (sender, e) =>
            {
                if (InfoMessage != null) InfoMessage(this, new SqlInfoMessageEventArgs(e.Notice.MessageText));
            };
        }

        public SqlConnection(string connectionString) : this()
        {
            ConnectionString = connectionString;
        }

        public event SqlInfoMessageEventHandler InfoMessage;

        internal NpgsqlConnection Npgsql { get { return _connection; } }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value;
                _connection.ConnectionString = ToNpgsql(value);
            }
        }

        public override string Database { get { return _connection.Database; } }

        public override string DataSource { get { return _connection.DataSource; } }

        /// <summary>
        /// LINQ to SQL picks its dialect from this; "10." is SQL Server 2008's.
        /// </summary>
        public override string ServerVersion { get { return "10.00.0000"; } }

        public override ConnectionState State { get { return _connection.State; } }

        public override void Open() { _connection.Open(); }

        public override void Close() { _connection.Close(); }

        public override void ChangeDatabase(string databaseName) { _connection.ChangeDatabase(databaseName.ToLowerInvariant()); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlTransaction(this, _connection.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCommand(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _connection.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps the SQL Server keys to Npgsql's: "Data Source=host,port;Initial Catalog=db;User ID=u;Password=p".
        /// Catalog names are lower-cased, as PostgreSQL folds unquoted names.
        /// </summary>
        internal static string ToNpgsql(string connectionString)
        {
            var sql = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
            var npgsql = new NpgsqlConnectionStringBuilder();
            foreach (string key in sql.Keys)
            {
                string value = sql[key].ToString();
                switch (key.ToLowerInvariant())
                {
                    case "data source":
                    case "server":
                        string[] hostPort = value.Split(',');
                        npgsql.Host = hostPort[0];
                        if (hostPort.Length > 1) npgsql.Port = int.Parse(hostPort[1]);
                        break;
                    case "initial catalog":
                    case "database":
                        npgsql.Database = value.ToLowerInvariant();
                        break;
                    case "user id":
                        npgsql.Username = value;
                        break;
                    case "password":
                        npgsql.Password = value;
                        break;
                }
            }
            return npgsql.ConnectionString;
        }
    }
}
