using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

[assembly: InternalsVisibleTo("AGRAF.Tests")]

namespace Quatevia.ePOP3
{
    /// <summary>
    /// Paramètres du client de transmission ePOP : adresse et port de la plateforme, identifiant
    /// et mot de passe e-PMSI.
    /// Une configuration neuve prend les valeurs livrées avec le programme
    /// (config\EPOPClient.config dans le dossier du programme), puis celles que l'utilisateur a
    /// enregistrées (ePOP3\EPOPClient.config dans ses données d'application, LoadFromFile).
    /// </summary>
    public class EPOPClientConfiguration
    {
        private const string NomFichier = "EPOPClient.config";

        private string _serverAddress = string.Empty;
        private int _serverPort;
        private string _epmsiUser = string.Empty;
        private string _epmsiPassword = string.Empty;

        // Fichier de l'utilisateur lu par LoadFromFile et écrit par SaveToFile.
        internal string FichierUtilisateur;

        public EPOPClientConfiguration()
        {
            FichierUtilisateur = Path.Combine(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ePOP3"), NomFichier);

            string fichierProgramme = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config"), NomFichier);
            if (File.Exists(fichierProgramme))
            {
                Lire(fichierProgramme);
            }
            LoadFromFile();
        }

        /// <summary>
        /// Adresse de la plateforme de transmission.
        /// </summary>
        public string ServerAddress
        {
            get { return _serverAddress; }
            set { _serverAddress = value; }
        }

        /// <summary>
        /// Port TCP de la plateforme de transmission.
        /// </summary>
        public int ServerPort
        {
            get { return _serverPort; }
            set { _serverPort = value; }
        }

        public string EpmsiUser
        {
            get { return _epmsiUser; }
            set { _epmsiUser = value; }
        }

        public string EpmsiPassword
        {
            get { return _epmsiPassword; }
            set { _epmsiPassword = value; }
        }

        /// <summary>
        /// Lit les paramètres enregistrés par l'utilisateur ; sans fichier, la configuration
        /// garde ses valeurs.
        /// </summary>
        public void LoadFromFile()
        {
            if (File.Exists(FichierUtilisateur))
            {
                Lire(FichierUtilisateur);
            }
        }

        /// <summary>
        /// Enregistre les paramètres dans le fichier de l'utilisateur.
        /// </summary>
        public void SaveToFile()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FichierUtilisateur));
            XmlWriterSettings reglages = new XmlWriterSettings();
            reglages.Indent = true;
            reglages.Encoding = new System.Text.UTF8Encoding(false);
            using (XmlWriter xw = XmlWriter.Create(FichierUtilisateur, reglages))
            {
                xw.WriteStartElement("EPOPClientConfiguration");
                xw.WriteElementString("ServerAddress", _serverAddress);
                xw.WriteElementString("ServerPort", _serverPort.ToString());
                xw.WriteElementString("EpmsiUser", _epmsiUser);
                xw.WriteElementString("EpmsiPassword", _epmsiPassword);
                xw.WriteEndElement();
            }
        }

        private void Lire(string fichier)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fichier);
            XmlElement racine = doc.DocumentElement;
            _serverAddress = racine["ServerAddress"].InnerText;
            _serverPort = int.Parse(racine["ServerPort"].InnerText);
            _epmsiUser = racine["EpmsiUser"].InnerText;
            _epmsiPassword = racine["EpmsiPassword"].InnerText;
        }
    }
}
