// Stand-in for System.Data.OleDb.OleDbCommand (Jet OLE DB provider, absent here): runs the command
// text on the SQLite database of its OleDbConnection, after JetSql has translated the Jet forms
// SQLite lacks. Parameters are positional ('?'), as with OLE DB; their names are ignored.
namespace System.Data.OleDb
{
    using System.Data.Common;
    using Mono.Data.Sqlite;

    public sealed class OleDbCommand : DbCommand
    {
        private string _commandText = string.Empty;
        private readonly OleDbParameterCollection _parameters = new OleDbParameterCollection();

        public OleDbCommand()
        {
            this.CommandTimeout = 30;
            this.CommandType = CommandType.Text;
            this.UpdatedRowSource = UpdateRowSource.Both;
        }

        public OleDbCommand(string cmdText)
            : this()
        {
            this.CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
            : this(cmdText)
        {
            this.Connection = connection;
        }

        public override string CommandText
        {
            get { return this._commandText; }
            set { this._commandText = value ?? string.Empty; }
        }

        /// <summary>
        /// Accepts any value, whereas the library class throws ArgumentException for a negative
        /// timeout.
        /// </summary>
        public override int CommandTimeout { get; set; }

        /// <summary>
        /// Stored but never read: every command runs as SQL text, whereas the library class also
        /// handles StoredProcedure and TableDirect.
        /// </summary>
        public override CommandType CommandType { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new OleDbConnection Connection { get; set; }

        protected override DbConnection DbConnection
        {
            get { return this.Connection; }
            set { this.Connection = (OleDbConnection)value; }
        }

        /// <summary>
        /// Neither checked nor passed on, whereas the library class throws when the connection has
        /// a pending transaction that the command does not carry.
        /// </summary>
        public new OleDbTransaction Transaction { get; set; }

        protected override DbTransaction DbTransaction
        {
            get { return this.Transaction; }
            set { this.Transaction = (OleDbTransaction)value; }
        }

        public new OleDbParameterCollection Parameters
        {
            get { return this._parameters; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return this._parameters; }
        }

        protected override DbParameter CreateDbParameter()
        {
            return new OleDbParameter();
        }

        /// <summary>
        /// Cancel and Prepare do nothing, whereas the library class cancels a running command and
        /// prepares one on the provider.
        /// </summary>
        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        public new OleDbDataReader ExecuteReader()
        {
            return this.ExecuteReader(CommandBehavior.Default);
        }

        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            SqliteCommand command = this.CreeCommandeSqlite();
            try
            {
                return new OleDbDataReader(command, command.ExecuteReader(behavior));
            }
            catch (SqliteException e)
            {
                command.Dispose();
                throw new OleDbException(e.Message, e);
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return this.ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand command = this.CreeCommandeSqlite())
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (SqliteException e)
                {
                    throw new OleDbException(e.Message, e);
                }
            }
        }

        public override object ExecuteScalar()
        {
            using (SqliteCommand command = this.CreeCommandeSqlite())
            {
                try
                {
                    return OleDbDataReader.ValeurJet(command.ExecuteScalar());
                }
                catch (SqliteException e)
                {
                    throw new OleDbException(e.Message, e);
                }
            }
        }

        private SqliteCommand CreeCommandeSqlite()
        {
            if (this.Connection == null || this.Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The command requires an open and available Connection.");
            }
            SqliteConnection sqlite = this.Connection.Sqlite;
            SqliteCommand command = new SqliteCommand(JetSql.Traduit(this._commandText, sqlite), sqlite);
            command.CommandTimeout = this.CommandTimeout;
            foreach (OleDbParameter parameter in this._parameters)
            {
                // No name: SQLite binds unnamed parameters to the '?' marks in order.
                SqliteParameter bound = new SqliteParameter();
                bound.Value = parameter.ValeurTransmise();
                command.Parameters.Add(bound);
            }
            return command;
        }
    }
}
