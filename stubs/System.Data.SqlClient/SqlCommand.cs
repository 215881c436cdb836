// Stand-in for System.Data.SqlClient.SqlCommand (SQL Server's client): runs the T-SQL that LINQ to
// SQL writes on PostgreSQL, rewritten to PostgreSQL's dialect.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace System.Data.SqlClient
{
    /// <summary>
    /// A command on a SqlConnection, run through an NpgsqlCommand.
    /// </summary>
    public sealed class SqlCommand : DbCommand
    {
        private static readonly Regex BracketName = new Regex(@"\[([^\]]+)\]");
        private static readonly Regex BitTest = new Regex(@"("")\s*=\s*([01])(?![\w.])");
        private static readonly Regex Top = new Regex(@"^SELECT TOP \((\d+)\) (.*)$", RegexOptions.Singleline);

        private readonly NpgsqlCommand _command = new NpgsqlCommand();
        private SqlConnection _connection;
        private SqlTransaction _transaction;

        internal SqlCommand(SqlConnection connection)
        {
            DbConnection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get { return _command.CommandTimeout; } set { _command.CommandTimeout = value; } }

        public override CommandType CommandType { get { return _command.CommandType; } set { _command.CommandType = value; } }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get { return _command.UpdatedRowSource; } set { _command.UpdatedRowSource = value; } }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set
            {
                _connection = (SqlConnection)value;
                _command.Connection = _connection == null ? null : _connection.Npgsql;
            }
        }

        protected override DbParameterCollection DbParameterCollection { get { return _command.Parameters; } }

        protected override DbTransaction DbTransaction
        {
            get { return _transaction; }
            set
            {
                _transaction = (SqlTransaction)value;
                _command.Transaction = _transaction == null ? null : _transaction.Npgsql;
            }
        }

        public override void Cancel() { _command.Cancel(); }

        public override int ExecuteNonQuery() { return Prepared().ExecuteNonQuery(); }

        public override object ExecuteScalar() { return Prepared().ExecuteScalar(); }

        public override void Prepare() { }

        protected override DbParameter CreateDbParameter() { return new SqlParameter(); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return new SqlDataReader(Prepared().ExecuteReader(behavior)); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _command.Dispose();
            base.Dispose(disposing);
        }

        private NpgsqlCommand Prepared()
        {
            _command.CommandText = ToPostgreSql(CommandText);
            return _command;
        }

        /// <summary>
        /// [Name] becomes "name" (PostgreSQL folds unquoted names to lower case); a bit test
        /// ([Flag] = 1) compares with an untyped '1', which PostgreSQL reads as true for a boolean
        /// column; SELECT TOP (n) ... becomes SELECT ... LIMIT n.
        /// </summary>
        internal static string ToPostgreSql(string tsql)
        {
            string sql = BracketName.Replace(tsql, m => "\"" + m.Groups[1].Value.ToLowerInvariant() + "\"");
            sql = BitTest.Replace(sql, "$1 = '$2'");
            return Top.Replace(sql, "SELECT $2 LIMIT $1");
        }
    }
}
