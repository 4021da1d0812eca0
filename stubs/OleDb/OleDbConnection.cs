// Stand-in for System.Data.OleDb.OleDbConnection with the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0),
// which does not exist here (Mono's OleDb classes throw NotImplementedException). The "Data Source"
// file of the connection string is opened as an SQLite database through Mono.Data.Sqlite; the
// Provider is ignored. Compiled into the program, where it wins over the framework's type (CS0436).
namespace System.Data.OleDb
{
    using System.Data.Common;
    using System.IO;
    using Mono.Data.Sqlite;

    public sealed class OleDbConnection : DbConnection
    {
        private string _connectionString = string.Empty;
        private SqliteConnection _sqlite;

        static OleDbConnection()
        {
            // Jet functions the given SQL calls that SQLite lacks, registered before any connection
            // opens.
            JetSql.EnregistreFonctions();
        }

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return this._connectionString; }
            set { this._connectionString = value ?? string.Empty; }
        }

        public override string DataSource
        {
            get
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = this._connectionString;
                object value;
                return builder.TryGetValue("Data Source", out value) ? value.ToString() : string.Empty;
            }
        }

        public override string Database
        {
            get { return string.Empty; }
        }

        public override string ServerVersion
        {
            get { return "04.00.0000"; }
        }

        public override ConnectionState State
        {
            get { return this._sqlite == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        internal SqliteConnection Sqlite
        {
            get { return this._sqlite; }
        }

        public override void Open()
        {
            if (this._sqlite != null)
            {
                throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            }
            // Jet reports a missing database file instead of creating one.
            string file = this.DataSource.Replace('\\', Path.DirectorySeparatorChar);
            // WAL lets a reader stay open on one connection while another writes, as the callers do
            // with Jet (a reader over a table while BDLib inserts row by row).
            SqliteConnection sqlite = new SqliteConnection("Data Source=" + file + ";Version=3;FailIfMissing=True;Journal Mode=WAL");
            try
            {
                sqlite.Open();
            }
            catch (SqliteException e)
            {
                sqlite.Dispose();
                throw new OleDbException("'" + this.DataSource + "': " + e.Message, e);
            }
            this._sqlite = sqlite;
        }

        public override void Close()
        {
            if (this._sqlite != null)
            {
                this._sqlite.Dispose();
                this._sqlite = null;
            }
        }

        public new OleDbTransaction BeginTransaction()
        {
            return this.BeginTransaction(IsolationLevel.Unspecified);
        }

        public new OleDbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            if (this._sqlite == null)
            {
                throw new InvalidOperationException("BeginTransaction requires an open and available Connection.");
            }
            return new OleDbTransaction(this, this._sqlite.BeginTransaction());
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return this.BeginTransaction(isolationLevel);
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OleDbCommand(string.Empty, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }
            base.Dispose(disposing);
        }
    }
}
