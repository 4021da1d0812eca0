using System;
using System.IO;
using System.Windows.Forms;
using Quatevia.Pmsi.Ini;

namespace Quatevia.Pmsi.Agraf
{
    /// <summary>
    /// All session state is held in static fields, so there is one state per process, shared by
    /// every form.
    /// </summary>
    public class Moteur
    {

        /// <summary>
        /// public members
        /// </summary>


        static string _repDem = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);        
        static string _repSvg;
        static bool _recupSvg;
        static string _repFormat;
        static string _nomTraitementRac;
        static string _finess;
        static string _annee;
        static string _periode;
        static bool _umValidees;
        static bool _exportPossible;
        static string _ficRssIface;
        static string _signAppli;
        static string _signCNAM;
        static string _signDatim;
        static bool   _OKpourLancement;

        // pour accès ini
        static bool _paramAllUsers;
        /// <summary>
        /// InitialiseRepTravailSvg chooses the INI file by whether it exists, not by these flags.
        /// </summary>
        static bool _paramUser;
        static bool _paramParDefaut;

        /// <summary>
        /// private members
        /// </summary>
        static int _entierTempsCalcule;   // temps calcul des niveaux 2 et 3
        static int _entierTempsCalculeTot; // sum dés temps calculés par l'ensemble des traitements lancés (MAJ/revue de contenu)





        /// <summary>
        /// Getter pour le chemin du répertoire collant temporaire
        /// </summary>
        public static string RepDemarrage
        {
            // Creates the folder on the first read if it is missing, so callers always get a
            // directory that exists.
            get
            {
                if (!Directory.Exists(Rep.Demarrage))
                {
                    Directory.CreateDirectory(Rep.Demarrage);
                }
                return Rep.Demarrage;
            }
        }
        /// <summary>
        /// Getter pour le chemin du répertoire d'export
        /// </summary>
        public static string RepExport
        {
            // Same create-on-read rule as RepDemarrage.
            get
            {
                if (!Directory.Exists(Rep.Export))
                {
                    Directory.CreateDirectory(Rep.Export);
                }
                return Rep.Export;
            }
        }
        /// <summary>
        /// Getter et setter pour le chemin du répertoire de sauvegarde
        /// </summary>
        public static string RepSauvegarde
        {
            get { return _repSvg; }
            set { _repSvg = value; }
        }
        /// <summary>
        /// Getter et setter pour le paramétrage de l'utilisation du répertoire de sauvegarde
        /// </summary>
        public static bool RecupSauvegarde
        {
            get { return _recupSvg; }
            set { _recupSvg = value; }
        }
        /// <summary>
        /// Getter et setter pour le chemin du répertoire des Format RSS
        /// </summary>
        public static string RepFormat
        {
            get { return _repFormat; }
            set { _repFormat = value; }
        }
        /// <summary>
        /// Getter et setter pour le racine des nom du RSS de travail
        /// </summary>
        public static string RacineNomTraitement
        {
            get { return _nomTraitementRac; }
            set { _nomTraitementRac = value; }
        }
        /// <summary>
        /// Getter et setter pour le N° Finess administratif de travail
        /// </summary>
        public static string Finess
        {
            get { return _finess; }
            set { _finess = value; }
        }
        /// <summary>
        /// Getter et setter pour la période de travail (UM validées)
        /// </summary>
        /// 
        public static string Annee
        {
            get { return _annee; }
            set { _annee = value; }
        }
        public static string Periode
        {
            get { return _periode; }
            set { _periode = value; }
        }
        public static bool UmValidees
        {
            get { return _umValidees; }
            set { _umValidees = value; }
        }
        /// <summary>
        /// Getter et setter qui  défini si le traitement est au statut 0
        /// </summary>
        public static bool ExportPossible
        {
            get { return _exportPossible; }
            set { _exportPossible = value; }
        }
        /// <summary>
        /// Getter et setter du fichier Rss ouvert par DOTNET
        /// </summary>
        public static string FicRSSInterface
        {
            get { return _ficRssIface; }
            set { _ficRssIface = value; }
        }
        /// <summary>
        /// Getter et setter pour les signature movica
        /// </summary>
        public static string SignatureApplication
        {
            get { return _signAppli; }
            set { _signAppli = value; }
        }
        public static string SignatureCNAM
        {
            get { return _signCNAM; }
            set { _signCNAM = value; }
        }
        public static string SignatureDatim
        {
            get { return _signDatim; }
            set { _signDatim = value; }
        }
        /// <summary>
        /// Getter et setter pour bouton d'exécution
        /// </summary>
        public static bool OKPourLancement
        {
            get { return _OKpourLancement; }
            set { _OKpourLancement = value; }
        }
        /// <summary>
        /// Getter et setter pour accès  fichier de paramètre 
        /// </summary>
        /// 
        public static bool paramAllUsers
        {
            get { return _paramAllUsers; }
            set { _paramAllUsers = value; }
        }
        public static bool paramUser
        {
            get { return _paramUser; }
            set { _paramUser = value; }
        }
        public static bool paramParDefaut
        {
            get { return _paramParDefaut; }
            set { _paramParDefaut = value; }
        }



