/*
 * Calls the native merge2b function with a directory and two file names, and reports success only
 * when it returns zero.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

public class CEtape4
{
    [DllImport("merge2b.dll", EntryPoint = "merge2b", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int32 merge2b(string drep, string ficrsfatemp, string ficrsfa);
    
    public bool lance_etape4(string drep, string ficrsfatemp, string ficrsfa)
    {
        return merge2b(drep, ficrsfatemp, ficrsfa) == 0;
    }
}
