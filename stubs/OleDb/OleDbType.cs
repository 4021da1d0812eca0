// Stand-in for System.Data.OleDb.OleDbType (Jet OLE DB provider, absent here): the members the
// callers name, with the framework's values.
namespace System.Data.OleDb
{
    public enum OleDbType
    {
        Integer = 3,
        BigInt = 20,
        Char = 129,
    }
}
