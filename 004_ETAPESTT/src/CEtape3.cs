using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps the native routine for step 3 of the transmission.
/// </summary>
public class CEtape3
{
    /// <summary>
    /// importation de la dll C pour l'étape 3 de la transmission
    /// </summary>
    [DllImport("merge2.dll", EntryPoint = "merge2", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int32 merge2(string drep, string ficrsfatemp, string ficrsfa);
    
    public bool lance_etape3(string drep, string ficrsfatemp, string ficrsfa)
    {
        // The native routine reports success with 0; any other value becomes false and the code
        // itself is lost.
        return merge2(drep, ficrsfatemp, ficrsfa) == 0;
    }
}
