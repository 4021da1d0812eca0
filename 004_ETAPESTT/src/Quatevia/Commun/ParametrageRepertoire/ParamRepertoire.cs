using System;
using System.IO;
using System.Xml;
using Quatevia.Commun.ParametrageRepertoire.Properties;

namespace Quatevia.Commun.ParametrageRepertoire
{
    /// <summary>
    /// Paramétrage des répertoires de travail et de sauvegarde de l'utilisateur.
    /// </summary>
    public static class ParamRepertoire
    {
        /// <summary>
        /// Copie le contenu de sSource (fichiers et sous-dossiers) dans sCible, créé au besoin;
        /// un dossier source absent ne copie rien.
        /// </summary>
        public static void CopierVersRepertoire(string sSource, string sCible)
        {
            if (!Directory.Exists(sSource))
            {
                return;
            }
            Directory.CreateDirectory(sCible);
            foreach (string sFichier in Directory.GetFiles(sSource))
            {
                File.Copy(sFichier, Path.Combine(sCible, Path.GetFileName(sFichier)), true);
            }
            foreach (string sDossier in Directory.GetDirectories(sSource))
            {
                CopierVersRepertoire(sDossier, Path.Combine(sCible, Path.GetFileName(sDossier)));
            }
        }

        /// <summary>
        /// Enregistre les répertoires de travail et de sauvegarde tels qu'ils sont saisis : la fenêtre
        /// des paramètres compare le répertoire enregistré au répertoire saisi pour savoir s'il a changé.
        /// </summary>
        public static void SaveParamRepertoire(string sRepTravail, string sRepSauvegarde, string sRepArchive)
        {
            Settings.Default.RepertoireTravail = sRepTravail;
            Settings.Default.RepertoireSauvegarde = sRepSauvegarde;
            Settings.Default.Save();
        }

        /// <summary>
        /// Ecrit les répertoires paramétrés dans le fichier sFichier, sous le nom sNom.
        /// </summary>
        public static bool ExporterParametre(string sNom, string sFichier)
        {
            try
            {
                XmlDocument oDoc = new XmlDocument();
                XmlElement oRacine = oDoc.CreateElement("parametres");
                oRacine.SetAttribute("nom", sNom);
                oRacine.AppendChild(oDoc.CreateElement("RepertoireTravail")).InnerText = Settings.Default.RepertoireTravail;
                oRacine.AppendChild(oDoc.CreateElement("RepertoireSauvegarde")).InnerText = Settings.Default.RepertoireSauvegarde;
                oDoc.AppendChild(oRacine);
                oDoc.Save(sFichier);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reprend les répertoires d'un fichier écrit par ExporterParametre, les enregistre, et garde
        /// une copie du fichier dans sDossier.
        /// </summary>
        public static bool ImporterParametre(string sFichier, string sDossier)
        {
            try
            {
                XmlDocument oDoc = new XmlDocument();
                oDoc.Load(sFichier);
                SaveParamRepertoire(oDoc.DocumentElement["RepertoireTravail"].InnerText, oDoc.DocumentElement["RepertoireSauvegarde"].InnerText, "");
                Directory.CreateDirectory(sDossier);
                File.Copy(sFichier, Path.Combine(sDossier, Path.GetFileName(sFichier)), true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
