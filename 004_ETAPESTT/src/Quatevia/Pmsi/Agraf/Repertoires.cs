/*
 * Holds the application's folder and file paths as shared static strings, first set from the
 * startup folder and roaming AppData when each type is first used, then rebuilt by the
 * RecalculeRepertoire overloads. RepTravail starts null, so the paths derived from it have no
 * working-folder prefix until an overload runs. Each overload reassigns process-wide state, and a
 * string copied earlier keeps its old value. Fic.bddAGraf follows Rep.Bd at every read, while
 * Fic's other fields are fixed when Fic is first used.
 */
using System.Windows.Forms;
using System;

namespace Quatevia.Pmsi.Agraf
{
    /// <summary>
    /// Classe statique définissant les répértoires et fichiers de l'application
    /// </summary>
    public class Rep
    {
        public static string Demarrage = Application.StartupPath + @"\";
        public static string RepTravail;
        public static string RepSauvegarde;
        public static string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// RepTravail is still null here and concatenation treats null as empty, so QUATEVIA starts
        /// as the relative "QUATEVIA\".
        /// </summary>
        public static string QUATEVIA = RepTravail + @"QUATEVIA\";
        /// <summary>
        /// Computed when the type is first used, and again under AppData by the RecalculeRepertoire
        /// overload without argument.
        /// </summary>
        public static string ATIHAGRAF = RepTravail + @"QUATEVIA\AGRAF";
        public static string Sys = Application.StartupPath + @"\Sys\";
        public static string Fmt = Sys + @"Fmt\";
        public static string Ref = Sys + @"Ref\";
        public static string Doc = Demarrage + @"Doc\";
        public static string SvgAncienneVersion = Demarrage + @"Svg\";
        public static string BdAncienneVersion = Application.StartupPath + @"\";
        public static string Agraf = RepTravail + "REP_AGRAF_PLACEHOLDER";
        /// <summary>
        /// Svg, Bd, Export and Wks are built from Agraf once at initialization, and only the
        /// overloads refresh them.
        /// </summary>
        public static string Svg = Agraf + @"Svg\";
        public static string Bd = Agraf + @"BD\";
        public static string Export = Agraf + @"Export\";
        public static string Wks = Agraf + @"wks\";

        /// <summary>
        /// Rebases the working folders under the user's roaming AppData, in QUATEVIA\AGRAF.
        /// </summary>
        public static void RecalculeRepertoire()
        {
            // GetFolderPath returns no trailing separator, so one is added, and every later folder
            // is appended to it.
            RepTravail = AppData + "\\";
            QUATEVIA = RepTravail + @"QUATEVIA\";
            ATIHAGRAF = RepTravail + @"QUATEVIA\AGRAF";
            Agraf = ATIHAGRAF + @"\";
            // Built from ATIHAGRAF plus a separator, which gives the same value as Agraf + "Svg\".
            Svg = ATIHAGRAF + @"\Svg\";
            Bd = Agraf + @"BD\";
            Export = Agraf + @"Export\";
            Wks = Agraf + @"wks\";
        }

        /// <summary>
        /// Appends a backslash to the argument, and leaves QUATEVIA, ATIHAGRAF and RepSauvegarde as
        /// they were.
        /// </summary>
        public static void RecalculeRepertoire(string monRepTravail)
        {
            RepTravail = monRepTravail;
            Agraf = RepTravail + @"\";
            Svg = Agraf + @"Svg\";
            Bd = Agraf + @"BD\";
            Export = Agraf + @"Export\";
            Wks = Agraf + @"wks\";
        }
        /// <summary>
        /// Svg becomes the backup folder itself rather than a Svg subfolder of the working folder.
        /// </summary>
        public static void RecalculeRepertoire(string monRepTravail, string monRepSauvegarde)
        {
            RepTravail = monRepTravail;
            RepSauvegarde = monRepSauvegarde;
            Agraf = RepTravail + @"\";
            Svg = RepSauvegarde + @"\";
            Bd = Agraf + @"BD\";
            Export = Agraf + @"Export\";
            Wks = Agraf + @"wks\";
        }
    }
    public class Fic
    {
        /// <summary>
        /// Read from Rep.Bd at each use, so it follows RecalculeRepertoire.
        /// </summary>
        public static string bddAGraf { get { return Rep.Bd + @"geprorsa.mdb"; } }
        /// <summary>
        /// Set once from Rep.Demarrage when Fic is first used, so RecalculeRepertoire does not
        /// change it.
        /// </summary>
        public static string allUsers = Rep.Demarrage + @"allusers.par";
        /// <summary>
        /// AppData has no trailing separator, so the literal supplies one.
        /// </summary>
        public static string user = Rep.AppData + @"\user.par";
    }
}
