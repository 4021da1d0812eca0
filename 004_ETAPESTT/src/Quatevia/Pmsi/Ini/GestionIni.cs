using System.Windows.Forms;
using Ini;

namespace Quatevia.Pmsi.Ini
{
    /// <summary>
    /// Static helpers over IniFile. The overloads without a section name always use the "CONFIG"
    /// section.
    /// </summary>
    public class GestionIni
    {




        /// <summary>
        /// Ecrire, lire des valeurs equivalentes aux INI (deprecie depuis windows 10) pour
        /// 1) les fichier de param utilisateur
        /// 2) le fichier de param tous utilisateur
        /// 3) le fichier de param utilisés au démarrage par modif
        /// </summary>

        public class Appli
        {

            // Ecriture

            public static void Ecrit(string fichier, string parametre, string valeur)
            {
                // on appele la classe de gestion de fichier Ini
                IniFile MonIniFile = new IniFile(fichier);
                // ecriture du paramètre et de sa valeur
                MonIniFile.IniWriteValue("CONFIG", parametre, valeur);


            }

            /// <summary>
            /// Each call builds a new IniFile on this file before writing.
            /// </summary>
            public static void Ecrit(string fichier, string rubrique, string parametre, string valeur)
            {
                // on appele la classe de gestion de fichier Ini
                IniFile MonIniFile = new IniFile(fichier);
                // ecriture du paramètre et de sa valeur
                MonIniFile.IniWriteValue(rubrique, parametre, valeur);


            }


            // Lecture

            public static string Lit(string fichier, string parametre)
            {
                // on appele la classe de gestion des fichiers .ini
                IniFile MonIniFile = new IniFile(fichier);
                // lecture du paramètre
                return MonIniFile.IniReadValue("CONFIG", parametre);
            }

            /// <summary>
            /// Returns an empty string when the file, section or key is missing, so that case
            /// cannot be told apart from an empty value.
            /// </summary>
            public static string Lit(string fichier, string rubrique, string parametre)
            {
                // on appele la classe de gestion des fichiers .ini
                IniFile MonIniFile = new IniFile(fichier);
                // lecture du paramètre
                return MonIniFile.IniReadValue(rubrique, parametre);
            }
        }
        
    }
}
