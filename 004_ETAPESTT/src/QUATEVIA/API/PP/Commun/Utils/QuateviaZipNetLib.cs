using System.IO;
using System.IO.Compression;

namespace QUATEVIA.API.PP.Commun.Utils
{
    /// <summary>
    /// Compression d'un dossier dans un fichier zip.
    /// </summary>
    public class QuateviaZipNetLib
    {
        public string FolderToZip { get; set; }

        public string ZipFileName { get; set; }

        /// <summary>
        /// Zippe le contenu de FolderToZip dans ZipFileName, remplacé s'il existe.
        /// </summary>
        public void ZipFolder()
        {
            if (File.Exists(ZipFileName))
            {
                File.Delete(ZipFileName);
            }
            ZipFile.CreateFromDirectory(FolderToZip, ZipFileName);
        }
    }
}
