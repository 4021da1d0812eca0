// Stand-in for System.Data.OleDb.OleDbDataAdapter (Jet OLE DB provider, absent here): the framework's
// DbDataAdapter does Fill and Update through the stand-in OleDbCommand classes.
namespace System.Data.OleDb
{
    using System.Data.Common;

    /// <summary>
    /// Unlike the library class, this stub has no RowUpdating or RowUpdated events and no Fill
    /// overload that takes an ADO recordset.
    /// </summary>
    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            this.SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public new OleDbCommand SelectCommand
        {
            get { return (OleDbCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }

        public new OleDbCommand InsertCommand
        {
            get { return (OleDbCommand)base.InsertCommand; }
            set { base.InsertCommand = value; }
        }

        public new OleDbCommand UpdateCommand
        {
            get { return (OleDbCommand)base.UpdateCommand; }
            set { base.UpdateCommand = value; }
        }

        public new OleDbCommand DeleteCommand
        {
            get { return (OleDbCommand)base.DeleteCommand; }
            set { base.DeleteCommand = value; }
        }
    }
}
