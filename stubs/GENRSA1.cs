// Stand-in for the GENRSA grouping program that GENRSA1.AppelDllExternes calls
// (EtapTrait.RunGenrsa). The grouping itself cannot be had, and its callers do not show it:
// they only read what it writes. This stand-in writes those files, each empty (no error, no log
// line, no unit removed, no stay refused): the error and log files (sFicErr, sFicLog: genrsa.err and
// genrsa.log, loaded by RunTraitExport), the list of removed units (sFicMetaSupprim, archived into
// IN), the unit log (sFicLogUm) and the file of stays not authorised (sFicSejNonAutor, loaded into
// DOSSIER_UM), with their folders and the work folder. It returns 0, or 1 (the callers' "Problème
// ouverture d'un fichier") when the file to group is missing.
using System.IO;

namespace GENRSA1
{
    public static class AppelDllExternes
    {
        public static int goGenrsa(string sFichier, string sFicMsg, string sFicErr, string sFicLog, int iMode, string sFicGnm, string sFicGnf, string sRepTables, string sRepTravail, int iOption, string sVersion, string sFicVen, string sFicListeUm, string sFicMetaSupprim, string sFicLogUm, string sFicSejNonAutor)
        {
            if (!File.Exists(sFichier))
            {
                return 1;
            }
            Directory.CreateDirectory(sRepTravail);
            foreach (string sSortie in new string[] { sFicErr, sFicLog, sFicMetaSupprim, sFicLogUm, sFicSejNonAutor })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(sSortie)));
                File.WriteAllText(sSortie, string.Empty);
            }
            return 0;
        }
    }
}