        /// getter et setter du temps entier total pour le on réinitialise avant de lancer le traitement        
        public static int EntierTempsCalcule
        {
            get { return _entierTempsCalcule; }
            set { _entierTempsCalcule = value; }            
        }
        public static int EntierTempsCalculeTotal
        {
            get { return _entierTempsCalculeTot; }
            set { _entierTempsCalculeTot = value; }
        }

        /// <summary>
        /// Vérifie que le problème du répertoire de travail a bien été résolu
        /// </summary>
        /// <returns></returns>
        public static bool InitialiseRepTravailSvg()
        {
            // Precedence is the all-users file, then the user file, then the computed default.
            // When the all-users file exists, the user file is never read, even if the all-users
            // file lacks both keys.
            try
            {
                // le problème est résolu 
                // avec récupération des répertoires de la config
                // si elle existe
                // 4) la première en bas de la pile
                if (File.Exists(Fic.allUsers))
                {
                    // A missing REPSAUVEGARDE key gives "", and that empty path is still passed
                    // on.
                    string repSvg = string.Empty;
                    string axeRacine = string.Empty;
                    repSvg = GestionIni.Appli.Lit
                        (Fic.allUsers,
                        "CONFIG",
                        "REPSAUVEGARDE");
                    // on vérifie si les répertoires est a spécifié
                    // ou s'il doit etre calculé sur le user
                    axeRacine = GestionIni.Appli.Lit
                        (Fic.allUsers,
                        "CONFIG",
                        "AXERACINE");
                    // Lit returns "" for both a missing key and an empty value, so both cases take
                    // the overload without an axis.
                    if (axeRacine == string.Empty)
                    {
                        Rep.RecalculeRepertoire(repSvg);
                    }
                    else
                    {
                        Rep.RecalculeRepertoire(repSvg, axeRacine);
                    }

                }
                // 3) il reste au premier plan
                else if (File.Exists(Fic.user))
                {
                    string repSvg = string.Empty;
                    string axeRacine = string.Empty;
                    repSvg = GestionIni.Appli.Lit
                        (Fic.user,
                        "CONFIG",
                         "REPSAUVEGARDE");
                    // on vérifie si les répertoires est a spécifié
                    // ou s'il doit etre calculé sur le user
                    axeRacine = GestionIni.Appli.Lit
                        (Fic.user,
                        "CONFIG",
                        "AXERACINE");
                    if (axeRacine == string.Empty)
                    {
                        Rep.RecalculeRepertoire(repSvg);
                    }
                    else
                    {
                        Rep.RecalculeRepertoire(repSvg, axeRacine);
                    }
                }
                // try sinon 1) et 2)
                else
                {
                    // Neither INI file exists, so the folder is computed with no configured value.
                    Rep.RecalculeRepertoire();
                }
                return true;
            }
            catch (Exception e)
            {
                // With "\n" followed by two NewLines, the exception message appears after blank
                // lines.
                string s = "Le répertoire de sauvegarde n'a pas pu être initialisé.";
                s += "\n";
                s = s + Environment.NewLine + Environment.NewLine + e.Message;
                // Any exception, including one from reading the INI file, ends in this warning
                // box. The caller then gets false rather than the exception.
                MessageBox.Show(s, "Rep. sauvegarde", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }


        }


    }




}
