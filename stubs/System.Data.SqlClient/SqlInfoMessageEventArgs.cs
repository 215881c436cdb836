// Stand-in for System.Data.SqlClient's info messages (SQL Server's client): PostgreSQL's notices.
using System;

namespace System.Data.SqlClient
{
    public delegate void SqlInfoMessageEventHandler(object sender, SqlInfoMessageEventArgs e);

    /// <summary>
    /// A notice the server sent on a SqlConnection.
    /// </summary>
    public sealed class SqlInfoMessageEventArgs : EventArgs
    {
        internal SqlInfoMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
