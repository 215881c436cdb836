// Stand-in for System.Data.SqlClient.SqlCommandBuilder (SQL Server's client): T-SQL's [name]
// quoting, which SqlCommand turns into PostgreSQL's. Only the quoting is there.
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Quotes and unquotes T-SQL identifiers.
    /// </summary>
    public sealed class SqlCommandBuilder : DbCommandBuilder
    {
        public override string QuoteIdentifier(string unquotedIdentifier)
        {
            // A null identifier throws NullReferenceException here, while SqlClient's own builder
            // throws ArgumentNullException.
            return "[" + unquotedIdentifier.Replace("]", "]]") + "]";
        }

        public override string UnquoteIdentifier(string quotedIdentifier)
        {
            if (quotedIdentifier.StartsWith("[") && quotedIdentifier.EndsWith("]"))
            {
                return quotedIdentifier.Substring(1, quotedIdentifier.Length - 2).Replace("]]", "]");
            }
            return quotedIdentifier;
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { throw new NotSupportedException(); }

        protected override string GetParameterName(int parameterOrdinal) { throw new NotSupportedException(); }

        protected override string GetParameterName(string parameterName) { throw new NotSupportedException(); }

        protected override string GetParameterPlaceholder(int parameterOrdinal) { throw new NotSupportedException(); }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter) { throw new NotSupportedException(); }
    }
}
