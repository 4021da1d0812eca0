using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace CtrlFormatRSS
{
    /// <summary>
    /// Opens a file with its associated application, or tells the user it does not exist.
    /// </summary>
    class UtilCtrl
    {
        public static void AfficheFichier(string fichier)
        {
            if (File.Exists(fichier))
            {
                // Process.Start on a document path relies on the shell's file association for its
                // extension; under Mono it does not reach the desktop's opener, called by name.
                try
                {
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        Process.Start(new ProcessStartInfo("xdg-open", "\"" + fichier.Replace('\\', '/') + "\"") { UseShellExecute = false });
                    }
                    else
                    {
                        Process.Start(fichier);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Impossible d'afficher le fichier " + fichier + Environment.NewLine + ex.Message, "Affichage du fichiers de log ",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show("Le fichier " + fichier + " n'existe pas.", "Affichage du fichiers de log ", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
