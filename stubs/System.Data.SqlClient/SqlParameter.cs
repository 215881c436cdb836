// Stand-in for System.Data.SqlClient.SqlParameter (SQL Server's client): a PostgreSQL parameter
// that also carries the SQL Server type LINQ to SQL gives it.
using System;
using System.Data;
using Npgsql;

namespace System.Data.SqlClient
{
    /// <summary>
    /// A command parameter; PostgreSQL's type is taken from the value.
    /// </summary>
    public sealed class SqlParameter : NpgsqlParameter
    {
        public SqlDbType SqlDbType { get; set; }

        /// <summary>
        /// The value as LINQ to SQL's log shows it.
        /// </summary>
        public object SqlValue { get { return Value; } set { Value = value; } }
    }
}
