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
        /// RepTravail is still null when these initialisers run. Concatenating with null gives only
        /// the literal, so these paths start out relative.
        /// </summary>
        public static string QUATEVIA = RepTravail + @"QUATEVIA\";
        /// <summary>
        /// Computed once when the type is first used. None of the RecalculeRepertoire overloads
        /// change it afterwards.
        /// </summary>
        public static string ATIHAGRAF = RepTravail + @"QUATEVIA\AGRAF";
        public static string Sys = Application.StartupPath + @"\Sys\";
        public static string Fmt = Sys + @"Fmt\";
        public static string Ref = Sys + @"Ref\";
        public static string Doc = Demarrage + @"Doc\";
        public static string SvgAncienneVersion = Demarrage + @"Svg\";
        public static string BdAncienneVersion = Application.StartupPath + @"\";
        public static string Agraf = RepTravail + "REP_AGRAF_PLACEHOLDER";
        public static string Svg = Agraf + @"Svg\";
        public static string Bd = Agraf + @"BD\";
        public static string Export = Agraf + @"Export\";
        public static string Wks = Agraf + @"wks\";

        /// <summary>
        /// Rebases the working folders under the user's roaming AppData. Svg comes from ATIHAGRAF,
        /// so it keeps the value fixed at initialisation.
        /// </summary>
        public static void RecalculeRepertoire()
        {
            RepTravail = AppData + "\\";
            QUATEVIA = RepTravail + @"QUATEVIA\";
            Agraf = ATIHAGRAF + @"\";
            Svg = ATIHAGRAF + @"\Svg\";
            Bd = Agraf + @"BD\";
            Export = Agraf + @"Export\";
            Wks = Agraf + @"wks\";
        }

        /// <summary>
        /// Every derived folder ends with a backslash, which lets callers append file names
        /// directly.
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
        /// Here Svg points at the backup folder instead of a subfolder of the working folder.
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
        /// Read from Rep.Bd only once, when Fic is first used. Calling RecalculeRepertoire after
        /// that leaves this path unchanged.
        /// </summary>
        public static string bddAGraf = Rep.Bd + @"geprorsa.mdb";
        public static string allUsers = Rep.Demarrage + @"allusers.par";
        public static string user = Rep.AppData + @"user.par";
    }
}
