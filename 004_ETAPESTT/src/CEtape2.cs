/*
 * Wraps the native merge entry point of merge.dll, passing five strings through unchanged and
 * returning its integer result; if the call throws, it shows an error box, then rethrows.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class CEtape2 {
    /// <summary>
    /// No CharSet is given, so the strings are marshalled as ANSI.
    /// </summary>
    [DllImport("merge.dll", EntryPoint = "merge", CallingConvention = CallingConvention.StdCall)]
    private static extern int merge(string drep, string ficrsaptemp, string ficfacttemp, string ficrsa, string ficfact);

    public int lance_etape2(string drep, string ficrsaptemp, string ficfacttemp, string ficrsa, string ficfact) {
        try {
            return merge(drep, ficrsaptemp, ficfacttemp, ficrsa, ficfact);
        } catch (Exception ex) {
            MessageBox.Show("Impossible de fusionner les fichiers" + ex.Message);
            throw ex;
        }
    }
}
