using System;
using configuration;
using commun;
using GestionArchivePop;
using System.IO;

namespace exportation
{
    public class OExportation
    {
        #region prop
        public OConfig OConfCurr { get; set; }
        private GestionArchivePop.ePOPArchive _oEpopArch;
        //les paramètres de génération des export
        private string _Signature, _sSgnDATIM;
        /// <summary>
        /// Three slots: FINESS, year, period, read by the properties below.
        /// </summary>
        private string[] _sParams = new string[]{"","","",};
        private string _sNomDepart = string.Empty;
        private bool _bDialyse = false;
        private string _sFicAExport;

        /// <summary>
        /// valeur du finess d'etablissement
        /// </summary>
        private string sValFiness
        {
            // MajParam replaces this array with the result of Split, so a parameter string with
            // fewer than three dot-separated parts makes these getters throw
            // IndexOutOfRangeException.
            get { return _sParams[0]; }
        }

        /// <summary>
        /// valeur de l'année pour constitution du nom de fichier d'export
        /// </summary>
        private string sValAnnee
        {
            get { return _sParams[1]; }
        }

        /// <summary>
        /// valeur de la période pour constitution du nom de fichier d'export
        /// </summary>
        private string sValPeriode
        {
            get { return _sParams[2]; }
        }

        public string sNomExp
        {
            // Archive path of the treatment: export directory, backslash, then
            // "finess.year.period.zip".
            get { return OConfCurr.sDirExp + @"\"+_sNomDepart+".zip"; }
        }

        private string _sNomFichExport = string.Empty;
        public string sNomFichExport
        {
            get { return _sNomFichExport; }
        }

        public string sSgnAppli
        {
            get { return _Signature; }
            set { _Signature = value; }
        }

        public string sSgnDATIM
        {
            get { return _sSgnDATIM; }
            set { _sSgnDATIM = value; }
        }
        #endregion

        #region constructeurs
        /// <summary>
        /// constructeur par défaut de la classe
        /// </summary>
        public OExportation()
        {
            _Signature = string.Empty;
            _sSgnDATIM = string.Empty;
            _sParams = new string[]{string.Empty,string.Empty,string.Empty};
            _sNomDepart = string.Empty;
            _sNomFichExport = string.Empty;
            _bDialyse = false;
            _oEpopArch = new GestionArchivePop.ePOPArchive();  
        }
        #endregion

        /// <summary>
        /// méthode permettant de mettre à jour les paramètres de l'export
        /// </summary>
        /// <param name="sParametres"></param>
        public void MajParam(string sParametres, bool bDialyse)
        {
            // A null or empty string keeps the previous parameters and base name; only the
            // dialysis flag is updated.
            if (sParametres != string.Empty && sParametres != null)
            {
                _sParams = sParametres.Split('.');
                // With "123456789.2024.03" the base name becomes "123456789.2024.03"; parts beyond
                // the third are ignored.
                _sNomDepart = sValFiness + "." + sValAnnee + "." + sValPeriode;
            }
            _bDialyse = bDialyse;
        }

        /// <summary>
        /// méthode permettant de lancer la constitution du fichier d'export
        /// </summary>
        public void GenereExport(string mode)
        {
            try
            {
                //initialisation des attributs de l'objet
                _oEpopArch.Annee = sValAnnee;
                _oEpopArch.Finess = sValFiness;
                _oEpopArch.Periode = sValPeriode;

                // Mode selects the archive suffix and type: "B" gives a test archive with no
                // suffix, "V" adds "V", "R" adds "R"; any other value (the packages of the
                // treatment, "NORMAL.DIFFUSION.CNT1"...) goes into the name,
                // "finess.year.period.mode.zip", so each package keeps its own archive, and leaves
                // the previous archive type.
                switch (mode)
                {
                    case "B":
                        //on initialise le nom de l'archive (incluant le chemin)
                        _oEpopArch.ArchiveFilePath = OConfCurr.sDirExp + "\\" + _sNomDepart+".zip";
                        // Every mode appends the path followed by ";"; the list grows on every
                        // call and is never reset here.
                        _sNomFichExport = _sNomFichExport + _oEpopArch.ArchiveFilePath+";";
                        _oEpopArch.TypeArchive = "Test";
                        break;
                    case "V":
                        //on initialise le nom de l'archive (incluant le chemin)
                        _oEpopArch.ArchiveFilePath = OConfCurr.sDirExp + "\\" + _sNomDepart+"V.zip";
                        _sNomFichExport += _oEpopArch.ArchiveFilePath+";";
                        _oEpopArch.TypeArchive = "Validation";
                        break;
                    case "R":
                        //on initialise le nom de l'archive (incluant le chemin)
                        _oEpopArch.ArchiveFilePath = OConfCurr.sDirExp + "\\" + _sNomDepart+"R.zip";
                        _sNomFichExport += _oEpopArch.ArchiveFilePath+";";
                        _oEpopArch.TypeArchive = "Réel";
                        break;
                    default:
                        //on initialise le nom de l'archive (incluant le chemin)
                        _oEpopArch.ArchiveFilePath = OConfCurr.sDirExp + @"\" + _sNomDepart + "." + mode + ".zip";
                        _sNomFichExport = _sNomFichExport + _oEpopArch.ArchiveFilePath+";";
                        break;
                }

                //suppression de l'archive si elle existe deja
                if (File.Exists(_oEpopArch.ArchiveFilePath))
                    File.Delete(_oEpopArch.ArchiveFilePath);

                //initialisation des paramètres CEE

                _oEpopArch.ApplicationCible = "ASIP";
                _oEpopArch.ChampPMSI = "PMSI";
                // The status is always "Réel" whatever the mode; only TypeArchive changes.
                _oEpopArch.Statut = "Réel";
                //on renseigne le nom de l'application génératrice
                _oEpopArch.ApplicationGeneratrice = OConfCurr.RenvoiNomLogiciel() + " v" + OConfCurr.RenvoiVersionLogiciel();
                //on initialise les paramètres nécessaires
                //la signature de l'application, la version de celle-ci
                _oEpopArch.SignatureApplicationGeneratrice = sSgnAppli;
                // The archive identifier comes from sSgnDATIM, which stays empty unless a caller
                // sets it before this call.
                _oEpopArch.ArchiveID = sSgnDATIM;
                //on spécifie qu'il ne sera pas fait d'envoi en plusieurs fois 
                //(pas d'autres parties avant ou après, pas de concanténation)
                _oEpopArch.NbPartiesArchive = "1";
                //on spécifie qu'il n'y aura qu'un fichier dans l'archive
                _oEpopArch.NumeroArchive = "1";
                //on renseigne le type de contenu attendu
                _oEpopArch.DatafileName = "PMSI-MCO";

                //on initialise le répertoire temporaire de création de l'archive ePop
                string sRepTemp = OConfCurr.sDirWks + @"\ARCH";
                // The temporary folder under the workspace is created on demand and is not emptied
                // here.
                if (!Directory.Exists(sRepTemp))
                    Directory.CreateDirectory(sRepTemp);
                _oEpopArch.RepertoireTemporaire = sRepTemp;
                //on construit l'archive avec comme répertoire source les repertoires export et
                //ref contenant les fichiers à ajouter à l'archive
                _oEpopArch.construitArchive();
            }
            catch (Exception oErr)
            {
                // Only the message and the inner exception of the original error are kept; its own
                // type and stack trace are dropped.
                throw new OException("Erreur lors de l'exportation : " + Environment.NewLine + oErr.Message, oErr.InnerException);
            }
        }

        /// <summary>
        /// méthode permettant d'ajouter le fichier passé en paramètre
        /// </summary>
        /// <param name="sFichier"></param>
        public void AjoutExport(string sFichier)
        {
            // Files must be added before GenereExport, since construitArchive builds the archive
            // from what has been added.
            _oEpopArch.ajoutFichier(sFichier);
        }

        /// <summary>
        /// méthode permettant de supprimer l'archive crée lors de l'export du ttmt
        /// </summary>
        public void razArchive()
        {
            _oEpopArch.razArchive();
        }
    }
}
