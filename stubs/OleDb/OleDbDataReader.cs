// Stand-in for System.Data.OleDb.OleDbDataReader (Jet OLE DB provider, absent here): reads the rows
// of an SQLite statement. Jet 4.0 has no 64-bit integer, so its integers (COUNT(*), COUNTER, LONG)
// come back as Int32, which callers cast to int; SQLite's Int64 values are handed on that way.
namespace System.Data.OleDb
{
    using System.Collections;
    using System.Data.Common;
    using Mono.Data.Sqlite;

    public sealed class OleDbDataReader : DbDataReader
    {
        private readonly SqliteCommand _command;
        private readonly SqliteDataReader _reader;

        internal OleDbDataReader(SqliteCommand command, SqliteDataReader reader)
        {
            this._command = command;
            this._reader = reader;
        }

        internal static object ValeurJet(object value)
        {
            if (value is long)
            {
                long entier = (long)value;
                if (entier >= int.MinValue && entier <= int.MaxValue)
                {
                    return (int)entier;
                }
            }
            return value;
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return this._reader.FieldCount; }
        }

        public override bool HasRows
        {
            get { return this._reader.HasRows; }
        }

        public override bool IsClosed
        {
            get { return this._reader.IsClosed; }
        }

        public override int RecordsAffected
        {
            get { return this._reader.RecordsAffected; }
        }

        public override object this[int ordinal]
        {
            get { return this.GetValue(ordinal); }
        }

        public override object this[string name]
        {
            get { return this.GetValue(this.GetOrdinal(name)); }
        }

        public override bool Read()
        {
            try
            {
                return this._reader.Read();
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        public override bool NextResult()
        {
            return this._reader.NextResult();
        }

        public override void Close()
        {
            this._reader.Close();
            // Close here also disposes the command that produced the reader; the OLE DB reader's
            // Close leaves the command to its owner.
            this._command.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }
            base.Dispose(disposing);
        }

        public override string GetName(int ordinal)
        {
            return this._reader.GetName(ordinal);
        }

        public override int GetOrdinal(string name)
        {
            // SQLite's reader gives -1 for an unknown column; OLE DB's throws.
            int ordinal = this._reader.GetOrdinal(name);
            if (ordinal < 0)
            {
                throw new IndexOutOfRangeException(name);
            }
            return ordinal;
        }

        public override string GetDataTypeName(int ordinal)
        {
            return this._reader.GetDataTypeName(ordinal);
        }

        public override Type GetFieldType(int ordinal)
        {
            Type type = this._reader.GetFieldType(ordinal);
            return type == typeof(long) ? typeof(int) : type;
        }

        public override object GetValue(int ordinal)
        {
            return ValeurJet(this._reader.GetValue(ordinal));
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, this.FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = this.GetValue(i);
            }
            return count;
        }

        public override bool IsDBNull(int ordinal)
        {
            return this._reader.IsDBNull(ordinal);
        }

        public override DataTable GetSchemaTable()
        {
            return this._reader.GetSchemaTable();
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        public override bool GetBoolean(int ordinal)
        {
            // The typed getters here pass GetValue through Convert, so an integer 1 gives true and
            // a numeric string gives a number; the OLE DB reader throws InvalidCastException when
            // the column does not hold the requested type.
            return Convert.ToBoolean(this.GetValue(ordinal));
        }

        public override byte GetByte(int ordinal)
        {
            return Convert.ToByte(this.GetValue(ordinal));
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return this._reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override char GetChar(int ordinal)
        {
            return Convert.ToChar(this.GetValue(ordinal));
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return this._reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override DateTime GetDateTime(int ordinal)
        {
            return Convert.ToDateTime(this.GetValue(ordinal));
        }

        public override decimal GetDecimal(int ordinal)
        {
            return Convert.ToDecimal(this.GetValue(ordinal));
        }

        public override double GetDouble(int ordinal)
        {
            return Convert.ToDouble(this.GetValue(ordinal));
        }

        public override float GetFloat(int ordinal)
        {
            return Convert.ToSingle(this.GetValue(ordinal));
        }

        public override Guid GetGuid(int ordinal)
        {
            return this._reader.GetGuid(ordinal);
        }

        public override short GetInt16(int ordinal)
        {
            return Convert.ToInt16(this.GetValue(ordinal));
        }

        public override int GetInt32(int ordinal)
        {
            return Convert.ToInt32(this.GetValue(ordinal));
        }

        public override long GetInt64(int ordinal)
        {
            return Convert.ToInt64(this.GetValue(ordinal));
        }

        public override string GetString(int ordinal)
        {
            return Convert.ToString(this.GetValue(ordinal));
        }
    }
}
