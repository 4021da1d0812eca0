/*
 * Calls the native leclc function of leclc.dll with four strings and returns its integer result
 * unchanged. A managed exception raised by the call is shown in a message box, with the last Win32
 * error code, and then thrown again.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

public class CEtape1
{
    /// <summary>
    /// importation de la dll C pour l'étape 1 de la transmission
    /// </summary>
    [DllImport("leclc.dll", EntryPoint = "leclc", CallingConvention = CallingConvention.Cdecl)]
    private static extern int leclc(string drep, string fichier, string ficfacttemp, string letter);

    public int lance_etape1(string drep, string ficfacture, string ficfacttemp, string letter)
    {
        try
        {
            // The native return code is not checked here, so the caller must interpret it.
            return leclc(drep, ficfacture, ficfacttemp, letter);
            
        }
        catch (Exception oErr)
        {
            int iCode = Marshal.GetLastWin32Error();
            MessageBox.Show("Dll DOS lEclc ERROR "+ oErr.Message + " code erreur: " + iCode);
            throw oErr;
        }
    }
}
