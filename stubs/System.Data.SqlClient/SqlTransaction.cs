// Stand-in for System.Data.SqlClient.SqlTransaction (SQL Server's client): a PostgreSQL transaction.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlClient
{
    /// <summary>
    /// A transaction on a SqlConnection, run as an NpgsqlTransaction.
    /// </summary>
    public sealed class SqlTransaction : DbTransaction
    {
        private readonly SqlConnection _connection;

        internal SqlTransaction(SqlConnection connection, NpgsqlTransaction transaction)
        {
            _connection = connection;
            Npgsql = transaction;
        }

        internal NpgsqlTransaction Npgsql { get; private set; }

        public override IsolationLevel IsolationLevel { get { return Npgsql.IsolationLevel; } }

        /// <summary>
        /// Stays set after Commit or Rollback in this stub, unlike SqlClient, which then gives
        /// null.
        /// </summary>
        protected override DbConnection DbConnection { get { return _connection; } }

        public override void Commit() { Npgsql.Commit(); }

        public override void Rollback() { Npgsql.Rollback(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Npgsql.Dispose();
            base.Dispose(disposing);
        }
    }
}
