/*
 * Collects file paths in memory. One construitArchive call then copies them into a scratch folder,
 * zips that folder to ArchiveFilePath and writes an XML description beside the zip. Callers set
 * the properties, add files with ajoutFichier and then build. razArchive empties the list so the
 * object can build another archive. RepertoireTemporaire and ArchiveFilePath must be set before
 * building because both feed Path calls, which throw on null.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace GestionArchivePop
{
    /// <summary>
    /// Archive ePOP: les fichiers ajoutés, zippés dans ArchiveFilePath, et sa description XML
    /// (mêmes chemin et nom, extension .xml) qui porte les paramètres de l'archive et le nom du zip.
    /// </summary>
    public class ePOPArchive
    {
        /// <summary>
        /// Only paths are held here: the files are read when construitArchive runs. Duplicates are
        /// kept, and two paths with the same file name end up as one zip entry, with the later copy
        /// overwriting the earlier one.
        /// </summary>
        private readonly List<string> lstFichiers = new List<string>();

        public string Annee { get; set; }
        public string Finess { get; set; }
        public string Periode { get; set; }
        public string TypeArchive { get; set; }
        public string ApplicationCible { get; set; }
        public string ChampPMSI { get; set; }
        public string Statut { get; set; }
        public string ApplicationGeneratrice { get; set; }
        public string SignatureApplicationGeneratrice { get; set; }
        public string ArchiveID { get; set; }
        public string NbPartiesArchive { get; set; }
        public string NumeroArchive { get; set; }
        public string DatafileName { get; set; }
        public string RepertoireTemporaire { get; set; }
        public string ArchiveFilePath { get; set; }

        public void ajoutFichier(string sFichier)
        {
            lstFichiers.Add(sFichier);
        }

        public void razArchive()
        {
            lstFichiers.Clear();
        }

        /// <summary>
        /// Copie les fichiers ajoutés dans le répertoire temporaire, les zippe dans ArchiveFilePath,
        /// écrit la description XML, puis vide le répertoire temporaire.
        /// </summary>
        public void construitArchive()
        {
            // The scratch folder is named after the zip. For example, RepertoireTemporaire C:\tmp
            // and ArchiveFilePath D:\out\lot1.zip give C:\tmp\lot1.
            string sContenu = Path.Combine(RepertoireTemporaire, Path.GetFileNameWithoutExtension(ArchiveFilePath));
            Directory.CreateDirectory(sContenu);
            try
            {
                foreach (string sFichier in lstFichiers)
                {
                    File.Copy(sFichier, Path.Combine(sContenu, Path.GetFileName(sFichier)), true);
                }
                // ZipFile.CreateFromDirectory throws if the destination file already exists, so
                // any earlier zip is removed first.
                if (File.Exists(ArchiveFilePath))
                {
                    File.Delete(ArchiveFilePath);
                }
                ZipFile.CreateFromDirectory(sContenu, ArchiveFilePath);
            }
            finally
            {
                // This runs even when a copy or the zip fails, so the scratch folder is removed in
                // every case. The exception still propagates, so no XML is written after a
                // failure.
                Directory.Delete(sContenu, true);
            }

            XmlDocument oDoc = new XmlDocument();
            XmlElement oArchive = oDoc.CreateElement("archive");
            oDoc.AppendChild(oArchive);
            // Element names and values, written in this order. The first pair records only the
            // zip's file name, not its folder.
            string[,] asChamps = {
                { "fichier", Path.GetFileName(ArchiveFilePath) }, { "finess", Finess }, { "annee", Annee },
                { "periode", Periode }, { "type", TypeArchive }, { "applicationCible", ApplicationCible },
                { "champPMSI", ChampPMSI }, { "statut", Statut }, { "applicationGeneratrice", ApplicationGeneratrice },
                { "signature", SignatureApplicationGeneratrice }, { "id", ArchiveID }, { "nbParties", NbPartiesArchive },
                { "numero", NumeroArchive }, { "contenu", DatafileName } };
            for (int i = 0; i < asChamps.GetLength(0); i++)
            {
                // A null property becomes an empty element rather than being left out, so all
                // fourteen elements are always present.
                oArchive.AppendChild(oDoc.CreateElement(asChamps[i, 0])).InnerText = asChamps[i, 1] ?? string.Empty;
            }
            // The XML file has the zip's path with .xml, so D:\out\lot1.zip gives D:\out\lot1.xml.
            // An existing file there is overwritten.
            oDoc.Save(Path.ChangeExtension(ArchiveFilePath, ".xml"));
        }
    }
}
