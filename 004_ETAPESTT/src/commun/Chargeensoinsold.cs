/*
 * Validates care-load records and exports them. Each file of a SIIPS directory, and a survey/PMSI
 * correspondence file, is first normalised by Any2ansi. Each line is then checked, rewritten with
 * error flags and its line number appended, and imported through schema.ini into a table. SQL
 * updates on that table link each record to RSA_ADM and add checks that need the database.
 * TraitChargeEnSoins runs TraiterSIIPS, then GenererFichierErreurExporte, then
 * TraiterFichierCorrespondance, and the line checks share the split fields through _leschampsLus
 * and _nbchampsLus. Each pass writes to the working directory an export of records without
 * blocking errors, its section of a shared synthesis report, and a per-line error CSV.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;
using QUATEVIA.API.PP.UTILS.BD;
using QUATEVIA.API.PP.UTILS;
using System.Globalization;

namespace commun
{
    /// <summary>
    /// Holds the parameters of one run (FINESS, year, period, paths) and the counters of the last
    /// pass. appconfig and sDataConnexion must be set before TraitChargeEnSoins is called.
    /// </summary>
    class Chargeensoinsold
    {
        #region Constantes Publiques

        /// <summary>
        /// Line-length bounds passed to any2ansi for every SIIPS file; how they are applied lies
        /// inside Any2ansi.
        /// </summary>
        private const int LG_MIN_SIIPS = 0;
        private const int LG_MAX_SIIPS = 150;

        private const int LG_MIN_CORRESP = 0;
        private const int LG_MAX_CORRESP = 150;

        /// <summary>
        /// Number of data fields a SIIPS line must have: lines are padded or cut to it,
        /// ControleVariablesComplementaires checks up to index NB_CHAMPS_SIIPS-1, and the export
        /// writes this many fields per record.
        /// </summary>
        public const int NB_CHAMPS_SIIPS = 21;
        /// <summary>
        /// Fields a correspondence line must have, declared in schema.ini as NUMADM, NUMRSS and
        /// NUMSEQENQ.
        /// </summary>
        public const int NB_CHAMPS_CORRESP = 3;
        #endregion

        #region Enumerations Publiques

        /// <summary>
        /// Enumeration des erreurs détectées dans les fichiers SIIPS
        /// </summary>
        public enum erreursSIIPS
        {
            /// <summary>
            /// Codes 1 to 8 are listed in the synthesis report as blocking errors; a record with
            /// any of them is left out of siips_exp.txt.
            /// </summary>
            ERRSIIPS_NBCHAMPS = 1,
            ERRSIIPS_FORMATDATES = 2,
            ERRSIIPS_DATENTSUPDATESOR = 3,
            ERRSIIPS_PRESNUMADMNUMRSS = 4,
            ERRSIIPS_ERR_RATTACHMENTIMPOS = 5,
            ERRSIIPS_ERR_DATEENTSTRICTINFPMSI = 6,
            ERRSIIPS_ERR_DATESORSTRICTSUPPMSI = 7,
            ERRSIIPS_ERR_FINESSERRONE = 8,
            /// <summary>
            /// Codes 20 to 24 are listed as non-blocking: the record is still exported, and
            /// GenererFichierErreurExporte repeats the code once for each flagged record of its
            /// RSA.
            /// </summary>
            ERRSIIPS_ABSUS = 20,
            ERRSIIPS_VALINDIC = 21,
            ERRSIIPS_VALVARCOMPL = 22,
            ERRSIIPS_SEQUENCEMENT = 23,
            ERRSIIPS_NBJOURSPMSI = 24,
        }

        /// <summary>
        /// Enumeration des erreurs détectées dans les fichiers de correspondance
        /// </summary>
        public enum erreursCORRESP
        {
            /// <summary>
            /// All five correspondence codes are reported as blocking; any one of them keeps the
            /// record out of correspondance_exp.txt.
            /// </summary>
            ERRCORRESP_NBCHAMPS = 41,
            ERRCORRESP_PRESNUMADMNUMRSS = 42,
            ERRCORRESP_ERR_RATTACHMENTIMPOS = 43,
            ERRCORRESP_ERR_RATTACHMENTMULTIPLE = 44,
            ERRCORRESP_ERR_NUMENQMULTRSS = 45,
        }

        #endregion

        #region Données membres privées

        /// <summary>
        /// Supplies sDirWks, the working directory where every intermediate file, schema.ini,
        /// export and report is written; it is dereferenced without a check, so it must be set
        /// before TraitChargeEnSoins.
        /// </summary>
        private configuration.OConfig _appconfig;
        /// <summary>
        /// Fields of the line being checked, as split on ';' before any padding or cutting.
        /// ControleIndicSiips and ControleVariablesComplementaires read this array and _nbchampsLus
        /// instead of taking parameters, so they give a meaningful result only right after the
        /// split in the reading loop.
        /// </summary>
        private string[] _leschampsLus;
        private int _nbchampsLus;

        /// <summary>
        /// Exported and total record counts of the last pass, used as numerator and denominator of
        /// the report percentages.
        /// </summary>
        private int _nbsiips_exportes;
        private int _nbtotenregsiipslus;
        private int _nbcorresp_exportes;
        private int _nbtotenregcorresplus;

        #endregion

        #region Propriétés Publiques

        /// <summary>
        /// Propriété Application configuration retourne la config de l'application
        /// </summary>
        /// <param name="value"></param>
        public configuration.OConfig appconfig
        {
            set { _appconfig = value; }
            get { return _appconfig; }
        }

        /// <summary>
        /// Propriété sDataConnexion qui retourne ou met à jour le chemin d'accés de la base de donnée
        /// et utilisé pour la connexion à la BD
        /// </summary>
        /// <param name="value"></param>
        public string sDataConnexion
        {
            // Write-only; the same string goes to BDLib and to every OleDbConnection, so it must
            // be an OLE DB connection string to the database that also holds RSA_ADM.
            set { _sDataConnexion = value; }
        }

        #endregion

        #region Variables privées

        private string _sDataConnexion  = string.Empty;
        private string _ligneSiipsLue = string.Empty;
        /// <summary>
        /// Names of the SIIPS files in sorted order; the name at index k belongs to the rows
        /// imported with IDFICHIER k+1, which the detail report uses to print the file name.
        /// </summary>
        private ArrayList _lesNomsDeFichiers = new ArrayList();
 
        private string _ligneCorrespLue = string.Empty;

        // Culture française pour le formatage des dates
        CultureInfo enFR = new CultureInfo("fr-FR");

        /// <summary>
        /// Placeholders overwritten by TraitChargeEnSoins. numfiness is compared with each SIIPS
        /// FINESS and written to the correspondence export, while annee and periode are left-padded
        /// with zeros on every output line.
        /// </summary>
        public string numfiness="999999999";
        public string annee="9999";
        public string periode="99";
        /// <summary>
        /// Directory read by TraiterSIIPS; TraitChargeEnSoins sets it only after checking that the
        /// directory exists.
        /// </summary>
        public string RepSIIPS=string.Empty;
        /// <summary>
        /// Path of the last correspondence file handed to TraiterFichierCorrespondance.
        /// </summary>
        public string FichierCorrespondance=string.Empty;
        
        #endregion

        #region Méthodes publiques

        /// <summary>
        /// Constructeur vide
        /// </summary>
        public Chargeensoinsold()
        {
        }

        /// <summary>
        /// Méthode TraitChargeEnSoins
        ///  Le paramètre sParam est formé de 3 composants séparés par des points (N°FINESS .ANNEE (4 posit: côté gauche complété par des 0 le cas échéant).PERIODE de transmission (2 posit, côté gauche complété par des 0 le cas échéant)
        /// </summary>
        /// <param name="sParam"></param>
        public void TraitChargeEnSoins(string sParam, string sRepSiips, string sFicCorrespEnqPMSI)
        {
            // Example: "123456789.21.3" gives numfiness "123456789", annee "21" and periode "3".
            // Padding to four and two digits happens only at output, giving "0021" and "03". Parts
            // after the third are ignored, and fewer than three parts make the indexing below
            // throw IndexOutOfRangeException.
            string[] lesparams;

            lesparams = sParam.Split(new char[] { '.' });

            numfiness = lesparams[0];
            annee = lesparams[1];
            periode = lesparams[2];

            // An empty path or a missing directory skips the SIIPS pass, and with it the SIIPS
            // report and exports.
            if (sRepSiips != string.Empty)
            {
                if (Directory.Exists(sRepSiips))
                {
                    // RepSIIPS must be set before the call, because TraiterSIIPS reads the
                    // directory from it instead of taking a parameter.
                    RepSIIPS = sRepSiips;
                    TraiterSIIPS();
                    // Reads SIIPS_EXP as rebuilt by TraiterSIIPS, so it must follow it; with no
                    // file in the directory TraiterSIIPS rebuilds nothing, and nothing is read.
                    if (Directory.GetFiles(sRepSiips).Length != 0)
                        GenererFichierErreurExporte();
                }
            }
            // The correspondence pass comes last because it appends its section to
            // siips.synth.log.txt, which TraiterSIIPS recreates from scratch; in the other order
            // the SIIPS pass would erase the correspondence section.
            if (sFicCorrespEnqPMSI != string.Empty)
            {
                if (File.Exists(sFicCorrespEnqPMSI))
                {
                    FichierCorrespondance = sFicCorrespEnqPMSI;
                    TraiterFichierCorrespondance(sFicCorrespEnqPMSI);
                }
            }
        }
        #endregion

        #region Méthodes privées

        /// <summary>
        /// Méthode TraiterSIIPS
        /// </summary>
        private void TraiterSIIPS()
        {
            // SIIPS_EXP is rebuilt on every call. Then, file by file, the input is converted by
            // any2ansi, each line gets flag columns and its line number, and the result is
            // imported and copied into SIIPS_EXP with its file index. After all files, SQL flags
            // FINESS, linking and date-range errors, and an in-memory pass flags sequencing and
            // day-count errors. The export, the synthesis report and the detail CSV are then
            // written in that order.
            DirectoryInfo hdSource=null;
            FileInfo[] files = null;
            Any2ansi _oAnySIIPS = null;
            StreamWriter rapportsynthliste = null;
            StreamWriter rapportdetailliste = null;
            StreamWriter exportsiipstxtliste = null;
            StreamReader srdestination=null;
            StreamWriter swSiipsDest=null;

            // _nbfichiersiips is incremented before it is used as IDFICHIER, so file indices start
            // at 1.
            int _lenumligne=0;
            int _codeerreur = 0;
            int _nbfichiersiips=0;

           

            try
            {
                string repTravail;
                long _nbanyerr;
                long _nblignesdansfic;
                long _nbignores;

                repTravail = _appconfig.sDirWks;

                hdSource = new DirectoryInfo(RepSIIPS); // Creation du repertoir hd
                // Every file in the directory is taken, whatever its extension.
                files = hdSource.GetFiles("*.*"); //Source

                // An empty directory returns before SIIPS_EXP is dropped, leaving the table from
                // any earlier run as it was.
                if (files.GetLength(0) == 0)
                {
                    return;
                }

                // Sorting by name fixes the processing order, hence the IDFICHIER of each file and
                // the order of the detail report.
                Array.Sort(files,
                     delegate(FileInfo x, FileInfo y) { return x.Name.CompareTo(y.Name); }
                );

                _oAnySIIPS = new Any2ansi();

                BDLib oBD = new BDLib(_sDataConnexion);
                {
                    // The ERR_ columns are nullable and carry three states. The line checks store
                    // 0 or 1, or nothing when a check cannot run. The SQL checks set 1, or 0 on a
                    // successful link, and leave NULL otherwise. That is why the later filters mix
                    // =0 and IS NULL.
                    oBD.doREQ_ACT("DROP TABLE SIIPS_EXP");
                    oBD.doREQ_ACT("CREATE TABLE SIIPS_EXP"
                        + " (IDSIIPS COUNTER"
                        +",NUMLIGNE INTEGER"
                        + ",IDFICHIER INTEGER"
                        + ",FINESS TEXT(9)"
                        + ",US TEXT(20)"
                        + ",NUMRSS TEXT(20)"
                        + ",NUMADM TEXT(20)"
                        + ", NUMRSA LONG"
                        + ",DATEENTUM TEXT(10)"
                        + ",DATESORUM TEXT(10)"
                        + ",NBJOURS_US INTEGER"
                        + ",CHGTOTSOINBASE INTEGER"
                        + ",CHGTOTSOINTECH INTEGER"
                        + ",CHGTOTSOINEDREL INTEGER"
                        + ",INCAPSOINSHYG INTEGER"
                        + ",ATTINTEGPEAU INTEGER"
                        + ",ALTELIMURFEC INTEGER"
                        + ",ALTMOBPHY INTEGER"
                        + ",INCAPPARTOTALIM INTEGER"
                        + ",ISOLEMSOCIAL INTEGER"
                        + ",ALTOPERPENSEE INTEGER"
                        + ",PERTESPOIR INTEGER"
                        + ",ANXIETEPEUR INTEGER"
                        + ",MANQUECONNAISS INTEGER"
                        + ",COMPLICPOSTOP INTEGER"
                        + ",DOULEUR INTEGER"
                        + ",ERR_NBCHAMPS INTEGER"
                        + ",ERR_FORMATDATES INTEGER"
                        + ",ERR_DATENTSUPDATESOR INTEGER"
                        + ",ERR_PRESNUMADMNUMRSS INTEGER"
                        + ",ERR_CODEUNITESOINSABS INTEGER"
                        + ",ERR_INDICSIIPSVALERRON INTEGER"
                        + ",ERR_VARCOMPLVALERRON INTEGER"
                        + ",ERR_FINESSERRONNE INTEGER"
                        + ",ERR_RATTACHMENTIMPOS INTEGER"
                        + ",ERR_DATEENTSTRICTINFPMSI INTEGER"
                        + ",ERR_DATESORSTRICTSUPPMSI INTEGER"
                        + ",ERR_SEQUENCEMENT INTEGER"
                        + ",ERR_NBJOURSSIIPSSUPNBJOURSPMSI INTEGER"
                        + ")");


                    // Must be written before the first import: schema.ini in the working directory
                    // declares the columns of siips.txt, and those column names are the ones the
                    // INSERT below selects from SIIPS_IMP.
                    CreerSchemaImportationSIIPS();

                    _lesNomsDeFichiers.Clear();

                    // Each file is fully converted, checked, imported and copied before the next
                    // one starts; siips_ansi.txt and siips.txt are overwritten for each file.
                    foreach (FileInfo file in files)
                    {
                        _lesNomsDeFichiers.Insert(_nbfichiersiips, file.Name);

                        _nbfichiersiips++;

                        _nblignesdansfic = 0;
                        _nbanyerr = 0;
                        _nbignores = 0;

                        // any2ansi writes the converted copy to siips_ansi.txt with a log beside
                        // it. Through the ref arguments it returns the line count and how many
                        // lines it ignored or found in error. A non-zero return code aborts the
                        // whole pass.
                        _codeerreur = _oAnySIIPS.any2ansi(file.FullName, repTravail + "\\siips_ansi.txt", repTravail + "\\siips_ansi.log.txt", true, LG_MIN_SIIPS, LG_MAX_SIIPS, ref _nblignesdansfic, ref _nbignores, ref _nbanyerr);

                        if (_codeerreur != 0)
                        {

                            throw new OException(" Problème de lecture du fichier SIIPS : " + file.Name);
                        }

                        // When the error and ignored counts returned by any2ansi add up to the
                        // number of lines, nothing usable remains and the whole file is rejected.
                        if (_nbanyerr + _nbignores == _nblignesdansfic)
                        {
                            throw new OException(" Problème de lecture du fichier SIIPS : " + file.Name);
                        }


                        // Ajout en fin de ligne des deux derniers champs servant aux ecritures des messages d'erreurs dans la foulée : NUMLigne et Code erreur

                        srdestination = new StreamReader(repTravail + "\\siips_ansi.txt", System.Text.Encoding.Default);
                        // Encoding.Default matches the CharacterSet=ANSI declared for siips.txt in
                        // schema.ini.
                        swSiipsDest = new StreamWriter(repTravail + "\\siips.txt", false, System.Text.Encoding.Default);

                        _ligneSiipsLue = string.Empty;
                        _nbchampsLus = 0;

                        // Restarts at 1 for each file, so NUMLIGNE is a line number within its own
                        // file and IDFICHIER is needed to tell files apart.
                        _lenumligne = 0;

                        while ((_ligneSiipsLue = srdestination.ReadLine()) != null)
                        {
                            _lenumligne++;

                            // Empty lines are skipped but still counted in _lenumligne.
                            if (_ligneSiipsLue.Length != 0)
                            {
                                //----------------------------------------------------------
                                // Controle du nombre de champs
                                //----------------------------------------------------------
                                _leschampsLus = _ligneSiipsLue.Split(new char[] { ';' });

                                // The columns appended below follow schema.ini col22 to col30:
                                // ERR_NBCHAMPS, ERR_FORMATDATES, ERR_DATENTSUPDATESOR, NBJOURS_US,
                                // ERR_PRESNUMADMNUMRSS, ERR_CODEUNITESOINSABS,
                                // ERR_INDICSIIPSVALERRON, ERR_VARCOMPLVALERRON, NUMLIGNE. A check
                                // that cannot run still appends an empty field, so every later
                                // column keeps its position.
                                _nbchampsLus = _leschampsLus.GetLength(0);
                                if (_nbchampsLus < NB_CHAMPS_SIIPS)
                                {
                                    // A short line is padded to 21 fields, because ";".PadRight(w)
                                    // yields max(1, w) semicolons. With 18 fields, w=3 gives ";;;"
                                    // and three empty fields, then ";1" sets ERR_NBCHAMPS. A line
                                    // with no ';' is one field and receives 20 semicolons.
                                    _ligneSiipsLue = _ligneSiipsLue + ";".PadRight(NB_CHAMPS_SIIPS - _nbchampsLus, ';');
                                    _ligneSiipsLue = _ligneSiipsLue + ";";
                                    _ligneSiipsLue = _ligneSiipsLue + "1";
                                }
                                else
                                {
                                    if (_nbchampsLus > NB_CHAMPS_SIIPS)
                                    {
                                        // Desassemblage de la ligne en fonction du nombre de champs autorisé
                                        string sDesassembleur = string.Empty;

                                        // A long line keeps only its first 21 fields, so the
                                        // appended columns still start at col22 and the surplus
                                        // values are dropped; a line of 23 fields is cut after the
                                        // 21st.
                                        for (int iD = 0; iD < NB_CHAMPS_SIIPS-1; iD++)
                                            sDesassembleur += _leschampsLus[iD] + ";";

                                        sDesassembleur += _leschampsLus[NB_CHAMPS_SIIPS-1];

                                        _ligneSiipsLue = sDesassembleur;
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "1";
                                    }
                                    else
                                    {
                                        // Exactly 21 fields: the line is kept as read and
                                        // ERR_NBCHAMPS is 0.
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "0";
                                    }

                                }


                                //----------------------------------------------------------
                                // Controle des formats de date
                                //----------------------------------------------------------

                                DateTime firstdate = DateTime.Today;
                                DateTime seconddate = DateTime.Today;

                                // Set only when both dates parse, so the ordering check never
                                // compares the DateTime.Today defaults.
                                bool indicadatevalide = false;

                                // Indices 4 and 5 are the unit entry and exit dates. The test uses
                                // the unsplit count, so on a short line a missing date leaves
                                // ERR_FORMATDATES empty rather than 1. With exactly 5 fields and a
                                // valid entry date, the flag is also left empty.
                                if (_nbchampsLus >= 5)
                                {
                                    // TryParseExact with "dd/MM/yyyy" needs two-digit day and
                                    // month, so "05/03" passes and "5/3" does not. The '/' in the
                                    // format is the culture's date separator, which is '/' for
                                    // enFR.
                                    if (DateTime.TryParseExact(_leschampsLus[4], "dd/MM/yyyy", enFR, DateTimeStyles.None, out firstdate)==false)
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "1";
                                    }
                                    else
                                    {
                                        if (_nbchampsLus >= 6)
                                        {
                                            if (DateTime.TryParseExact(_leschampsLus[5], "dd/MM/yyyy", enFR, DateTimeStyles.None, out seconddate) == false)
                                            {
                                                _ligneSiipsLue = _ligneSiipsLue + ";";
                                                _ligneSiipsLue = _ligneSiipsLue + "1";
                                            }
                                            else
                                            {
                                                _ligneSiipsLue = _ligneSiipsLue + ";";
                                                _ligneSiipsLue = _ligneSiipsLue + "0";
                                                indicadatevalide = true;
                                            }
                                        }
                                        else
                                        {
                                            _ligneSiipsLue = _ligneSiipsLue + ";";
                                        }
                                    }
                                }
                                else
                                {
                                    _ligneSiipsLue = _ligneSiipsLue + ";";
                                }

                                //----------------------------------------------------------
                                // Controle de la cohérence entre les dates  Attention le contrôle ne porte que sur les dates de séjour exprimés avec le caractère "/"
                                // ce programme s'exécute après l'API 
                                //----------------------------------------------------------

                                if (indicadatevalide == false)
                                {
                                    // Without two valid dates, both ERR_DATENTSUPDATESOR and
                                    // NBJOURS_US are left empty and import as NULL.
                                    _ligneSiipsLue = _ligneSiipsLue + ";";
                                    _ligneSiipsLue = _ligneSiipsLue + ";";
                                }
                                else
                                {
                                    // An entry after the exit sets the flag and leaves NBJOURS_US
                                    // empty; equal dates pass with 0 days.
                                    if (firstdate.CompareTo(seconddate) > 0)
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "1";
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                    }
                                    else
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "0";
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        // Days are the plain difference, so an entry of 01/03 and
                                        // an exit of 05/03 in the same year give 4. The day-count
                                        // check later sums this value per RSA.
                                        TimeSpan dureeUm = seconddate - firstdate;

                                        _ligneSiipsLue = _ligneSiipsLue + ((int)dureeUm.TotalDays);

                                    }
                                }

                                // -----------------------------------------------------------------------
                                // Controle de rattachement des NUMRSS/NUMADM vidés (présence des 2 requis)
                                // -----------------------------------------------------------------------

                                if (_nbchampsLus >= 3)
                                {
                                    // Index 2 is NUMRSS and index 3 NUMADM. One non-empty number
                                    // is enough for 0, and the flag is 1 only when both are empty.
                                    // With an empty NUMRSS and fewer than 4 fields, the flag stays
                                    // empty.
                                    if (_leschampsLus[2]!="")
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "0";
                                    }
                                    else
                                    {
                                        if (_nbchampsLus >= 4)
                                        {
                                            if (_leschampsLus[3] != "")
                                            {
                                                _ligneSiipsLue = _ligneSiipsLue + ";";
                                                _ligneSiipsLue = _ligneSiipsLue + "0";
                                            }
                                            else
                                            {
                                                _ligneSiipsLue = _ligneSiipsLue + ";";
                                                _ligneSiipsLue = _ligneSiipsLue + "1";
                                            }
                                        }
                                        else
                                        {
                                            _ligneSiipsLue = _ligneSiipsLue + ";";
                                        }
                                    }
                                }
                                else
                                {
                                    _ligneSiipsLue = _ligneSiipsLue + ";";
                                }

                                // -----------------------------------------------------------------------
                                // Controle de présence du code d'unité de soins
                                // -----------------------------------------------------------------------

                                if (_nbchampsLus >= 2)
                                {
                                    // Index 1 is the care unit code US: an empty code flags 1, and
                                    // a missing field leaves the flag empty.
                                    if (_leschampsLus[1] != "")
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "0";
                                    }
                                    else
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "1";
                                    }
                                }
                                else
                                {
                                    _ligneSiipsLue = _ligneSiipsLue + ";";
                                }

                                //----------------------------------------------------------
                                // Controle des indicateurs SIIPS (sur 7/8/9)
                                //----------------------------------------------------------

                                int valtest;

                                // Works on the shared split fields of this line: -1 (a field
                                // missing) appends an empty flag, while 0 and 1 are written as
                                // returned.
                                valtest = ControleIndicSiips();

                                if (valtest == -1)
                                {
                                    _ligneSiipsLue = _ligneSiipsLue + ";";
                                }
                                else
                                {
                                    if (valtest == 0)
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "0";
                                    }
                                    else
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "1";
                                    }
                                }

                                //----------------------------------------------------------
                                // Controle des variables complémentaires (sur 10/11/12/13/14/15/16/17/18/19/20/21)
                                //----------------------------------------------------------

                                valtest = ControleVariablesComplementaires();

                                // Same mapping of -1, 0 and 1 as for the indicators above.
                                if (valtest==-1)
                                {
                                    _ligneSiipsLue = _ligneSiipsLue + ";";
                                }
                                else
                                {
                                    if (valtest==0)
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "0";
                                    }
                                    else
                                    {
                                        _ligneSiipsLue = _ligneSiipsLue + ";";
                                        _ligneSiipsLue = _ligneSiipsLue + "1";
                                    }
                                }

                                //----------------------------------------------------------
                                // Ajout du numéro de ligne au fichier SIIPS (ajouté en fin de ligne)
                                //----------------------------------------------------------
                                _ligneSiipsLue = _ligneSiipsLue + ";" + _lenumligne.ToString();
                                //----------------------------------------------------------


                                swSiipsDest.WriteLine(_ligneSiipsLue);

                            }
                        }
                        // Both files are closed before the import so siips.txt is completely
                        // written when ImporterFichier reads it; the next file reopens them.
                        swSiipsDest.Close();
                        srdestination.Close();

                        try
                        {
                            // Loads siips.txt into SIIPS_IMP with the column layout of schema.ini;
                            // a failure is rethrown with the file name.
                            oBD.ImporterFichier(repTravail + "\\siips.txt", "SIIPS_IMP", 1);
                        }
                        catch (Exception oEx)
                        {
                            throw new OException("Problème lors de l'importation dans la base du fichiers SIIPS " +file.Name,oEx);
                        }
        

                        // Copies this file's rows into SIIPS_EXP with IDFICHIER set to the file's
                        // 1-based position; NUMRSA and the database flags start NULL. After the
                        // loop, a FINESS other than numfiness sets ERR_FINESSERRONNE. A record is
                        // then linked by trimmed NUMRSS with flag 0; failing that, it gets flag 1
                        // when its NUMADM matches no RSA_ADM stay or several; failing that, it is
                        // linked by trimmed NUMADM with NUMRSS replaced. Rows with a FINESS error
                        // stay unlinked.
                        oBD.doREQ_ACT("INSERT INTO SIIPS_EXP"
                            + " SELECT NUMLIGNE,"
                            + _nbfichiersiips.ToString() + " AS IDFICHIER,"
                            + "FINESS,US,NUMRSS,NUMADM,NULL AS NUMRSA,DATEENTUM,DATESORUM,NBJOURS_US," +
                            "CHGTOTSOINBASE,CHGTOTSOINTECH,CHGTOTSOINEDREL,INCAPSOINSHYG,ATTINTEGPEAU,ALTELIMURFEC,ALTMOBPHY,INCAPPARTOTALIM,ISOLEMSOCIAL,ALTOPERPENSEE,PERTESPOIR,ANXIETEPEUR,MANQUECONNAISS,COMPLICPOSTOP,DOULEUR " +
                            ",ERR_NBCHAMPS,ERR_FORMATDATES,ERR_DATENTSUPDATESOR,ERR_PRESNUMADMNUMRSS,ERR_CODEUNITESOINSABS,ERR_INDICSIIPSVALERRON,ERR_VARCOMPLVALERRON,NULL AS ERR_FINESSERRONNE,NULL AS ERR_RATTACHMENTIMPOS,NULL AS ERR_DATEENTSTRICTINFPMSI,NULL AS ERR_DATESORSTRICTSUPPMSI,NULL AS ERR_SEQUENCEMENT,NULL AS ERR_NBJOURSSIIPSSUPNBJOURSPMSI FROM "
                            + "SIIPS_IMP ");
                    }

                    // Controles supplémentaires liés aux concaténations de fichiers ou des aggrégations de séjour
                    // Controle du N° FINESS

                    oBD.doREQ_ACT("UPDATE SIIPS_EXP"
                        + " SET ERR_FINESSERRONNE=1 WHERE FINESS IS NULL OR FINESS<>'" + numfiness + "'");

                    // Controle de RSA en erreur de rattachement

                    oBD.doREQ_ACT("UPDATE SIIPS_EXP,RSA_ADM SET "
                        + "SIIPS_EXP.NUMRSA=RSA_ADM.NORSA,SIIPS_EXP.ERR_RATTACHMENTIMPOS=0"
                        + " WHERE (ERR_FINESSERRONNE IS NULL) AND (TRIM(RSA_ADM.NORSS)=TRIM("
                        + "SIIPS_EXP.NUMRSS))");

                    // Condition supplémentaire sur la base : n° du séjour absent
                    oBD.doREQ_ACT("UPDATE SIIPS_EXP"
                        + " SET SIIPS_EXP.ERR_RATTACHMENTIMPOS=1"
                        + " WHERE (ERR_FINESSERRONNE IS NULL) AND (SIIPS_EXP.ERR_RATTACHMENTIMPOS IS NULL)"
                        + " AND IDSIIPS IN(SELECT IDSIIPS FROM SIIPS_EXP S" +
                        " LEFT JOIN RSA_ADM R ON S.NUMADM = R.ADMNOSEJ WHERE R.ADMNOSEJ IS NULL)");

                    // Controle de RSA en erreur de rattachement suite à doublon potentiel sur le niveau majeur

                    oBD.doREQ_ACT("UPDATE SIIPS_EXP"
                        + " SET SIIPS_EXP.ERR_RATTACHMENTIMPOS=1"
                        + " WHERE (ERR_FINESSERRONNE IS NULL) AND (SIIPS_EXP.ERR_RATTACHMENTIMPOS IS NULL)"
                        + " AND IDSIIPS IN(SELECT IDSIIPS FROM SIIPS_EXP S" +
                        " INNER JOIN RSA_ADM R ON S.NUMADM = R.ADMNOSEJ" +
                        " GROUP BY S.IDSIIPS HAVING COUNT(*)>1)");

                    // Controle de RSA en erreur de rattachement
                    oBD.doREQ_ACT("UPDATE SIIPS_EXP,RSA_ADM SET "
                        + "SIIPS_EXP.NUMRSA=RSA_ADM.NORSA,SIIPS_EXP.NUMRSS=RSA_ADM.NORSS,SIIPS_EXP.ERR_RATTACHMENTIMPOS=0"
                        + " WHERE (ERR_FINESSERRONNE IS NULL) AND (SIIPS_EXP.ERR_RATTACHMENTIMPOS IS NULL)"
                        + " AND (TRIM(RSA_ADM.ADMNOSEJ)=TRIM("
                        + "SIIPS_EXP.NUMADM))");

                    // Controle de date d'entrée dans l'US antérieure à la date d'entrée dans le séjour
                    // Acces direct en base avec conversion en date machines dans les tables connexes

                    oBD.doREQ_ACT("UPDATE SIIPS_EXP,RSA_ADM SET "
                        + "SIIPS_EXP.ERR_DATEENTSTRICTINFPMSI=1 WHERE "

                        + "SIIPS_EXP.NUMRSA IS NOT NULL AND "
                        + "SIIPS_EXP.NUMRSA=RSA_ADM.NORSA AND ERR_FORMATDATES=0 AND (CVDate(SIIPS_EXP."
                        + "DATEENTUM)<CVDate(RSA_ADM.DATENT))");

                    // Controle de date de sortie du séjour antérieure à la date de sortie de l'US

                    oBD.doREQ_ACT("UPDATE SIIPS_EXP,RSA_ADM SET "
                        + "SIIPS_EXP.ERR_DATESORSTRICTSUPPMSI=1 WHERE "
                        + "SIIPS_EXP.NUMRSA IS NOT NULL AND "
                        + "SIIPS_EXP.NUMRSA=RSA_ADM.NORSA AND ERR_FORMATDATES=0 AND (CVDate(SIIPS_EXP."
                        + "DATESORUM)>CVDate(RSA_ADM.DATSOR))");

                    // Boucle permettant de calculer les séquencements en terme de date d'entrée/sortie et d'identifier les nombres de jours SIIPS supérieurs aux nombres de jours PMSI

                    // Recherche des enregistrements déclarés valides parmi les données SIIPS

                    OleDbConnection cnx = null;
                    // Before this point the two date-range updates have flagged linked records
                    // whose unit entry precedes the stay entry, or whose unit exit follows the
                    // stay exit, after CVDate conversion. Records with ERR_FORMATDATES other than
                    // 0 are left out of both updates.
                    OleDbCommand cmd = null;
                    OleDbDataReader dr = null;
                    OleDbDataAdapter adapter = null;

                    // Only linked records with both dates valid are loaded, ordered by NUMRSA then
                    // unit entry and exit. The rows of one RSA are thus adjacent and in
                    // chronological order, which the control-break loop below depends on.
                    String sSqlSiips = "SELECT * FROM SIIPS_EXP"
                                    + " WHERE SIIPS_EXP.NUMRSA IS NOT NULL AND ERR_FORMATDATES=0"
                                    + " ORDER BY NUMRSA,CVDate(DATEENTUM),CVDate(DATESORUM)";

                    try
                    {
                        try
                        {
                            // Fill opens and closes the connection itself; the DataSet keeps track
                            // of row changes so that Update later sends back only the modified
                            // rows.
                            cnx = new OleDbConnection(_sDataConnexion);
                            adapter = new OleDbDataAdapter(sSqlSiips, cnx);

                            // Update runs this command for each modified row, taking the values
                            // from the row's columns named in the Add calls. OleDb parameters are
                            // positional, so the Add order must follow the order of the ? markers.
                            adapter.UpdateCommand = new OleDbCommand("UPDATE SIIPS_EXP SET "
                                + "ERR_SEQUENCEMENT = ?, "
                                + "ERR_NBJOURSSIIPSSUPNBJOURSPMSI = ? "
                                + "WHERE IDSIIPS = ?"
                                , cnx);
                            adapter.UpdateCommand.Parameters.Add("ERR_SEQUENCEMENT", OleDbType.Integer, 0, "ERR_SEQUENCEMENT");
                            adapter.UpdateCommand.Parameters.Add("ERR_NBJOURSSIIPSSUPNBJOURSPMSI", OleDbType.Integer, 0, "ERR_NBJOURSSIIPSSUPNBJOURSPMSI");
                            adapter.UpdateCommand.Parameters.Add("IDSIIPS", OleDbType.Integer, 0, "IDSIIPS");

                            DataSet dsSiipstemp = new DataSet();
                            adapter.Fill(dsSiipstemp, "lessiips");

                            // rupture is true only before the first row. rupt is the NUMRSA of the
                            // open group and listememe its rows. cumulnbjoursus sums their usable
                            // NBJOURS_US, and datepreced holds the exit date of the group's latest
                            // row.
                            bool rupture = true;
                            int rupt = 0;
                            int comp = 0;
                            int cumulnbjoursus = 0;
                            int curenbjourspmsi = 0;
                            DateTime datepreced = DateTime.Now;
                            DateTime datecurent1 = DateTime.Now; ;
                            DateTime datecurent2 = DateTime.Now;

                            List<DataRow> listememe = new List<DataRow>();

                            DataRow dr2 = null;

                            bool finboucle = false;

                            // The extra iteration sets finboucle and closes the last group;
                            // without it, the day-count check would never run for the final RSA.
                            for (int i = 0; i < dsSiipstemp.Tables["lessiips"].Rows.Count + 1; i++)
                            {
                                if (i < dsSiipstemp.Tables["lessiips"].Rows.Count)
                                {
                                    dr2 = dsSiipstemp.Tables["lessiips"].Rows[i];
                                    // NUMRSA is never null here because of the query filter.
                                    comp = int.Parse(dr2["NUMRSA"].ToString());
                                }
                                else
                                    finboucle = true;

                                // A group closes and a new one opens on the first row, when NUMRSA
                                // changes, or at the end.
                                if ((rupture) || (finboucle) || (comp != rupt))
                                {
                                    // Closes the previous group. The stay length is DATSOR minus
                                    // DATENT of the RSA_ADM row for rupt, which exists because
                                    // NUMRSA was copied from RSA_ADM.NORSA. Example: a stay from
                                    // 01/03 to 10/03 lasts 9 days, and unit rows of 4 and 6 days
                                    // sum to 10, so every row of the group gets
                                    // ERR_NBJOURSSIIPSSUPNBJOURSPMSI=1. A sum equal to the stay
                                    // length is not flagged.
                                    if (rupture == false)
                                    {
                                        // Interrogation de RSA FIN sur la base du RSA en cours (?)

                                        DataSet dsrsatemp = oBD.doREQ_SEL_DS("select * from RSA_ADM where NORSA=" + rupt, "rsatemp");

                                        // Only the first returned RSA_ADM row supplies the stay
                                        // dates, and DateTime.TryParse reads them with the current
                                        // culture.
                                        DateTime.TryParse(dsrsatemp.Tables["rsatemp"].Rows[0]["DATENT"].ToString(), out datecurent1);
                                        DateTime.TryParse(dsrsatemp.Tables["rsatemp"].Rows[0]["DATSOR"].ToString(), out datecurent2);

                                        TimeSpan dureePmsi = datecurent2 - datecurent1;
                                        curenbjourspmsi = (int)dureePmsi.TotalDays;

                                        if (cumulnbjoursus > curenbjourspmsi)
                                        {
                                            // Mis en  place du controle des changements de date de sortie sur le nombre de jours

                                            foreach (DataRow uneligneinlist in listememe)
                                            {
                                                uneligneinlist["ERR_NBJOURSSIIPSSUPNBJOURSPMSI"] = 1;
                                            }
                                        }
                                    }

                                    // At the end the loop stops once the last group is closed,
                                    // since no current row remains to open a new one.
                                    if (finboucle == true)
                                        break;

                                    // The current row becomes the first member of the new group.
                                    // The next lines start the day sum with its NBJOURS_US only
                                    // when both ERR_FORMATDATES and ERR_DATENTSUPDATESOR are 0,
                                    // and otherwise with 0. The query filter guarantees
                                    // ERR_DATENTSUPDATESOR holds 0 or 1 here.
                                    rupt = comp; // On recupere le RSA en cours
                                    listememe.Clear(); // On repart a zero pur ce rsa
                                    listememe.Add(dr2);

                                    // traitement du nombre de jours siips
                                    if ((int.Parse(dr2["ERR_FORMATDATES"].ToString())==0) && (int.Parse(dr2["ERR_DATENTSUPDATESOR"].ToString())==0))
                                        cumulnbjoursus = int.Parse(dr2["NBJOURS_US"].ToString());
                                    else
                                        cumulnbjoursus=0;

                                    // On recupere la date de sortie
                                    DateTime.TryParseExact(dr2["DATESORUM"].ToString(), "dd/MM/yyyy", enFR, DateTimeStyles.None, out datepreced);

                                    rupture = false;

                                }
                                else
                                {

                                    // Inside a group, a row whose entry is strictly before the
                                    // previous row's exit gets ERR_SEQUENCEMENT=1. Example:
                                    // 01/03–05/03 followed by 04/03–08/03 is flagged, while an
                                    // entry on 05/03 is not. A failed parse yields
                                    // DateTime.MinValue, which skips the comparison.
                                    if (datepreced != DateTime.MinValue)
                                    {
                                        // datecurent1 est forcement different de minvalue

                                        DateTime.TryParseExact(dr2["DATEENTUM"].ToString(), "dd/MM/yyyy", enFR, DateTimeStyles.None, out datecurent1);

                                        if (datecurent1 != DateTime.MinValue)
                                        {
                                            // On encadre la date retournée par MINVALUE/Car sinon exception lors du test sur date orpheline
                                            // Ce cas ne devrait pas arrive puisqu'on teste la variable d'erreur et qu'il n'ya qu'en cas d'erreur que ça peut arrive 

                                            if (datecurent1.CompareTo(datepreced) < 0)
                                            {
                                                // Mis en  place du controle
                                                dr2["ERR_SEQUENCEMENT"] = 1;
                                            }
                                        }
                                    }

                                    // traitement du nombre de jours siips
                                    if ((int.Parse(dr2["ERR_FORMATDATES"].ToString())==0) && (int.Parse(dr2["ERR_DATENTSUPDATESOR"].ToString())==0))
                                        cumulnbjoursus += int.Parse(dr2["NBJOURS_US"].ToString());


                                    // This row's exit becomes the reference for the next row, even
                                    // when this row was itself flagged.
                                    DateTime.TryParseExact(dr2["DATESORUM"].ToString(), "dd/MM/yyyy", enFR, DateTimeStyles.None, out datepreced);

                                    listememe.Add(dr2);
                                }
                            }

                            try
                            {
                                // Writes the flags set in memory back to SIIPS_EXP by IDSIIPS. On
                                // a database error the in-memory changes are discarded and the
                                // exception propagates.
                                adapter.Update(dsSiipstemp, "lessiips");
                                dsSiipstemp.AcceptChanges();
                            }
                            catch (OleDbException)
                            {
                                dsSiipstemp.RejectChanges();
                                throw;
                            }
                        }
                        catch (Exception e)
                        {
                            throw e;
                        }
                    }
                    finally
                    {
                        if (adapter != null)
                            adapter.Dispose();
                        if (cnx != null && cnx.State == ConnectionState.Open)
                            cnx.Close();
                    }

                    // Ecriture du fichier SIIPS en sortie
                    // Les SIIPS exportés

                    // On édite le SIIPS valide

                    exportsiipstxtliste = new StreamWriter(repTravail + "\\siips_exp.txt", false, System.Text.Encoding.Default);

                    // Selects records with no blocking error: line checks at 0, FINESS and
                    // date-range flags NULL, and ERR_RATTACHMENTIMPOS=0, which also means NUMRSA
                    // is set. Non-blocking flags (US, indicators, variables, sequencing, day
                    // count) do not exclude a record.
                    String sSqlSiips2 = "SELECT * FROM SIIPS_EXP"
                                + " WHERE ERR_NBCHAMPS=0 AND ERR_FORMATDATES=0 AND ERR_DATENTSUPDATESOR=0 AND ERR_PRESNUMADMNUMRSS=0 "
                                + " AND ERR_FINESSERRONNE IS NULL AND ERR_RATTACHMENTIMPOS=0 AND ERR_DATEENTSTRICTINFPMSI IS NULL AND ERR_DATESORSTRICTSUPPMSI IS NULL "
                                + " ORDER BY NUMRSA,CVDate(DATEENTUM),CVDate(DATESORUM),IDSIIPS"; // On trie aussi pour gagner du temps lors de l'importation dans le serveur



                    cmd = null;
                    dr = null;

                    _nbsiips_exportes = 0;

                    try
                    {
                        cnx = new OleDbConnection(_sDataConnexion);
                        cmd = new OleDbCommand(sSqlSiips2, cnx);
                        cnx.Open();
                        dr = cmd.ExecuteReader();

                        while (dr.Read())
                        {
                            // Each exported line has 21 fields: FINESS, the period padded to 2,
                            // the year padded to 4, NUMRSA padded to 10 digits, US, NBJOURS_US,
                            // and the 15 indicator and variable values. Example: periode "3",
                            // annee "21" and NUMRSA 12345 give "03;0021;0000012345" after the
                            // FINESS.
                            exportsiipstxtliste.WriteLine("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11};{12};{13};{14};{15};{16};{17};{18};{19};{20}"
                                                    , dr["FINESS"]
                                                    , periode.PadLeft(2, '0')
                                                    , annee.PadLeft(4, '0')
                                                    , dr["NUMRSA"].ToString().PadLeft(10, '0')
                                                    , dr["US"]
                                                    , dr["NBJOURS_US"]
                                                    , dr["CHGTOTSOINBASE"]
                                                    , dr["CHGTOTSOINTECH"]
                                                    , dr["CHGTOTSOINEDREL"]
                                                    , dr["INCAPSOINSHYG"]
                                                    , dr["ATTINTEGPEAU"]
                                                    , dr["ALTELIMURFEC"]
                                                    , dr["ALTMOBPHY"]
                                                    , dr["INCAPPARTOTALIM"]
                                                    , dr["ISOLEMSOCIAL"]
                                                    , dr["ALTOPERPENSEE"]
                                                    , dr["PERTESPOIR"]
                                                    , dr["ANXIETEPEUR"]
                                                    , dr["MANQUECONNAISS"]
                                                    , dr["COMPLICPOSTOP"]
                                                    , dr["DOULEUR"]);

                            _nbsiips_exportes++;

                        }

                    }
                    finally
                    {
                        if (dr != null)
                            dr.Close();
                        if (cmd != null)
                            cmd.Dispose();
                        if (cnx != null && cnx.State == ConnectionState.Open)
                            cnx.Close();
                    }

                    exportsiipstxtliste.Close();
                    exportsiipstxtliste = null;

                    // A file without any exported record is deleted rather than left empty.
                    if (_nbsiips_exportes==0)
                        File.Delete(repTravail + "\\siips_exp.txt");


                    // On tient ensuite des statistiques résumant le passage de l'API

                    rapportsynthliste = new StreamWriter(repTravail + "\\siips.synth.log.txt", false, System.Text.Encoding.Default);

                    rapportsynthliste.WriteLine("/******************************************************************************/");
                    rapportsynthliste.WriteLine("/               RAPPORT DE CONTROLE DES FICHIERS SIIPS                        /");
                    rapportsynthliste.WriteLine("/******************************************************************************/");
                    rapportsynthliste.WriteLine();

                    // Each SUM counts the records flagged 1, since NULLs are ignored. A column
                    // that is NULL on every row sums to NULL, hence the IsDBNull tests. The
                    // aggregate returns a single row, so the reading loop runs once.
                    sSqlSiips2 = "SELECT "
                        + "SUM(ERR_CODEUNITESOINSABS) AS ERRUS,"
                        + "SUM(ERR_INDICSIIPSVALERRON) AS ERRIND,"
                        + "SUM(ERR_VARCOMPLVALERRON) AS ERRVARCOMP,"
                        + "SUM(ERR_SEQUENCEMENT) AS ERRSEQ,"
                        + "SUM(ERR_NBJOURSSIIPSSUPNBJOURSPMSI) AS ERRNBJPMSI,"
                        + "SUM(ERR_NBCHAMPS) AS ERRNBCHAMPS,"
                        + "SUM(ERR_FORMATDATES) AS ERRFMTDATES ,"
                        + "SUM(ERR_DATENTSUPDATESOR) AS ERRENTSUPSOR ,"
                        + "SUM(ERR_PRESNUMADMNUMRSS) AS ERRABSADMRSS,"
                        + "SUM(ERR_RATTACHMENTIMPOS) AS ERRRATIMPOS,"
                        + "SUM(ERR_DATEENTSTRICTINFPMSI) AS ERRENTINFP,"
                        + "SUM(ERR_DATESORSTRICTSUPPMSI) AS ERRSORSUPP,"
                        + "SUM(ERR_FINESSERRONNE) AS ERRFINESSER "
                        + ",COUNT(*) AS NBTOTSIIPS"
                        + " FROM SIIPS_EXP";

                    int _nberruscritique = 0,
                     _nberrindiccritique = 0,
                     _nberrvarcomplcritique = 0,
                     _nberrsequencement = 0,
                     _nberrnbjourspmsi = 0,
                     _nberrnbchamp = 0,
                     _nberrfmtdate = 0,
                     _nberrentsupsor = 0,
                     _nberrabsadmrss = 0,
                     _nberrrattach = 0,
                     _nberrentinfp = 0,
                     _nberrsorsupp = 0,
                     _nberrfinesserr = 0
                        ;

                    cmd = null;
                    dr = null;

                    try
                    {
                        cnx = new OleDbConnection(_sDataConnexion);
                        cmd = new OleDbCommand(sSqlSiips2, cnx);
                        cnx.Open();
                        dr = cmd.ExecuteReader();

                        _nbtotenregsiipslus = 0;

                        while (dr.Read())
                        {

                            _nberruscritique = dr.IsDBNull(0) ? 0 : Convert.ToInt32(dr["ERRUS"]);
                            _nberrindiccritique = dr.IsDBNull(1) ? 0 : Convert.ToInt32(dr["ERRIND"]);
                            _nberrvarcomplcritique = dr.IsDBNull(2) ? 0 : Convert.ToInt32(dr["ERRVARCOMP"]);
                            _nberrsequencement = dr.IsDBNull(3) ? 0 : Convert.ToInt32(dr["ERRSEQ"]);
                            _nberrnbjourspmsi = dr.IsDBNull(4) ? 0 : Convert.ToInt32(dr["ERRNBJPMSI"]);
                            _nberrnbchamp = dr.IsDBNull(5) ? 0 : Convert.ToInt32(dr["ERRNBCHAMPS"]);
                            _nberrfmtdate = dr.IsDBNull(6) ? 0 : Convert.ToInt32(dr["ERRFMTDATES"]);
                            _nberrentsupsor = dr.IsDBNull(7) ? 0 : Convert.ToInt32(dr["ERRENTSUPSOR"]);
                            _nberrabsadmrss = dr.IsDBNull(8) ? 0 : Convert.ToInt32(dr["ERRABSADMRSS"]);
                            _nberrrattach = dr.IsDBNull(9) ? 0 : Convert.ToInt32(dr["ERRRATIMPOS"]);
                            _nberrentinfp = dr.IsDBNull(10) ? 0 : Convert.ToInt32(dr["ERRENTINFP"]);
                            _nberrsorsupp = dr.IsDBNull(11) ? 0 : Convert.ToInt32(dr["ERRSORSUPP"]);
                            _nberrfinesserr = dr.IsDBNull(12) ? 0 : Convert.ToInt32(dr["ERRFINESSER"]);

                            _nbtotenregsiipslus =dr.IsDBNull(13) ? 0 : Convert.ToInt32(dr["NBTOTSIIPS"]);
                        }

                        // Counts records without any error. Subtracting it from the exported count
                        // gives the exported records that carry only non-blocking errors. Example:
                        // with 100 records, 80 exported and 70 error-free, the report shows "80
                        // sur 100 (80.0%)", "dont : 10", and 20 not exported (20.0%).
                        object resultquery = oBD.doREQ_SEL("SELECT COUNT(*) from SIIPS_EXP"
                                 + " WHERE ERR_CODEUNITESOINSABS=0 AND ERR_INDICSIIPSVALERRON=0 AND ERR_VARCOMPLVALERRON=0 AND ERR_SEQUENCEMENT IS NULL"
                                 + " AND ERR_NBJOURSSIIPSSUPNBJOURSPMSI IS NULL AND ERR_NBCHAMPS=0 AND ERR_FORMATDATES=0 AND ERR_DATENTSUPDATESOR=0 AND "
                                 + "ERR_PRESNUMADMNUMRSS=0 AND ERR_RATTACHMENTIMPOS=0 AND " + 
                                 "ERR_DATEENTSTRICTINFPMSI IS NULL AND ERR_DATESORSTRICTSUPPMSI IS NULL AND ERR_FINESSERRONNE IS NULL");

                        int _nbenregsanserr = 0;
                
                        if (resultquery!=null)
                            _nbenregsanserr=(int)resultquery;

                        // Every percentage divides by the total number of records read, computed
                        // in double and formatted with one decimal.
                        rapportsynthliste.WriteLine("***Nombre total d'enregistrements SIIPS exportés (qui seront transmis): " + _nbsiips_exportes +" sur "+_nbtotenregsiipslus+" (" + ((double)(_nbsiips_exportes * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0") + "%)");
                        rapportsynthliste.WriteLine(" dont : "+ (_nbsiips_exportes-_nbenregsanserr) +" contenant des erreurs non bloquantes.");
                        rapportsynthliste.WriteLine();

                        rapportsynthliste.WriteLine("***Nombre total d'enregistrements SIIPS non exportés (qui ne seront pas transmis): " + (_nbtotenregsiipslus-_nbsiips_exportes) +" ("+ (((double)((_nbtotenregsiipslus - _nbsiips_exportes) * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0")) +"%)");

                        rapportsynthliste.WriteLine();
                        rapportsynthliste.WriteLine();

                        rapportsynthliste.WriteLine("***Nombre d'enregistrements SIIPS contenant des erreurs non bloquantes (ne bloquant pas la transmission de l'enregistrement), par numéro d'erreur :");


                        // Non-blocking section: one line per code from 20 to 24 that has at least
                        // one record, and "Aucun" when all five are zero.
                        if (_nberruscritique > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberruscritique.ToString(), ((int)erreursSIIPS.ERRSIIPS_ABSUS).ToString(), ((double)(_nberruscritique * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrindiccritique > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrindiccritique.ToString(), ((int)erreursSIIPS.ERRSIIPS_VALINDIC).ToString(), ((double)(_nberrindiccritique * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrvarcomplcritique > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrvarcomplcritique.ToString(), ((int)erreursSIIPS.ERRSIIPS_VALVARCOMPL).ToString(), ((double)(_nberrvarcomplcritique * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrsequencement > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrsequencement.ToString(), ((int)erreursSIIPS.ERRSIIPS_SEQUENCEMENT).ToString(), ((double)(_nberrsequencement * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrnbjourspmsi > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrnbjourspmsi.ToString(), ((int)erreursSIIPS.ERRSIIPS_NBJOURSPMSI).ToString(), ((double)(_nberrnbjourspmsi * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberruscritique == 0 && _nberrindiccritique == 0 && _nberrvarcomplcritique == 0 && _nberrsequencement == 0 && _nberrnbjourspmsi == 0)
                            rapportsynthliste.WriteLine("Aucun");

                        rapportsynthliste.WriteLine();

                        rapportsynthliste.WriteLine("***Nombre d'enregistrements SIIPS contenant des erreurs bloquantes (qui ne seront pas transmis), par numéro d'erreur :");

                        // Blocking section for codes 1 to 8, built the same way and ending with
                        // "Aucun" when none occurs.
                        if (_nberrnbchamp > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrnbchamp.ToString(), ((int)erreursSIIPS.ERRSIIPS_NBCHAMPS).ToString(), ((double)(_nberrnbchamp * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrfmtdate > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrfmtdate.ToString(), ((int)erreursSIIPS.ERRSIIPS_FORMATDATES).ToString(), ((double)(_nberrfmtdate * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrentsupsor > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrentsupsor.ToString(), ((int)erreursSIIPS.ERRSIIPS_DATENTSUPDATESOR).ToString(), ((double)(_nberrentsupsor * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrabsadmrss > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrabsadmrss.ToString(), ((int)erreursSIIPS.ERRSIIPS_PRESNUMADMNUMRSS).ToString(), ((double)(_nberrabsadmrss * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrrattach > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrrattach.ToString(), ((int)erreursSIIPS.ERRSIIPS_ERR_RATTACHMENTIMPOS).ToString(), ((double)(_nberrrattach * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrentinfp > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrentinfp.ToString(), ((int)erreursSIIPS.ERRSIIPS_ERR_DATEENTSTRICTINFPMSI).ToString(), ((double)(_nberrentinfp * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrsorsupp > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrsorsupp.ToString(), ((int)erreursSIIPS.ERRSIIPS_ERR_DATESORSTRICTSUPPMSI).ToString(), ((double)(_nberrsorsupp * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrfinesserr > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} (N°FINESS ERRONE) ({2}%)", _nberrfinesserr.ToString(), ((int)erreursSIIPS.ERRSIIPS_ERR_FINESSERRONE).ToString(), ((double)(_nberrfinesserr * 100) / (double)(_nbtotenregsiipslus)).ToString("0.0"));

                        if (_nberrnbchamp == 0 && _nberrfmtdate == 0 && _nberrentsupsor == 0 && _nberrabsadmrss == 0 && _nberrrattach == 0 && _nberrentinfp == 0 && _nberrsorsupp == 0 && _nberrfinesserr == 0)
                            rapportsynthliste.WriteLine("Aucun");

                        rapportsynthliste.WriteLine();
                    }
                    finally
                    {
                        if (dr != null)
                            dr.Close();
                        if (cmd != null)
                            cmd.Dispose();
                        if (cnx != null && cnx.State == ConnectionState.Open)
                            cnx.Close();
                    }

                    // Fichier détaillé CSV format compatible avec le bureau enquête

                    rapportdetailliste = new StreamWriter(repTravail + "\\siips.detail.log.csv", false, System.Text.Encoding.Default);
                    // Each later line gives the file name, the line number in that file, NUMRSS,
                    // NUMADM, the number of errors, and then the error codes.
                    rapportdetailliste.WriteLine("NOMFICHIER;NUMLIGNE;NUMRSS;NUMADMIN;NBERREURS;LISTE ERREURS");

                    // Lists every record with at least one flag at 1, blocking or not, in file
                    // order and then line order.
                    String sSqlSiips3 = "SELECT * from SIIPS_EXP"
                                    + " WHERE ERR_CODEUNITESOINSABS=1 OR ERR_INDICSIIPSVALERRON=1 OR ERR_VARCOMPLVALERRON=1 OR ERR_SEQUENCEMENT=1 OR ERR_NBJOURSSIIPSSUPNBJOURSPMSI=1"
                                    + " OR ERR_NBCHAMPS=1 OR ERR_FORMATDATES=1 OR ERR_DATENTSUPDATESOR=1 OR ERR_PRESNUMADMNUMRSS=1 OR ERR_RATTACHMENTIMPOS=1 OR ERR_DATEENTSTRICTINFPMSI=1"
                                    + " OR ERR_DATESORSTRICTSUPPMSI=1 OR ERR_FINESSERRONNE=1 ORDER BY IDFICHIER,NUMLIGNE";


                    cmd = null;
                    dr = null;

                    try
                    {
                        cnx = new OleDbConnection(_sDataConnexion);
                        cmd = new OleDbCommand(sSqlSiips3, cnx);
                        cnx.Open();
                        dr = cmd.ExecuteReader();

                        string chaineligne = string.Empty;
                        int _nbchampsenerr = 0;

                        while (dr.Read())
                        {
                            chaineligne = string.Empty;
                            _nbchampsenerr = 0;

                            // Scans every column of the row; a column named after a flag maps to
                            // its code and counts when it equals 1. Codes therefore appear in the
                            // table's column order, not in numeric order. Example: an unparsable
                            // date and an empty US give "2;2;20", the count followed by codes 2
                            // and 20.
                            for (int t = 0; t < dr.FieldCount; t++)
                            {
                                string _nomerr = string.Empty;

                                switch (dr.GetName(t))
                                {
                                    case "ERR_NBCHAMPS":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_NBCHAMPS).ToString();
                                        break;
                                    case "ERR_FORMATDATES":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_FORMATDATES).ToString();
                                        break;
                                    case "ERR_DATENTSUPDATESOR":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_DATENTSUPDATESOR).ToString();
                                        break;
                                    case "ERR_PRESNUMADMNUMRSS":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_PRESNUMADMNUMRSS).ToString();
                                        break;
                                    case "ERR_RATTACHMENTIMPOS":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_ERR_RATTACHMENTIMPOS).ToString();
                                        break;
                                    case "ERR_DATEENTSTRICTINFPMSI":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_ERR_DATEENTSTRICTINFPMSI).ToString();
                                        break;
                                    case "ERR_DATESORSTRICTSUPPMSI":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_ERR_DATESORSTRICTSUPPMSI).ToString();
                                        break;
                                    case "ERR_FINESSERRONNE":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_ERR_FINESSERRONE).ToString();
                                        break;
                                    case "ERR_CODEUNITESOINSABS":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_ABSUS).ToString();
                                        break;
                                    case "ERR_INDICSIIPSVALERRON":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_VALINDIC).ToString();
                                        break;
                                    case "ERR_VARCOMPLVALERRON":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_VALVARCOMPL).ToString();
                                        break;
                                    case "ERR_SEQUENCEMENT":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_SEQUENCEMENT).ToString();
                                        break;
                                    case "ERR_NBJOURSSIIPSSUPNBJOURSPMSI":
                                        _nomerr = ((int)erreursSIIPS.ERRSIIPS_NBJOURSPMSI).ToString();
                                        break;
                                    default:
                                        break;
                                }

                                if ((_nomerr != string.Empty) && (!dr.IsDBNull(t)) && ((int)dr.GetValue(t) == 1))
                                {
                                    chaineligne = chaineligne + ";" + _nomerr;
                                    _nbchampsenerr++;
                                }

                            }

                            // The line is built from the right by prepending the count, NUMADM
                            // (ordinal 6), NUMRSS (ordinal 5), NUMLIGNE and the file name, which
                            // gives the header's order. NUMRSS may be the RSA_ADM value stored
                            // when the record was linked by NUMADM.
                            chaineligne = _nbchampsenerr.ToString() + chaineligne;

                            chaineligne = (dr.IsDBNull(6) ? "" : dr["NUMADM"]) + ";" + chaineligne;

                            chaineligne = (dr.IsDBNull(5) ? "" : dr["NUMRSS"]) + ";" + chaineligne;

                            int _numligne = Convert.ToInt32(dr["NUMLIGNE"]);
                            chaineligne = _numligne.ToString() + ";" + chaineligne;

                            // IDFICHIER starts at 1 while the name list starts at 0, hence the -1.
                            chaineligne = _lesNomsDeFichiers[Convert.ToInt32(dr["IDFICHIER"])-1] + ";" + chaineligne;


                            rapportdetailliste.WriteLine(chaineligne);
                        }
                    }
                    finally
                    {
                        if (dr != null)
                            dr.Close();
                        if (cmd != null)
                            cmd.Dispose();
                        if (cnx != null && cnx.State == ConnectionState.Open)
                            cnx.Close();
                    }

                }
            }
            catch (Exception e)
            {
                // Any failure of the pass, including the OException raised for one file, is
                // wrapped again with its message. The finally block then closes the writers still
                // open; closing one that is already closed has no effect.
                throw new OException("Problème lors du traitement du/des fichiers SIIPS" + Environment.NewLine + e.Message, e);
            }
            finally
            {
                if (rapportsynthliste != null)
                    rapportsynthliste.Close();

                if (rapportdetailliste != null)
                    rapportdetailliste.Close();

                if (exportsiipstxtliste != null)
                    exportsiipstxtliste.Close();

                if (srdestination != null)
                    srdestination.Close();

                if (swSiipsDest != null)
                    swSiipsDest.Close();

            }
        }


        /// <summary>
        /// Méthode TraiterFichierCorrespondance
        /// </summary>
        private void TraiterFichierCorrespondance(string sFicCorrespEnqPMSI)
        {
            // Follows the SIIPS pass on a single file. CORRESP_EXP is recreated, the file
            // converted by any2ansi, each line checked and extended, then imported into
            // CORRESP_IMP, copied and linked to RSA_ADM by SQL. The export, an appended report
            // section and a detail CSV are written last. There is no FINESS, date or day-count
            // check here; the FINESS written out is numfiness.
            Any2ansi _oAny = null;
            StreamWriter rapportsynthliste = null;
            StreamWriter rapportdetailliste = null;
            StreamWriter correspexp = null;

            StreamReader srdestination = null;
            StreamWriter swCorrespDest = null;

            try
            {
                string repTravail;

                repTravail = _appconfig.sDirWks;

                _oAny = new Any2ansi();

                BDLib oBD = new BDLib(_sDataConnexion);
                {
                    // Flag columns follow the SIIPS rule: 0 or 1 from the line checks, while the
                    // SQL checks leave NULL where a record is not concerned.
                    oBD.doREQ_ACT("DROP TABLE CORRESP_EXP");
                    oBD.doREQ_ACT("CREATE TABLE CORRESP_EXP"
                        + " (IDCORRESP COUNTER"
                        + ",NUMLIGNE INTEGER"
                        + ",NUMADM TEXT(20)"
                        + ",NUMRSS TEXT(20)"
                        + ",NUMRSA LONG"
                        + ",NUMSEQENQ TEXT(20)"
                        + ",ERR_NBCHAMPS INTEGER"
                        + ",ERR_PRESNUMADMNUMRSS INTEGER"
                        + ",ERR_RATTACHMENTIMPOS INTEGER"
                        + ",ERR_RATTACHMULTIPLE INTEGER"
                        + ",ERR_NUMENQMULTRSS INTEGER"
                        + ")");


                    // Overwrites schema.ini, replacing the [siips.txt] section, so this pass must
                    // follow the SIIPS import; TraitChargeEnSoins calls them in that order.
                    CreerSchemaImportationCorresp();

                    long _nbanyerrcorresp = 0, _nblignesdansficcorresp = 0, _nbignorescorresp = 0;

                    // Same any2ansi contract as in the SIIPS pass, with the correspondence bounds
                    // and its own output and log files; a non-zero code aborts.
                    int _codeerreur = _oAny.any2ansi(sFicCorrespEnqPMSI, repTravail + "\\correspondance_ansi.txt", repTravail + "\\correspondance_ansi.log.txt", true, LG_MIN_CORRESP, LG_MAX_CORRESP, ref _nblignesdansficcorresp, ref _nbignorescorresp, ref _nbanyerrcorresp);

                    if (_codeerreur != 0)
                    {

                        throw new OException(" Problème de lecture du fichier de correspondance : " + sFicCorrespEnqPMSI);
                    }

                    // Same rejection as for SIIPS: a file whose lines are all counted as errors or
                    // ignored has nothing to import.
                    if (_nbanyerrcorresp + _nbignorescorresp == _nblignesdansficcorresp)
                    {
                        throw new OException(" Problème de lecture du fichier de correspondance : " + sFicCorrespEnqPMSI);
                    }

                    srdestination = new StreamReader(repTravail + "\\correspondance_ansi.txt", System.Text.Encoding.Default);
                    swCorrespDest = new StreamWriter(repTravail + "\\correspondance.txt", false, System.Text.Encoding.Default);

                    _ligneCorrespLue = string.Empty;
                    _nbchampsLus = 0;

                    // Counts every line read, empty ones included, so NUMLIGNE is the line
                    // position in the converted file.
                    int locnumligne = 0;

                    while ((_ligneCorrespLue = srdestination.ReadLine()) != null)
                    {
                        locnumligne++;
                        if (_ligneCorrespLue.Length != 0)
                        {
                            //----------------------------------------------------------
                            // Controle du nombre de champs
                            //----------------------------------------------------------
                            _leschampsLus = _ligneCorrespLue.Split(new char[] { ';' });

                            // The appended columns follow schema.ini col4 to col6: ERR_NBCHAMPS,
                            // ERR_PRESNUMADMNUMRSS and NUMLIGNE.
                            _nbchampsLus = _leschampsLus.GetLength(0);

                            if (_nbchampsLus < NB_CHAMPS_CORRESP)
                            {
                                // Padding works as in SIIPS: with 2 fields, PadRight(1) yields a
                                // single ';' for 3 fields, then ";1". A line with no ';' receives
                                // ";;".
                                _ligneCorrespLue = _ligneCorrespLue + ";".PadRight(NB_CHAMPS_CORRESP - _nbchampsLus, ';');
                                _ligneCorrespLue = _ligneCorrespLue + ";";
                                _ligneCorrespLue = _ligneCorrespLue + "1";

                            }
                            else
                            {
                                if (_nbchampsLus > NB_CHAMPS_CORRESP)
                                {
                                    // Desassemblage de la ligne en fonction du nombre de champs autorisé
                                    string sDesassembleur = string.Empty;

                                    // Keeps fields 0 to 2 only; index 2 is NB_CHAMPS_CORRESP-1.
                                    for (int iD = 0; iD < NB_CHAMPS_CORRESP - 1; iD++)
                                        sDesassembleur += _leschampsLus[iD] + ";";

                                    sDesassembleur += _leschampsLus[2];

                                    _ligneCorrespLue = sDesassembleur;
                                    _ligneCorrespLue = _ligneCorrespLue + ";";
                                    _ligneCorrespLue = _ligneCorrespLue + "1";
                                }
                                else
                                {
                                    _ligneCorrespLue = _ligneCorrespLue + ";";
                                    _ligneCorrespLue = _ligneCorrespLue + "0";
                                }
                            }

                            // -----------------------------------------------------------------------
                            // Controle de rattachement des NUMRSS/NUMADM vidés (présence des 2 requis)
                            // -----------------------------------------------------------------------

                            if (_nbchampsLus >= 1)
                            {
                                // Index 0 is NUMADM and index 1 NUMRSS, the reverse of their order
                                // in a SIIPS line; the flag is 1 only when both are empty.
                                if (_leschampsLus[0] != "")
                                {
                                    _ligneCorrespLue = _ligneCorrespLue + ";";
                                    _ligneCorrespLue = _ligneCorrespLue + "0";
                                }
                                else
                                {
                                    if (_nbchampsLus >= 2)
                                    {
                                        if (_leschampsLus[1] != "")
                                        {
                                            _ligneCorrespLue = _ligneCorrespLue + ";";
                                            _ligneCorrespLue = _ligneCorrespLue + "0";
                                        }
                                        else
                                        {
                                            _ligneCorrespLue = _ligneCorrespLue + ";";
                                            _ligneCorrespLue = _ligneCorrespLue + "1";
                                        }
                                    }
                                    else
                                    {
                                        _ligneCorrespLue = _ligneCorrespLue + ";";
                                    }
                                }

                            }
                            else
                            {
                                _ligneCorrespLue = _ligneCorrespLue + ";";
                            }


                            // NUMLIGNE closes the line as col6.
                            _ligneCorrespLue = _ligneCorrespLue + ";" + locnumligne.ToString();

                            swCorrespDest.WriteLine(_ligneCorrespLue);

                        }
                    }

                    // Closed before the import so correspondance.txt is completely written when
                    // ImporterFichier reads it.
                    swCorrespDest.Close();
                    srdestination.Close();

                    try
                    {
                        oBD.ImporterFichier(repTravail + "\\correspondance.txt", "CORRESP_IMP", 1);
                    }
                    catch (Exception oEx)
                    {
                        throw new OException("Problème lors de l'importation dans la base du fichiers de correspondance " + sFicCorrespEnqPMSI, oEx);
                    }

                    // Copies the rows with NUMRSA and the database flags NULL. The updates that
                    // follow first link by trimmed NUMRSS, setting both linking flags to 0.
                    // Unlinked rows then get ERR_RATTACHMENTIMPOS=1 if their NUMADM matches no
                    // RSA_ADM stay, or ERR_RATTACHMULTIPLE=1 if it matches several. Rows still
                    // NULL on both flags are linked by trimmed NUMADM, with NUMRSS replaced.
                    oBD.doREQ_ACT("INSERT INTO CORRESP_EXP"
                        + " SELECT NUMLIGNE,NUMADM,NUMRSS,NULL AS NUMRSA,NUMSEQENQ" +
                        ",ERR_NBCHAMPS,ERR_PRESNUMADMNUMRSS,NULL AS ERR_RATTACHMENTIMPOS,NULL AS ERR_RATTACHMULTIPLE,NULL AS ERR_NUMENQMULTRSS FROM "
                        + "CORRESP_IMP ");

                    // Controle supplémentaires liés aux concaténations de fichiers
                    // Controle de RSA en erreur de rattachement

                    oBD.doREQ_ACT("UPDATE CORRESP_EXP,RSA_ADM SET "
                        + "CORRESP_EXP.NUMRSA=RSA_ADM.NORSA,"
                        + "CORRESP_EXP.ERR_RATTACHMENTIMPOS=0,"
                        + "CORRESP_EXP.ERR_RATTACHMULTIPLE=0"
                        + " WHERE (TRIM(RSA_ADM.NORSS)=TRIM("
                        + "CORRESP_EXP.NUMRSS))");

                    // Condition supplémentaire sur la base : n° du séjour absent

                    oBD.doREQ_ACT("UPDATE CORRESP_EXP"
                        + " SET CORRESP_EXP.ERR_RATTACHMENTIMPOS=1"
                        + " WHERE (CORRESP_EXP.ERR_RATTACHMENTIMPOS IS NULL)"
                        + " AND IDCORRESP IN(SELECT IDCORRESP FROM CORRESP_EXP S" +
                        " LEFT JOIN RSA_ADM R ON S.NUMADM = R.ADMNOSEJ"
                        + " WHERE R.ADMNOSEJ IS NULL)");

                    // Controle de RSA en erreur de rattachement suite à doublon potentiel sur le niveau majeur

                    oBD.doREQ_ACT("UPDATE CORRESP_EXP"
                        + " SET CORRESP_EXP.ERR_RATTACHMULTIPLE=1"
                        + " WHERE (CORRESP_EXP.ERR_RATTACHMENTIMPOS IS NULL)"
                        + " AND IDCORRESP IN(SELECT IDCORRESP FROM CORRESP_EXP S" +
                        " INNER JOIN RSA_ADM R ON S.NUMADM = R.ADMNOSEJ" +
                        " GROUP BY S.IDCORRESP HAVING COUNT(*)>1)");

                    // Controle de RSA en erreur de rattachement

                    oBD.doREQ_ACT("UPDATE CORRESP_EXP,RSA_ADM SET "
                        + "CORRESP_EXP.NUMRSA=RSA_ADM.NORSA,"
                        + "CORRESP_EXP.NUMRSS=RSA_ADM.NORSS,"
                        + "CORRESP_EXP.ERR_RATTACHMENTIMPOS=0,"
                        + "CORRESP_EXP.ERR_RATTACHMULTIPLE=0"
                        + " WHERE (CORRESP_EXP.ERR_RATTACHMENTIMPOS IS NULL)"
                        + " AND (CORRESP_EXP.ERR_RATTACHMULTIPLE IS NULL)"
                        + " AND (TRIM(RSA_ADM.ADMNOSEJ)=TRIM("
                        + "CORRESP_EXP.NUMADM))");

                    // Controle des numéros d'enquête rattachés à plusieurs RSA

                    oBD.doREQ_ACT("UPDATE CORRESP_EXP"
                        + " SET CORRESP_EXP.ERR_NUMENQMULTRSS=1"
                        + " WHERE "
                        + " NUMSEQENQ IN("
                           + "SELECT NUMSEQENQ FROM (SELECT DISTINCT NUMRSA,NUMSEQENQ FROM CORRESP_EXP WHERE (CORRESP_EXP.NUMRSA IS NOT NULL) AND (CORRESP_EXP.NUMSEQENQ IS NOT NULL)) " +
                           "GROUP BY NUMSEQENQ HAVING COUNT(*)>1)");

                    // Ecriture du fichier CORRESP en sortie

                    correspexp = new StreamWriter(repTravail + "\\correspondance_exp.txt", false, System.Text.Encoding.Default);

                    // Before this point, ERR_NUMENQMULTRSS was set on every row whose NUMSEQENQ is
                    // linked to more than one distinct NUMRSA. "E1" on rows with NUMRSA 10 and 11
                    // flags both rows, while "E1" twice with NUMRSA 10 flags neither. The export
                    // keeps rows with every other flag at 0 and this one NULL.
                    String sSqlCorresp = "SELECT * FROM CORRESP_EXP"
                                   + " WHERE ERR_NBCHAMPS=0 AND ERR_PRESNUMADMNUMRSS=0 AND ERR_RATTACHMENTIMPOS=0 AND ERR_RATTACHMULTIPLE=0 AND ERR_NUMENQMULTRSS IS NULL ORDER BY NUMRSA,IDCORRESP";

                    OleDbCommand cmd = null;
                    OleDbDataReader dr = null;

                    OleDbConnection cnx = null;

                    _nbcorresp_exportes = 0;

                    try
                    {
                        cnx = new OleDbConnection(_sDataConnexion);
                        cmd = new OleDbCommand(sSqlCorresp, cnx);
                        cnx.Open();
                        dr = cmd.ExecuteReader();

                        while (dr.Read())
                        {
                            // Five fields: numfiness, the padded period and year, NUMRSA padded to
                            // 10 digits, and NUMSEQENQ.
                            correspexp.WriteLine("{0};{1};{2};{3};{4}"
                                              , numfiness
                                              , periode.PadLeft(2, '0')
                                              , annee.PadLeft(4, '0')
                                              , dr["NUMRSA"].ToString().PadLeft(10, '0')
                                              , dr["NUMSEQENQ"]);

                            _nbcorresp_exportes++;
                        }

                    }
                    finally
                    {
                        if (dr != null)
                            dr.Close();
                        if (cmd != null)
                            cmd.Dispose();
                        if (cnx != null && cnx.State == ConnectionState.Open)
                            cnx.Close();
                    }

                    correspexp.Close();
                    correspexp = null;

                    // Deleted when no record was exported, as with siips_exp.txt.
                    if (_nbcorresp_exportes == 0)
                        File.Delete(repTravail + "\\correspondance_exp.txt");

                    // On tient ensuite des statistiques résumant le passage de l'API

                    rapportsynthliste = new StreamWriter(repTravail + "\\siips.synth.log.txt", true, System.Text.Encoding.Default);

                    // The report file is opened in append mode, so this section follows the SIIPS
                    // section written by the earlier pass.
                    rapportsynthliste.WriteLine();
                    rapportsynthliste.WriteLine("/******************************************************************************/");
                    rapportsynthliste.WriteLine("/     RAPPORT DE CONTROLE DES FICHIERS DE CORRESPONDANCE ENQUETE/PMSI          /");
                    rapportsynthliste.WriteLine("/******************************************************************************/");
                    rapportsynthliste.WriteLine();

                    // Same SUM and COUNT scheme as the SIIPS report, with a NULL sum read as 0.
                    String sSqlCorresp2 = "SELECT SUM(ERR_NBCHAMPS) AS ERRNBCHAMPS,SUM(ERR_PRESNUMADMNUMRSS) AS ERRABSADMRSS,SUM(ERR_RATTACHMENTIMPOS) AS ERRRATIMPOS,SUM(ERR_RATTACHMULTIPLE) AS ERRRATMULT,SUM(ERR_NUMENQMULTRSS) AS ERRNUMENQMULTRSS "
                        + ",COUNT(*) AS NBTOTCORRESP"
                        + " FROM CORRESP_EXP";

                    int _nberrcorrespnbchamp = 0, // 41
                      _nberrcorrespabsadmrss = 0,//42
                      _nberrcorresprattach = 0,//43
                      _nberrcorresprattmult = 0,//44
                      _nberrcorrespnummulsrr = 0;//45

                    cmd = null;
                    dr = null;

                    _nbtotenregcorresplus = 0;

                    try
                    {
                        cnx = new OleDbConnection(_sDataConnexion);
                        cmd = new OleDbCommand(sSqlCorresp2, cnx);
                        cnx.Open();
                        dr = cmd.ExecuteReader();

                        while (dr.Read())
                        {

                            _nberrcorrespnbchamp = dr.IsDBNull(0) ? 0 : Convert.ToInt32(dr["ERRNBCHAMPS"]);
                            _nberrcorrespabsadmrss = dr.IsDBNull(1) ? 0 : Convert.ToInt32(dr["ERRABSADMRSS"]);
                            _nberrcorresprattach = dr.IsDBNull(2) ? 0 : Convert.ToInt32(dr["ERRRATIMPOS"]);
                            _nberrcorresprattmult = dr.IsDBNull(3) ? 0 : Convert.ToInt32(dr["ERRRATMULT"]);
                            _nberrcorrespnummulsrr = dr.IsDBNull(4) ? 0 : Convert.ToInt32(dr["ERRNUMENQMULTRSS"]);

                            _nbtotenregcorresplus = dr.IsDBNull(5) ? 0 : Convert.ToInt32(dr["NBTOTCORRESP"]);
                        }

                        // This uses the same filter as the export, so the count equals the
                        // exported count and the "dont" line shows 0.
                        object resultquery = oBD.doREQ_SEL("SELECT COUNT(*) from CORRESP_EXP"
                                 + " WHERE ERR_NBCHAMPS=0 AND ERR_PRESNUMADMNUMRSS=0 AND ERR_RATTACHMENTIMPOS=0 AND ERR_RATTACHMULTIPLE=0 AND ERR_NUMENQMULTRSS IS NULL");

                        int _nberrcorrespnonbloq = 0;

                        if (resultquery != null)
                            _nberrcorrespnonbloq = (int)resultquery;

                        rapportsynthliste.WriteLine("***Nombre total d'enregistrements de correspondance exportés (qui seront transmis): " + _nbcorresp_exportes + " sur " + _nbtotenregcorresplus + " (" + ((double)(_nbcorresp_exportes * 100) / (double)(_nbtotenregcorresplus)).ToString("0.0") + "%)");
                        rapportsynthliste.WriteLine(" dont : " + (_nbcorresp_exportes - _nberrcorrespnonbloq) + " contenant des erreurs non bloquantes.");
                        rapportsynthliste.WriteLine();

                        rapportsynthliste.WriteLine("***Nombre total d'enregistrements de correspondance non exportés (qui ne seront pas transmis): " + (_nbtotenregcorresplus-_nbcorresp_exportes) +" ("+ (((double) ((_nbtotenregcorresplus-_nbcorresp_exportes)  * 100) / (double)(_nbtotenregcorresplus)).ToString("0.0"))+"%)");
                        rapportsynthliste.WriteLine();
                        rapportsynthliste.WriteLine();

                        rapportsynthliste.WriteLine("***Nombre d'enregistrements de correspondance contenant des erreurs non bloquantes (ne bloquant pas la transmission de l'enregistrement), par numéro d'erreur :");
                        // Correspondence records have no non-blocking check, so this section
                        // always reads "Aucun".
                        rapportsynthliste.WriteLine("Aucun");

                        rapportsynthliste.WriteLine();
                        rapportsynthliste.WriteLine("***Nombre d'enregistrements de correspondance contenant des erreurs bloquantes (qui ne seront pas transmis), par numéro d'erreur :");

                        // Codes 41 to 45, each printed with its share of all correspondence
                        // records read.
                        if (_nberrcorrespnbchamp > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrcorrespnbchamp.ToString(), ((int)erreursCORRESP.ERRCORRESP_NBCHAMPS).ToString(), ((double)(_nberrcorrespnbchamp * 100) / (double)(_nbtotenregcorresplus)).ToString("0.0"));

                        if (_nberrcorrespabsadmrss > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrcorrespabsadmrss.ToString(), ((int)erreursCORRESP.ERRCORRESP_PRESNUMADMNUMRSS).ToString(), ((double)(_nberrcorrespabsadmrss * 100) / (double)(_nbtotenregcorresplus)).ToString("0.0"));

                        if (_nberrcorresprattach > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrcorresprattach.ToString(), ((int)erreursCORRESP.ERRCORRESP_ERR_RATTACHMENTIMPOS).ToString(), ((double)(_nberrcorresprattach * 100) / (double)(_nbtotenregcorresplus)).ToString("0.0"));

                        if (_nberrcorresprattmult > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrcorresprattmult.ToString(), ((int)erreursCORRESP.ERRCORRESP_ERR_RATTACHMENTMULTIPLE).ToString(), ((double)(_nberrcorresprattmult * 100) / (double)(_nbtotenregcorresplus)).ToString("0.0")); 

                        if (_nberrcorrespnummulsrr > 0)
                            rapportsynthliste.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", _nberrcorrespnummulsrr.ToString(), ((int)erreursCORRESP.ERRCORRESP_ERR_NUMENQMULTRSS).ToString(), ((double)(_nberrcorrespnummulsrr * 100) / (double)(_nbtotenregcorresplus)).ToString("0.0"));

                        if (_nberrcorrespnbchamp == 0 && _nberrcorrespabsadmrss == 0 && _nberrcorresprattach == 0 && _nberrcorresprattmult == 0 && _nberrcorrespnummulsrr == 0)
                            rapportsynthliste.WriteLine("Aucun");

                        rapportsynthliste.WriteLine();

                    }
                    finally
                    {
                        if (dr != null)
                            dr.Close();
                        if (cmd != null)
                            cmd.Dispose();
                        if (cnx != null && cnx.State == ConnectionState.Open)
                            cnx.Close();
                    }

                    // Fichier détaillé CSV format compatible avec le bureau enquête

                    rapportdetailliste = new StreamWriter(repTravail + "\\correspondance.detail.log.csv", false, System.Text.Encoding.Default);
                    // Same layout as the SIIPS detail CSV without the file name, since this pass
                    // reads a single file.
                    rapportdetailliste.WriteLine("NUMLIGNE;NUMRSS;NUMADMIN;NBERREURS;LISTE ERREURS");

                    String sSqlCorresp3 = "SELECT * from CORRESP_EXP"
                                        + " WHERE ERR_NBCHAMPS=1 OR ERR_PRESNUMADMNUMRSS=1 OR ERR_RATTACHMENTIMPOS=1 OR ERR_RATTACHMULTIPLE=1 OR ERR_NUMENQMULTRSS=1 ORDER BY NUMLIGNE";


                    cmd = null;
                    dr = null;

                    try
                    {
                        cnx = new OleDbConnection(_sDataConnexion);
                        cmd = new OleDbCommand(sSqlCorresp3, cnx);
                        cnx.Open();
                        dr = cmd.ExecuteReader();

                        string chaineligne = string.Empty;
                        int _nbchampsenerr = 0;

                        while (dr.Read())
                        {
                            chaineligne = string.Empty;
                            _nbchampsenerr = 0;

                            // Codes follow the column order of CORRESP_EXP; further down, NUMADM
                            // is read at ordinal 2 and NUMRSS at ordinal 3.
                            for (int t = 0; t < dr.FieldCount; t++)
                            {
                                string _nomerr = string.Empty;

                                switch (dr.GetName(t))
                                {
                                    case "ERR_NBCHAMPS":
                                        _nomerr = ((int)erreursCORRESP.ERRCORRESP_NBCHAMPS).ToString();
                                        break;
                                    case "ERR_PRESNUMADMNUMRSS":
                                        _nomerr = ((int)erreursCORRESP.ERRCORRESP_PRESNUMADMNUMRSS).ToString();
                                        break;
                                    case "ERR_RATTACHMENTIMPOS":
                                        _nomerr = ((int)erreursCORRESP.ERRCORRESP_ERR_RATTACHMENTIMPOS).ToString();
                                        break;
                                    case "ERR_RATTACHMULTIPLE":
                                        _nomerr = ((int)erreursCORRESP.ERRCORRESP_ERR_RATTACHMENTMULTIPLE).ToString();
                                        break;
                                    case "ERR_NUMENQMULTRSS":
                                        _nomerr = ((int)erreursCORRESP.ERRCORRESP_ERR_NUMENQMULTRSS).ToString();
                                        break;
                                    default:
                                        break;

                                }

                                if ((_nomerr != string.Empty) && (!dr.IsDBNull(t)) && ((int)dr.GetValue(t) == 1))
                                {
                                    chaineligne = chaineligne + ";" + _nomerr;
                                    _nbchampsenerr++;
                                }

                            }

                            // Prepended in turn, so each line reads
                            // NUMLIGNE;NUMRSS;NUMADM;count;codes.
                            chaineligne = _nbchampsenerr.ToString() + chaineligne;

                            chaineligne = (dr.IsDBNull(2) ? "" : dr["NUMADM"]) + ";" + chaineligne;

                            chaineligne = (dr.IsDBNull(3) ? "" : dr["NUMRSS"]) + ";" + chaineligne;

                            int _numligne = Convert.ToInt32(dr["NUMLIGNE"]);
                            chaineligne = _numligne.ToString() + ";" + chaineligne;

                            rapportdetailliste.WriteLine(chaineligne);
                        }
                    }
                    finally
                    {
                        if (dr != null)
                            dr.Close();
                        if (cmd != null)
                            cmd.Dispose();
                        if (cnx != null && cnx.State == ConnectionState.Open)
                            cnx.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure of this pass is wrapped with its message; the finally block closes
                // whatever writers are still open.
                throw new OException("Problème lors du traitement du de correspondance enquête/PMSI" + Environment.NewLine + e.Message, e);
            }
            finally
            {
                if (rapportsynthliste != null)
                    rapportsynthliste.Close();

                if (rapportdetailliste != null)
                    rapportdetailliste.Close();

                if (correspexp != null)
                    correspexp.Close();

                if (srdestination != null)
                    srdestination.Close();

                if (swCorrespDest != null)
                    swCorrespDest.Close();

            }

        }
            
        /// <summary>
        /// Méthode CreerSchemaImportationSIIPS
        /// </summary>
        private void CreerSchemaImportationSIIPS()
        {
            // Génération du schéma de donnée à importer : pour un CSV formaté ANSI en entrée

            StreamWriter os = null;
            // The text driver looks for schema.ini in the folder of the file it imports. The
            // [siips.txt] section declares no header row, ';' as delimiter and ANSI characters. It
            // names 30 columns in the order the reading loop writes them: 21 data fields, then the
            // nine appended ones.
            try
            {
                os = new StreamWriter(_appconfig.sDirWks + "\\" + "schema.ini", false, System.Text.Encoding.Default);

                os.WriteLine("[siips.txt]");
                os.WriteLine("ColNameHeader=False");
                os.WriteLine("Format=Delimited(;)");
                os.WriteLine("MaxScanRows=10");
                os.WriteLine("CharacterSet=ANSI");

                // FINESS is read as 9 characters, the width of the FINESS column in SIIPS_EXP.
                os.WriteLine("col1=FINESS Char Width 9");

                os.WriteLine("col2=US Char Width 20");

                os.WriteLine("col3=NUMRSS Char Width 20");
                os.WriteLine("col4=NUMADM Char Width 20");

                os.WriteLine("col5=DATEENTUM Char Width 10");
                os.WriteLine("col6=DATESORUM Char Width 10");

                // Indicator and variable columns are typed Integer, so an empty field imports as
                // NULL.
                os.WriteLine("col7=CHGTOTSOINBASE Integer");
                os.WriteLine("col8=CHGTOTSOINTECH Integer");
                os.WriteLine("col9=CHGTOTSOINEDREL Integer");
                os.WriteLine("col10=INCAPSOINSHYG Integer");
                os.WriteLine("col11=ATTINTEGPEAU Integer");
                os.WriteLine("col12=ALTELIMURFEC Integer");
                os.WriteLine("col13=ALTMOBPHY Integer");
                os.WriteLine("col14=INCAPPARTOTALIM Integer");
                os.WriteLine("col15=ISOLEMSOCIAL Integer");
                os.WriteLine("col16= ALTOPERPENSEE Integer");
                os.WriteLine("col17= PERTESPOIR Integer");
                os.WriteLine("col18= ANXIETEPEUR Integer");
                os.WriteLine("col19= MANQUECONNAISS Integer");
                os.WriteLine("col20= COMPLICPOSTOP Integer");
                os.WriteLine("col21= DOULEUR Integer");

                // col22 to col30 must stay in the order the checks append them. NBJOURS_US sits
                // between ERR_DATENTSUPDATESOR and ERR_PRESNUMADMNUMRSS because the ordering check
                // writes it right after its own flag.
                os.WriteLine("col22= ERR_NBCHAMPS Integer");
                os.WriteLine("col23= ERR_FORMATDATES Integer");
                os.WriteLine("col24= ERR_DATENTSUPDATESOR Integer");
                os.WriteLine("col25= NBJOURS_US Integer");
                os.WriteLine("col26= ERR_PRESNUMADMNUMRSS Integer");
                os.WriteLine("col27= ERR_CODEUNITESOINSABS Integer");
                os.WriteLine("col28= ERR_INDICSIIPSVALERRON Integer");
                os.WriteLine("col29= ERR_VARCOMPLVALERRON Integer");
                os.WriteLine("col30= NUMLIGNE Integer");

                // The explicit Close flushes the file; the Close in finally then has nothing left
                // to do.
                os.Close();

            }
            finally
            {
                if (os != null)
                    os.Close();
            }
        }

        /// <summary>
        /// Méthode ControleIndicSiips
        /// </summary>
        /// <returns></returns>
        private int ControleIndicSiips()
        {
            // -1 : le champ n'existe pas -> Redondance avec le controle Nombre de champs
            // 0 : les champs sont des entiers positifs ou nuls -> ok
            // 1 : un champ n'est pas un entier positif ou nul -> problème

            int _valttest=0;

            // Checks indices 6 to 8 in order and stops at the first non-zero result, so a bad
            // value before a missing field returns 1. An empty field fails int.TryParse and gives
            // 1. Example: 8 fields with valid values at 6 and 7 give -1 at index 8.
            int valeur=0;

            for (int i=6;i<=8;i++)
            {
                if (_nbchampsLus>=(i+1))
                {
                    if (int.TryParse(_leschampsLus[i],out valeur)==false)
                    {
                        _valttest = 1;
                        break;
                    }

                    // Negative numbers parse but are refused, so only integers of 0 or more pass.
                    if (valeur < 0)
                    {
                        _valttest = 1;
                        break;
                    }
                }
                else
                {
                    _valttest = -1;
                    break;
                }

            }

            return _valttest;
        }

        /// <summary>
        /// Méthode ControleVariablesComplementaires
        /// </summary>
        /// <returns></returns>
        private int ControleVariablesComplementaires()
        {
            // -1 : le champ n'existe pas -> Redondance avec le controle Nombre de champs
            // 0 : les champs renseignés valent 0, 1, 2 ou 3 -> ok
            // 1 : un champ renseigné est different de 0, 1, 2 et 3 -> problème

            int _valttest = 0;

            // Checks indices 9 to 20 and stops at the first problem. An empty field is accepted;
            // any other value must be 0, 1, 2 or 3, so "4" or "x" returns 1. A line of 20 fields
            // that passes indices 9 to 19 returns -1 at index 20.
            int valeur = 0;

            for (int i = 9; i <= (NB_CHAMPS_SIIPS-1); i++)
            {
                if (_nbchampsLus >=(i+1))
                {
                    if (_leschampsLus[i] != "")
                    {
                        if (int.TryParse(_leschampsLus[i], out valeur) == false)
                        {
                            _valttest = 1;
                            break;
                        }

                        // The allowed set is exactly 0 to 3; negative values fail here too.
                        if (valeur !=0 && valeur !=1 && valeur != 2 && valeur != 3)
                        {
                            _valttest = 1;
                            break;
                        }
                    }
                }
                else
                {
                    _valttest = -1;
                    break;
                }
            }

            return _valttest;
        }

        /// <summary>
        /// Méthode CreerSchemaImportationCorresp
        /// </summary>
        private void CreerSchemaImportationCorresp()
        {
            // Génération du schéma de donnée à importer : pour un CSV formaté ANSI en entrée

            StreamWriter os = null;
            try
            {
                // Overwrites schema.ini with the [correspondance.txt] section only: three text
                // fields, then the two flags and NUMLIGNE appended by the reading loop.
                os = new StreamWriter(_appconfig.sDirWks + "\\" + "schema.ini", false, System.Text.Encoding.Default);

                os.WriteLine("[correspondance.txt]");
                os.WriteLine("ColNameHeader=False");
                os.WriteLine("Format=Delimited(;)");
                os.WriteLine("MaxScanRows=10");
                os.WriteLine("CharacterSet=ANSI");

                os.WriteLine("col1=NUMADM Char Width 20");
                os.WriteLine("col2=NUMRSS Char Width 20");
                os.WriteLine("col3=NUMSEQENQ Char Width 20");

                os.WriteLine("col4= ERR_NBCHAMPS Integer");
                os.WriteLine("col5= ERR_PRESNUMADMNUMRSS Integer");
                os.WriteLine("col6= NUMLIGNE Integer");

                os.Close();

            }
            finally
            {
                if (os != null)
                    os.Close();
            }
        }

        /// <summary>
        /// Méthode GenererFichierErreurExporte
        /// </summary>
        private void GenererFichierErreurExporte()
        {
            // Génération du fichier des erreurs non bloquantes par RSA pour les fichiers SIIPS
            StreamWriter swErreurExporte = null;

            OleDbCommand cmd = null;
            OleDbDataReader dr = null;
            OleDbConnection cnx = null;

            // Reads SIIPS_EXP as left by TraiterSIIPS and writes siipscorresp_err.txt, one line
            // for each FINESS and NUMRSA among exportable records, with the count and codes of
            // their non-blocking errors.
            string repTravail = _appconfig.sDirWks;

            bool fichiericolvide = true;

            try
            {
                swErreurExporte = new StreamWriter(repTravail + "\\" + "siipscorresp_err.txt", false, System.Text.Encoding.Default);

                // Same filter as the SIIPS export, grouped by FINESS and NUMRSA; each SUM counts
                // the records of that RSA flagged for one code.
                String sSqlSiips = "SELECT FINESS,NUMRSA,SUM(ERR_CODEUNITESOINSABS) AS ERRUS,SUM(ERR_INDICSIIPSVALERRON) AS ERRIND,SUM(ERR_VARCOMPLVALERRON) AS ERRVARCOMP,SUM(ERR_SEQUENCEMENT) AS ERRSEQ,SUM(ERR_NBJOURSSIIPSSUPNBJOURSPMSI) AS ERRNBJPMSI FROM SIIPS_EXP WHERE ERR_NBCHAMPS=0 AND ERR_FORMATDATES=0 AND ERR_DATENTSUPDATESOR=0 AND ERR_PRESNUMADMNUMRSS=0 AND ERR_FINESSERRONNE IS NULL AND ERR_RATTACHMENTIMPOS=0 AND ERR_DATEENTSTRICTINFPMSI IS NULL AND ERR_DATESORSTRICTSUPPMSI IS NULL GROUP BY FINESS,NUMRSA ORDER BY NUMRSA";
                
                cmd = null;
                dr = null;

                try
                {
                    cnx = new OleDbConnection(_sDataConnexion);
                    cmd = new OleDbCommand(sSqlSiips, cnx);
                    cnx.Open();
                    dr = cmd.ExecuteReader();

                    string tstcomp = string.Empty;

                    int berr20 = 0;
                    int berr21 = 0;
                    int berr22 = 0;
                    int berr23 = 0;
                    int berr24 = 0;


                    while (dr.Read())
                    {
                        fichiericolvide = false;

                        tstcomp = string.Empty;

                        // Ordinals 2 to 6 are the five sums in select order; a NULL sum, where no
                        // record was flagged, counts as 0.
                        berr20 = dr.IsDBNull(2) ? 0 : Convert.ToInt32(dr["ERRUS"]);

                        // Each code is repeated once per flagged record: two records with an empty
                        // US and one with a sequencing error give "3;20;20;23".
                        for (int i = 0; i < berr20; i++)
                        {
                            tstcomp = tstcomp + ";" + ((int)erreursSIIPS.ERRSIIPS_ABSUS).ToString();
                        }

                        berr21 = dr.IsDBNull(3) ? 0 : Convert.ToInt32(dr["ERRIND"]);


                        for (int i = 0; i < berr21; i++)
                        {
                            tstcomp = tstcomp + ";" + ((int)erreursSIIPS.ERRSIIPS_VALINDIC).ToString();
                        }

                        berr22 = dr.IsDBNull(4) ? 0 : Convert.ToInt32(dr["ERRVARCOMP"]);


                        for (int i = 0; i < berr22; i++)
                        {
                            tstcomp = tstcomp + ";" + ((int)erreursSIIPS.ERRSIIPS_VALVARCOMPL).ToString();
                        }

                        berr23 = dr.IsDBNull(5) ? 0 : Convert.ToInt32(dr["ERRSEQ"]);

                        for (int i = 0; i < berr23; i++)
                        {
                            tstcomp = tstcomp + ";" + ((int)erreursSIIPS.ERRSIIPS_SEQUENCEMENT).ToString();
                        }

                        berr24 = dr.IsDBNull(6) ? 0 : Convert.ToInt32(dr["ERRNBJPMSI"]);

                        for (int i = 0; i < berr24; i++)
                        {
                            tstcomp = tstcomp + ";" + ((int)erreursSIIPS.ERRSIIPS_NBJOURSPMSI).ToString();
                        }

                        // The total comes first, so an RSA without any non-blocking error still
                        // gets a line ending in "0".
                        int _netot = berr20 + berr21 + berr22 + berr23 + berr24;

                        tstcomp = _netot.ToString() + tstcomp;

                        // Same first four fields as siips_exp.txt: FINESS, padded period, padded
                        // year and 10-digit NUMRSA.
                        swErreurExporte.WriteLine("{0};{1};{2};{3};{4}",
                            dr["FINESS"],
                            periode.PadLeft(2, '0'),
                            annee.PadLeft(4, '0'),
                            dr["NUMRSA"].ToString().PadLeft(10, '0'),
                            tstcomp);

                    }
                }
                finally
                {
                    if (dr != null)
                        dr.Close();
                    if (cmd != null)
                        cmd.Dispose();
                    if (cnx != null && cnx.State == ConnectionState.Open)
                        cnx.Close();
                }

                swErreurExporte.Close();
                swErreurExporte = null;
            
                // fichiericolvide stays true only when the query returned no group, in which case
                // the empty file is deleted.
                if (fichiericolvide)
                    File.Delete(repTravail + "\\" + "siipscorresp_err.txt");


            }
            finally
            {
                if (swErreurExporte != null)
                    swErreurExporte.Close();
              
            }
        }      

        #endregion
    }
}
