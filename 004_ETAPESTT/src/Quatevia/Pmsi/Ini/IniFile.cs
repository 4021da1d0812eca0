using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Ini
{
    public class IniFile
    {
       

        // Fonction importées de KERNEL32.DLL pour la gestion des fichiers ini
        // Ecriture
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string Section,
        string Key, string Value, string FilePath);

        // Lecture
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string Section,
        string Key, string Default, StringBuilder RetVal,
        int Size, string FilePath);

        /// <summary>
        /// Chemin du fichier Ini propre à chaque instance.
        /// </summary>
        string _cheminFichierIni;




        /// <summary>
        /// Getter et setter pour le chemin du fichier Ini
        /// </summary>
        public string cheminFichierIni
        {
            get { return _cheminFichierIni; }
            set { _cheminFichierIni = value; }
        }




        /// <summary>
        /// A l'appel de la classe IniFile,
        /// on cree ou modifie le chemin du fichier Ini
        /// </summary>
        public IniFile(string chemin)
        {
            cheminFichierIni = chemin;
        }




        /// <summary>
        /// Ecrire une valeur dans un fichier .ini
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value , _cheminFichierIni);
        }




        /// <summary>
        /// Lire une valeur dans un fichier .ini
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            StringBuilder Buffer = new StringBuilder(255);
            // With a size of 255, values longer than 254 characters come back truncated. A missing
            // key gives the "" default.
            GetPrivateProfileString(Section, Key, "", Buffer, 255, _cheminFichierIni);
            return Buffer.ToString();
        }
    }
}
