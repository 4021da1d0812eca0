using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Utilite
{
    /// <summary>
    /// Utilitaires de fichiers du traitement.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Ouvre le fichier avec le programme associé du poste. Sous Mono (Unix), Process.Start d'un
        /// document ne passe pas par le programme associé : le fichier est confié à xdg-open, avec
        /// les séparateurs du système. Si rien ne peut l'ouvrir, l'utilisateur en est averti.
        /// </summary>
        public static void Affiche(string sFichier)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    Process.Start(new ProcessStartInfo("xdg-open", "\"" + sFichier.Replace('\\', '/') + "\"") { UseShellExecute = false });
                }
                else
                {
                    Process.Start(sFichier);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Impossible d'afficher le fichier " + sFichier + Environment.NewLine + ex.Message, "Affichage",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Renomme sSource en sCible, en remplaçant sCible s'il existe; un fichier source absent
        /// n'est pas renommé (GestLog renomme les fichiers des clients présents, puis regarde
        /// lesquels existent).
        /// </summary>
        public static void Rename(string sSource, string sCible)
        {
            if (!File.Exists(sSource))
            {
                return;
            }
            if (File.Exists(sCible))
            {
                File.Delete(sCible);
            }
            File.Move(sSource, sCible);
        }

        /// <summary>
        /// Ajoute les lignes de sFichier à swSortie; un fichier absent n'ajoute rien.
        /// </summary>
        public static void ConcatFic(string sFichier, StreamWriter swSortie)
        {
            if (!File.Exists(sFichier))
            {
                return;
            }
            using (StreamReader srLect = new StreamReader(sFichier, System.Text.Encoding.Default))
            {
                string sLigne;
                while ((sLigne = srLect.ReadLine()) != null)
                {
                    swSortie.WriteLine(sLigne);
                }
            }
        }

        /// <summary>
        /// Copie sSource sur sCible, en remplaçant sCible s'il existe.
        /// </summary>
        public static void CopyFile(string sSource, string sCible)
        {
            File.Copy(sSource, sCible, true);
        }

        /// <summary>
        /// Supprime les fichiers temporaires (*.tmp) du dossier.
        /// </summary>
        public static void SupprTemp(string sDossier)
        {
            foreach (string sFichier in Directory.GetFiles(sDossier, "*.tmp"))
            {
                File.Delete(sFichier);
            }
        }

        /// <summary>
        /// Durée en secondes écrite en heures, minutes et secondes ("1 heure 2 minutes 5 secondes ").
        /// </summary>
        public static string ConvertSToHMS(int iSecondes)
        {
            string sTemps = iSecondes / 3600 > 0 ? Convert.ToString(iSecondes / 3600) + (iSecondes / 3600 > 1 ? " heures " : " heure ") : "";
            sTemps += iSecondes % 3600 / 60 > 0 ? Convert.ToString(iSecondes % 3600 / 60) + (iSecondes % 3600 / 60 > 1 ? " minutes " : " minute ") : "";
            sTemps += Convert.ToString(iSecondes % 60) + (iSecondes % 60 > 1 ? " secondes " : " seconde ");
            return sTemps;
        }
    }
}
