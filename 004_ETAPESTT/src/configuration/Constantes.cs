/*
 * Holds only string constants: appSettings keys, path pieces and extensions, file filters for
 * emptying folders, and French messages for failed installation checks. Keeping them here means
 * each text is changed in one place.
 */
namespace configuration
{
    /// <summary>
    /// Noms de dossiers et de fichiers, filtres, clés de configuration et messages de OConfig.
    /// </summary>
    public static class Constantes
    {
        // Clés de l'appSettings
        public const string LogicielAGRAF = "LogicielAGRAF";
        /// <summary>
        /// This is a key name, not a version number; the version is the value stored under this
        /// key.
        /// </summary>
        public const string Version = "Version";

        // Dossiers et fichiers
        public const string sSepFic = "/";
        /// <summary>
        /// This has the same value as sSepFic, so joining with either gives the same path.
        /// </summary>
        public const string sSepExe = "/";
        /// <summary>
        /// This already starts and ends with a slash, unlike sRepTab, sRepRef, sRepFmt and sRepBd,
        /// which hold bare names.
        /// </summary>
        public const string sRepDoc = "/Doc/";
        public const string sExtDoc = ".html";
        /// <summary>
        /// Same text as sFicSGN.
        /// </summary>
        public const string sExtSig = ".sgn";
        public const string sExtBd = ".mdb";
        public const string sRepTab = "Tables";
        public const string sRepRef = "Ref";
        public const string sRepFmt = "Fmt";
        public const string sRepBd = "Bd";

        // Filtres de nettoyage des dossiers; les signatures (sFicSGN) sont toujours gardées
        public const string sToutSaufSGN = "*.*";
        public const string sFiltreFmt = "*.xml";
        /// <summary>
        /// sToutSaufSGN is *.*, which also matches .sgn files, so keeping signatures needs a
        /// separate test against this extension.
        /// </summary>
        public const string sFicSGN = ".sgn";

        // Messages
        public const string sAgraf = "AGRAF";
        public const string sMessAccesDossier = "Le dossier système SysAgraf du répertoire de travail est introuvable.";
        public const string sNoFicDoc = "Le manuel d'utilisation est introuvable.";
        /// <summary>
        /// This and the next message end with a colon and a space, so they read correctly only with
        /// a name or path appended.
        /// </summary>
        public const string sNoFicBdI = "La base de données est introuvable : ";
        public const string sNoFicSig = "Le fichier de signature de l'installation est introuvable : ";
        public const string sCorpsOetRef = "Le dossier des fichiers de référence est introuvable.";
        public const string sNoDossierBd = "Le dossier de la base de données est introuvable.";
        public const string sReprecFmt = "Le dossier des fichiers de format est introuvable.";
        public const string sDossierTableauxDb = "Le dossier des tables est introuvable.";
        /// <summary>
        /// The asterisk here is literal message text shown to the user, not a filter.
        /// </summary>
        public const string sMessAppli = "L'installation est incomplète : fichier système AgrafB*.i absent du dossier SysAgraf.";
        public const string sMessAppliI = "L'installation est incomplète : base de données Agraf.mdb absente.";
        /// <summary>
        /// Ends with a space, so the folder name is expected to be appended directly.
        /// </summary>
        public const string sErrDelDir = "Impossible de vider le dossier ";
        public const string sMessErr = "La signature de l'installation ne correspond pas aux fichiers installés.";
        public const string sMessJustif = "Le traitement et l'envoi sont bloqués : réinstallez le logiciel.";
    }
}
