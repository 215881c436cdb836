// Stand-in for System.Data.SqlClient.SqlDataReader (SQL Server's client): reads PostgreSQL's rows.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlClient
{
    /// <summary>
    /// The rows of a SqlCommand, read through an NpgsqlDataReader.
    /// </summary>
    public sealed class SqlDataReader : DbDataReader
    {
        private readonly NpgsqlDataReader _reader;

        internal SqlDataReader(NpgsqlDataReader reader)
        {
            _reader = reader;
        }

        public override int Depth { get { return _reader.Depth; } }
        public override int FieldCount { get { return _reader.FieldCount; } }
        public override bool HasRows { get { return _reader.HasRows; } }
        public override bool IsClosed { get { return _reader.IsClosed; } }
        public override int RecordsAffected { get { return _reader.RecordsAffected; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool GetBoolean(int ordinal) { return _reader.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return _reader.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return _reader.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        /// <summary>
        /// This gives PostgreSQL's type names, such as integer or text, not SQL Server's, such as
        /// int or nvarchar, as the real SqlDataReader would.
        /// </summary>
        public override string GetDataTypeName(int ordinal) { return _reader.GetDataTypeName(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return _reader.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return _reader.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return _reader.GetDouble(ordinal); }
        /// <summary>
        /// The enumerator reads the Npgsql reader directly, so its records give a time column as
        /// TimeOnly, where SqlClient's records give a TimeSpan, as GetValue here does.
        /// </summary>
        public override IEnumerator GetEnumerator() { return _reader.GetEnumerator(); }
        public override Type GetFieldType(int ordinal) { return _reader.GetFieldType(ordinal) == typeof(TimeOnly) ? typeof(TimeSpan) : _reader.GetFieldType(ordinal); }
        public override float GetFloat(int ordinal) { return _reader.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return _reader.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return _reader.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return _reader.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return _reader.GetInt64(ordinal); }
        public override string GetName(int ordinal) { return _reader.GetName(ordinal); }
        public override DataTable GetSchemaTable() { return _reader.GetSchemaTable(); }
        public override int GetOrdinal(string name) { return _reader.GetOrdinal(name); }
        public override string GetString(int ordinal) { return _reader.GetString(ordinal); }
        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++) values[i] = GetValue(i);
            return count;
        }

        /// <summary>
        /// A time column comes back as a TimeSpan, as from SQL Server.
        /// </summary>
        public override object GetValue(int ordinal)
        {
            object value = _reader.GetValue(ordinal);
            return value is TimeOnly ? ((TimeOnly)value).ToTimeSpan() : value;
        }
        public override bool IsDBNull(int ordinal) { return _reader.IsDBNull(ordinal); }
        public override bool NextResult() { return _reader.NextResult(); }
        public override bool Read() { return _reader.Read(); }

        public override void Close() { _reader.Close(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _reader.Dispose();
            base.Dispose(disposing);
        }
    }
}
