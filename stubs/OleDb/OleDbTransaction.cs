// Stand-in for System.Data.OleDb.OleDbTransaction (Jet OLE DB provider, absent here): an SQLite
// transaction on the connection's database.
namespace System.Data.OleDb
{
    using System.Data.Common;
    using Mono.Data.Sqlite;

    public sealed class OleDbTransaction : DbTransaction
    {
        private readonly OleDbConnection _connection;
        private readonly SqliteTransaction _transaction;

        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction transaction)
        {
            this._connection = connection;
            this._transaction = transaction;
        }

        public new OleDbConnection Connection
        {
            get { return this._connection; }
        }

        protected override DbConnection DbConnection
        {
            get { return this._connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return this._transaction.IsolationLevel; }
        }

        public override void Commit()
        {
            this._transaction.Commit();
        }

        public override void Rollback()
        {
            this._transaction.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._transaction.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
