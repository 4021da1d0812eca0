// Stand-in for System.Data.OleDb.OleDbParameter (Jet OLE DB provider, absent here): a positional
// parameter. As with OLE DB, a string longer than an explicit Size is cut to Size characters.
namespace System.Data.OleDb
{
    using System.Data.Common;

    public sealed class OleDbParameter : DbParameter
    {
        private OleDbType _oleDbType;

        public OleDbParameter()
        {
            this.Direction = ParameterDirection.Input;
            this.SourceVersion = DataRowVersion.Current;
            this.ParameterName = string.Empty;
            this.SourceColumn = string.Empty;
        }

        public OleDbParameter(string name, OleDbType dataType, int size, string srcColumn)
            : this()
        {
            this.ParameterName = name;
            this.OleDbType = dataType;
            this.Size = size;
            this.SourceColumn = srcColumn;
        }

        public OleDbType OleDbType
        {
            get { return this._oleDbType; }
            set
            {
                this._oleDbType = value;
                // Only Integer and BigInt get a DbType of their own here; every other OleDbType,
                // such as VarWChar or Date, becomes AnsiStringFixedLength, whereas OLE DB maps
                // each one to its matching DbType.
                this.DbType = value == OleDbType.Integer ? DbType.Int32 : value == OleDbType.BigInt ? DbType.Int64 : DbType.AnsiStringFixedLength;
            }
        }

        public override DbType DbType { get; set; }

        public override ParameterDirection Direction { get; set; }

        public override bool IsNullable { get; set; }

        public override string ParameterName { get; set; }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; }

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            this.DbType = DbType.String;
        }

        internal object ValeurTransmise()
        {
            object value = this.Value ?? DBNull.Value;
            string text = value as string;
            if (text != null && this.Size > 0 && text.Length > this.Size)
            {
                return text.Substring(0, this.Size);
            }
            return value;
        }
    }
}
