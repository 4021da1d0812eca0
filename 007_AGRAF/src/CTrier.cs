/*
 * Passes a file name to the cdecl native function trific in trific.dll and returns its int result
 * along with the two line counts that function fills in.
 */
using System.Runtime.InteropServices;


public class CTrier
{
    [DllImport("trific.dll", EntryPoint = "trific", CallingConvention = CallingConvention.Cdecl)]
        static extern int trific (string sNomFicSSP, out ulong dNbLigTT, out ulong dNbLigFilt);

    public int LanceTri (string sNomFicSSP, out ulong dNbLigTT, out ulong dNbLigFilt)
    {
	return trific (sNomFicSSP, out dNbLigTT, out dNbLigFilt);
    }

}
