// Stand-in for System.Data.OleDb.OleDbException (Jet OLE DB provider, absent here): what a failing
// statement throws; the SQLite error is its inner exception.
namespace System.Data.OleDb
{
    using System.Data.Common;

    public sealed class OleDbException : DbException
    {
        public OleDbException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
