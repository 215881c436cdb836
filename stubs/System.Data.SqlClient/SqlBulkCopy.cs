// Stand-in for System.Data.SqlClient.SqlBulkCopy (SQL Server's client): copies a DataTable into a
// PostgreSQL table with a binary COPY.
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Npgsql;
using Npgsql.Schema;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Writes every row of a DataTable to DestinationTableName on its own connection. As SqlBulkCopy
    /// does without column mappings, the table's columns are matched to the destination's by position.
    /// </summary>
    public sealed class SqlBulkCopy
    {
        private readonly string _connectionString;

        public SqlBulkCopy(string connectionString)
        {
            _connectionString = connectionString;
        }

        public string DestinationTableName { get; set; }

        /// <summary>
        /// Each write opens and closes its own connection, so there is nothing left to release.
        /// </summary>
        public void Close()
        {
        }

        public void WriteToServer(DataTable table)
        {
            string destination = SqlCommand.ToPostgreSql(DestinationTableName);
            using (var connection = new NpgsqlConnection(SqlConnection.ToNpgsql(_connectionString)))
            {
                connection.Open();
                ReadOnlyCollection<NpgsqlDbColumn> columns;
                using (var command = new NpgsqlCommand("SELECT * FROM " + destination + " LIMIT 0", connection))
                using (var reader = command.ExecuteReader())
                {
                    columns = reader.GetColumnSchema();
                }

                var targets = columns.Take(table.Columns.Count).ToList();
                string names = string.Join(", ", targets.Select(c => "\"" + c.ColumnName + "\""));
                using (var import = connection.BeginBinaryImport("COPY " + destination + " (" + names + ") FROM STDIN (FORMAT BINARY)"))
                {
                    foreach (DataRow row in table.Rows)
                    {
                        import.StartRow();
                        for (int i = 0; i < targets.Count; i++)
                        {
                            if (row.IsNull(i)) import.WriteNull();
                            else import.Write(row[i], targets[i].NpgsqlDbType.Value);
                        }
                    }
                    import.Complete();
                }
            }
        }
    }
}
