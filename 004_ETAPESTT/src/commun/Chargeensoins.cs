/*
 * Validates care-load input files for one establishment and period, turns them into export files
 * and control reports, and uses an OLE DB database as its working area. TraitChargeEnSoins parses
 * the parameter string, runs the SIIPS pass over a directory, then the correspondence pass over
 * one file. Each pass converts input to ANSI, appends error-flag columns per line, imports through
 * a schema.ini, links rows to RSA_ADM with SQL updates, then writes exports, a summary log and a
 * detail CSV. The per-line checks read the split fields from shared instance fields, so they must
 * run right after each split.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;
using QUATEVIA.API.PP.UTILS.BD;
using System.Data.OleDb;
using System.Data;
using System.Globalization;

namespace commun
{
    class Chargeensoins
    {
        /// <summary>
        /// Line-length bounds passed to the Any2ansi conversion, the first pair for SIIPS files and
        /// the second pair for the correspondence file.
        /// </summary>
        private const int LG_MIN_SIIPS = 0;
        private const int LG_MAX_SIIPS = 150;
        private const int LG_MIN_CORRESP = 0;
        private const int LG_MAX_CORRESP = 150;
        /// <summary>
        /// Expected field count of a SIIPS line: shorter lines are padded to it and longer ones cut
        /// to it, both flagged in ERR_NBCHAMPS. It is also the last field number
        /// ControleVariablesComplementaires checks, so fields 10 to 21 are the complementary
        /// variables.
        /// </summary>
        public const int NB_CHAMPS_SIIPS = 21;
        /// <summary>
        /// Expected field count of a correspondence line (NUMADM, NUMRSS, NUMSEQENQ), used the same
        /// way as NB_CHAMPS_SIIPS.
        /// </summary>
        public const int NB_CHAMPS_CORRESP = 3;
        /// <summary>
        /// Supplies sDirWks, the work directory where every intermediate, schema, export and log
        /// file is written; it must be assigned before TraitChargeEnSoins, since both passes read
        /// it first.
        /// </summary>
        private configuration.OConfig _appconfig;
        public configuration.OConfig appconfig
        {
            get
            {
                return _appconfig;
            }
            set
            {
                _appconfig = value;
            }
        }

        /// <summary>
        /// Connection string used both by BDLib and by the direct OleDbConnection objects; it is
        /// write-only, so callers set it through sDataConnexion before processing. The queries join
        /// to RSA_ADM in this same database.
        /// </summary>
        private string _sDataConnexion = String.Empty;
        public string sDataConnexion
        {
            set
            {
                _sDataConnexion = value;
            }
        }
        /// <summary>
        /// Fields of the line being checked, as split on ';'. They are overwritten for every line
        /// and read by ControleIndicSiips and ControleVariablesComplementaires; _nbchampsLus keeps
        /// the count before padding or truncation, so those checks see the raw line.
        /// </summary>
        private string[] _leschampsLus;
        private int _nbchampsLus;
        /// <summary>
        /// Holds the line just read, then is extended in place with the flag columns before being
        /// written to the import file.
        /// </summary>
        private string _ligneSiipsLue = String.Empty;
        /// <summary>
        /// Names of the SIIPS files in processing order; position n-1 holds the file imported with
        /// IDFICHIER n, which is how the detail CSV recovers a file name.
        /// </summary>
        private ArrayList _lesNomsDeFichiers = new ArrayList();
        /// <summary>
        /// Counters filled by the export and summary queries and used for the totals and
        /// percentages of the synthesis log.
        /// </summary>
        private int _nbsiips_exportes = 0;
        private int _nbtotenregsiipslus = 0;
        private string _ligneCorrespLue = String.Empty;
        private int _nbcorresp_exportes = 0;
        private int _nbtotenregcorresplus = 0;
        /// <summary>
        /// Culture used with the exact pattern dd/MM/yyyy, so only day/month/year dates with a
        /// four-digit year parse.
        /// </summary>
        CultureInfo enFR = new CultureInfo("fr-FR");

        /// <summary>
        /// Overwritten by TraitChargeEnSoins from the parameter string and written into the export
        /// lines.
        /// </summary>
        public string numfiness = "999999999";
        public string annee = "9999";
        public string periode = "99";
        /// <summary>
        /// Set by TraitChargeEnSoins only after the path has been found to exist; TraiterSIIPS
        /// reads RepSIIPS and the correspondence pass reads FichierCorrespondance.
        /// </summary>
        public string RepSIIPS = String.Empty;
        public string FichierCorrespondance = String.Empty;

        /// <summary>
        /// Error numbers printed in the logs and in the per-RSA error file. Codes 1 to 8 are
        /// reported as blocking (the row is not exported) and 20 to 24 as non-blocking (the row is
        /// still exported); each maps to one ERR_ column of SIIPS_EXP.
        /// </summary>
        public enum erreursSIIPS
        {
            ERRSIIPS_NBCHAMPS = 1,
            ERRSIIPS_FORMATDATES = 2,
            ERRSIIPS_DATENTSUPDATESOR = 3,
            ERRSIIPS_PRESNUMADMNUMRSS = 4,
            ERRSIIPS_ERR_RATTACHMENTIMPOS = 5,
            ERRSIIPS_ERR_DATEENTSTRICTINFPMSI = 6,
            ERRSIIPS_ERR_DATESORSTRICTSUPPMSI = 7,
            ERRSIIPS_ERR_FINESSERRONE = 8,
            ERRSIIPS_ABSUS = 20,
            ERRSIIPS_VALINDIC = 21,
            ERRSIIPS_VALVARCOMPL = 22,
            ERRSIIPS_SEQUENCEMENT = 23,
            ERRSIIPS_NBJOURSPMSI = 24
        }
        /// <summary>
        /// Error numbers for the correspondence file, all reported as blocking; each maps to one
        /// ERR_ column of CORRESP_EXP.
        /// </summary>
        public enum erreursCORRESP
        {
            ERRCORRESP_NBCHAMPS=41,
            ERRCORRESP_PRESNUMADMNUMRSS=42,
            ERRCORRESP_ERR_RATTACHMENTIMPOS=43,
            ERRCORRESP_ERR_RATTACHMENTMULTIPLE=44,
            ERRCORRESP_ERR_NUMENQMULTRSS=45
        }

        public Chargeensoins()
        {
        }
        /// <summary>
        /// Entry point. sParam must have at least three dot-separated parts, read as establishment
        /// number, year and period; fewer parts throw IndexOutOfRangeException before any file is
        /// touched. The SIIPS pass runs first and creates the summary log that the correspondence
        /// pass appends to; either pass is skipped when its path is empty, null or missing.
        /// </summary>
        public void TraitChargeEnSoins(string sParam, string sRepSiips, string sFicCorrespEnqPMSI)
        {
            string[] lesparams;
            // Example: "A.B.C" gives numfiness A, annee B and periode C; parts after the third are
            // ignored.
            lesparams = sParam.Split('.');
            numfiness = lesparams[0];
            annee = lesparams[1];
            periode = lesparams[2];
            // A null path passes the empty-string test but Directory.Exists returns false for it,
            // so the pass is skipped.
            if (sRepSiips!=String.Empty && Directory.Exists(sRepSiips))
            {
                RepSIIPS = sRepSiips;
                TraiterSIIPS();
            }
            if (sFicCorrespEnqPMSI != String.Empty && File.Exists(sFicCorrespEnqPMSI))
            {
                FichierCorrespondance = sFicCorrespEnqPMSI;
                TraiterFichierCorrespondance(sFicCorrespEnqPMSI);
            }
            
        }
        /// <summary>
        /// Runs the SIIPS pass. Each file of RepSIIPS is converted, flag-annotated and imported,
        /// then appended to SIIPS_EXP under a file number; SQL updates and a grouped DataSet loop
        /// add the cross-file checks, and the results feed siips_exp.txt, the synthesis log, the
        /// detail CSV and finally the per-RSA error file. Any failure is rethrown as an OException
        /// and the finally block closes every stream still open.
        /// </summary>
        private void TraiterSIIPS()
        {
            DirectoryInfo diSIIPS = null;
            FileInfo[] fic = null;
            QUATEVIA.API.PP.UTILS.Any2ansi any2ansi = null;
            StreamWriter swlogsynth = null;
            StreamWriter swsiipsexp = null;
            StreamWriter swsiipsdetaillogcsv = null;
            StreamReader srficsiipsansi = null;
            StreamWriter swfichier = null;
            int k = 0;
            int iRetourControles = 0;

            try
            {
                String RepWksP = appconfig.sDirWks;
                // The synthesis log is created fresh (append false) here; the correspondence pass
                // later reopens it in append mode.
                swlogsynth = new StreamWriter(RepWksP + "\\siips.synth.log.txt", false, System.Text.Encoding.Default);
                diSIIPS = new DirectoryInfo(RepSIIPS);
                fic = diSIIPS.GetFiles("*.*");
                // An empty directory only writes a note to the log; the return still runs the
                // finally block, which closes the log.
                if (fic.GetLength(0) == 0)
                {
                    swlogsynth.WriteLine("Aucun fichier dans le répertoire SIIPS");
                    return;
                }

                // Files are processed in name order through String.CompareTo, which is
                // culture-sensitive; this order fixes the IDFICHIER numbers and the file order in
                // the detail CSV.
                Array.Sort<FileInfo>(fic, delegate(FileInfo x, FileInfo y) { return x.Name.CompareTo(y.Name); });

                any2ansi = new QUATEVIA.API.PP.UTILS.Any2ansi();

                BDLib oBD = new BDLib(_sDataConnexion);
                // SIIPS_EXP is dropped and recreated so every run starts from an empty table.
                // IDSIIPS is an autonumber COUNTER that later keys the DataSet updates, and the
                // ERR_ columns after the imported ones start NULL and are set by the SQL checks.
                oBD.doREQ_ACT("DROP TABLE SIIPS_EXP");
                oBD.doREQ_ACT("CREATE TABLE SIIPS_EXP (IDSIIPS COUNTER,NUMLIGNE INTEGER,IDFICHIER INTEGER,FINESS TEXT(9),US TEXT(20),NUMRSS TEXT(20),NUMADM TEXT(20), NUMRSA LONG,DATEENTUM TEXT(10),DATESORUM TEXT(10),NBJOURS_US INTEGER,CHGTOTSOINBASE INTEGER,CHGTOTSOINTECH INTEGER,CHGTOTSOINEDREL INTEGER,INCAPSOINSHYG INTEGER,ATTINTEGPEAU INTEGER,ALTELIMURFEC INTEGER,ALTMOBPHY INTEGER,INCAPPARTOTALIM INTEGER,ISOLEMSOCIAL INTEGER,ALTOPERPENSEE INTEGER,PERTESPOIR INTEGER,ANXIETEPEUR INTEGER,MANQUECONNAISS INTEGER,COMPLICPOSTOP INTEGER,DOULEUR INTEGER,ERR_NBCHAMPS INTEGER,ERR_FORMATDATES INTEGER,ERR_DATENTSUPDATESOR INTEGER,ERR_PRESNUMADMNUMRSS INTEGER,ERR_CODEUNITESOINSABS INTEGER,ERR_INDICSIIPSVALERRON INTEGER,ERR_VARCOMPLVALERRON INTEGER,ERR_FINESSERRONNE INTEGER,ERR_RATTACHMENTIMPOS INTEGER,ERR_DATEENTSTRICTINFPMSI INTEGER,ERR_DATESORSTRICTSUPPMSI INTEGER,ERR_SEQUENCEMENT INTEGER,ERR_NBJOURSSIIPSSUPNBJOURSPMSI INTEGER)");

                // schema.ini is written before any import; its column list must match the 30
                // fields each line of siips.txt receives below. The correspondence pass later
                // overwrites the same file.
                CreerSchemaImportationSIIPS();

                _lesNomsDeFichiers.Clear();
                foreach (FileInfo fi in fic)
                {
                    // k is incremented right after the insert, so the first file gets IDFICHIER 1
                    // in the INSERT below while its name sits at index 0.
                    _lesNomsDeFichiers.Insert(k, fi.Name);
                    k += 1;
                    long lTotalSynthese = 0;
                    long lNbErr = 0;
                    long lNbIgnore = 0;

                    // Converts the file into siips_ansi.txt, reused for every file, with its own
                    // conversion log; a nonzero return code aborts the whole pass.
                    int r = any2ansi.any2ansi(fi.FullName, RepWksP + "\\siips_ansi.txt", RepWksP + "\\siips_ansi.log.txt", true, LG_MIN_SIIPS, LG_MAX_SIIPS, ref lTotalSynthese, ref lNbIgnore, ref lNbErr);
                    if (r != 0)
                    {
                        throw new OException(" Problème de lecture du fichier SIIPS : " + fi.Name);

                    }
                    // When ignored plus errored lines equal the total, nothing usable remains and
                    // the pass stops; an empty input file (0 = 0 + 0) also stops here.
                    if ((lNbIgnore + lNbErr) == lTotalSynthese)
                    {
                        throw new OException(" Problème de lecture du fichier SIIPS : " + fi.Name);
                    }
                    //On ajoute une colonne erreur indentifiant le nombre de zone attendue du format
                    //on detecte les séjour inexistant dans le Pmsi de l'établissement
                    //on jette les champs erreurs non utilisés
                    srficsiipsansi = new StreamReader(RepWksP + "\\siips_ansi.txt", System.Text.Encoding.Default);
                    swfichier = new StreamWriter(RepWksP + "\\siips.txt", false, System.Text.Encoding.Default);
                    _ligneSiipsLue = String.Empty;
                    _nbchampsLus = 0;
                    // Counts every line read, blank ones included, so NUMLIGNE matches the
                    // physical line number in the converted file even though blank lines are not
                    // written.
                    int _iNumLigne = 0;
                    while ((_ligneSiipsLue = srficsiipsansi.ReadLine()) != null)
                    {
                        _iNumLigne += 1;
                        if (_ligneSiipsLue.Length != 0)
                        {
                            // Each branch below first appends ERR_NBCHAMPS; the raw array and
                            // count stay untouched, so later checks work on the original fields.
                            _leschampsLus = _ligneSiipsLue.Split(';');
                            _nbchampsLus = _leschampsLus.GetLength(0);
                            if (_nbchampsLus < NB_CHAMPS_SIIPS)
                            {
                                // PadRight with a width of 21 minus the count yields that many
                                // semicolons: 18 fields give ";;;", taking the line to 21 fields,
                                // then ";1" sets the flag.
                                _ligneSiipsLue += ";".PadRight(NB_CHAMPS_SIIPS - _nbchampsLus, ';');
                                _ligneSiipsLue += ";";
                                _ligneSiipsLue += "1";
                            }
                            else if (_nbchampsLus > NB_CHAMPS_SIIPS)
                            {
                                // Keeps only the first 21 fields, so with 23 fields the last two
                                // are dropped before ";1" is appended.
                                string sligne = string.Empty;
                                for (int i = 0; i < NB_CHAMPS_SIIPS - 1; i++)
                                {
                                    sligne += _leschampsLus[i] + ";";
                                }
                                sligne += _leschampsLus[NB_CHAMPS_SIIPS - 1];
                                _ligneSiipsLue = sligne;
                                _ligneSiipsLue += ";";
                                _ligneSiipsLue += "1";
                            }
                            else
                            {
                                // Exactly 21 fields: ERR_NBCHAMPS is 0.
                                _ligneSiipsLue += ";";
                                _ligneSiipsLue += "0";
                            }
                            // ERR_FORMATDATES column, from fields 5 and 6 (entry and exit dates).
                            // An unparseable entry or exit gives 1 and two valid dates give 0; the
                            // column stays empty when field 5 is missing, or when the entry parses
                            // and field 6 is missing. Only the 0 case sets blDatesValides.
                            DateTime datetmpentum = DateTime.Today;
                            DateTime datetmpsorum = DateTime.Today;
                            bool blDatesValides = false;
                            if (_nbchampsLus >= 5)
                            {
                                if (DateTime.TryParseExact(_leschampsLus[4], "dd/MM/yyyy", enFR, DateTimeStyles.None, out datetmpentum) == false)
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "1";
                                }
                                else
                                {
                                    if (_nbchampsLus >= 6)
                                    {
                                        if (DateTime.TryParseExact(_leschampsLus[5], "dd/MM/yyyy", enFR, DateTimeStyles.None, out datetmpsorum) == false)
                                        {
                                            _ligneSiipsLue += ";";
                                            _ligneSiipsLue += "1";
                                        }
                                        else
                                        {
                                            _ligneSiipsLue += ";";
                                            _ligneSiipsLue += "0";
                                            blDatesValides = true;
                                        }
                                    }
                                    else
                                    {
                                        // Entry date valid but no exit field: the flag column is
                                        // left empty rather than 0 or 1.
                                        _ligneSiipsLue += ";";
                                    }
                                }
                            }
                            else
                            {
                                _ligneSiipsLue += ";";
                            }
                            // ERR_DATENTSUPDATESOR and NBJOURS_US columns: both empty without two
                            // valid dates; 1 with an empty day count when entry is after exit;
                            // otherwise 0 followed by the day count.
                            if (blDatesValides == false)
                            {
                                _ligneSiipsLue += ";";
                                _ligneSiipsLue += ";";
                            }
                            else
                            {
                                if (datetmpentum.CompareTo(datetmpsorum) > 0)
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "1";
                                    _ligneSiipsLue += ";";
                                }
                                else
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "0";
                                    _ligneSiipsLue += ";";

                                    // Day count is exit minus entry: entry on the 1st and exit on
                                    // the 5th of the same month give 4, and the same day for both
                                    // gives 0.
                                    TimeSpan dureeUm = datetmpsorum - datetmpentum;

                                    _ligneSiipsLue += (int)dureeUm.TotalDays;
                                }
                            }
                            // ERR_PRESNUMADMNUMRSS column from field 3 (NUMRSS) and field 4
                            // (NUMADM): 0 when either is non-empty, 1 when both are empty, and
                            // empty when the line is too short to decide.
                            if (_nbchampsLus >= 3)
                            {
                                if (_leschampsLus[2] != "")
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "0";
                                }
                                else
                                {
                                    if (_nbchampsLus >= 4)
                                    {
                                        if (_leschampsLus[3] != "")
                                        {
                                            _ligneSiipsLue += ";";
                                            _ligneSiipsLue += "0";
                                        }
                                        else
                                        {
                                            _ligneSiipsLue += ";";
                                            _ligneSiipsLue += "1";
                                        }
                                    }
                                    else
                                    {
                                        _ligneSiipsLue += ";";

                                    }

                                }
                            }
                            else
                            {
                                _ligneSiipsLue += ";";
                            }
                            // ERR_CODEUNITESOINSABS column from field 2 (US): 1 when it is empty,
                            // 0 otherwise, and empty when the field is absent.
                            if (_nbchampsLus >= 2)
                            {
                                if (_leschampsLus[1] != "")
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "0";
                                }
                                else
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "1";
                                }
                            }
                            else
                            {
                                _ligneSiipsLue += ";";
                            }
                            // ERR_INDICSIIPSVALERRON column: -1 (missing field) leaves it empty,
                            // while 0 or 1 is written as is.
                            iRetourControles = ControleIndicSiips();
                            if (iRetourControles == -1)
                            {
                                _ligneSiipsLue += ";";
                            }
                            else
                            {
                                if (iRetourControles == 0)
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "0";
                                }
                                else
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "1";
                                }
                            }
                            // ERR_VARCOMPLVALERRON column, with the same mapping; with fewer than
                            // 21 fields the result is usually -1, so the flag stays empty.
                            iRetourControles = ControleVariablesComplementaires();
                            if (iRetourControles == -1)
                            {
                                _ligneSiipsLue += ";";
                            }
                            else
                            {
                                if (iRetourControles == 0)
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "0";
                                }
                                else
                                {
                                    _ligneSiipsLue += ";";
                                    _ligneSiipsLue += "1";
                                }
                            }

                            // NUMLIGNE is the 30th and last column, matching col30 of schema.ini;
                            // any change to the order of appended columns has to be made in the
                            // schema in the same way.
                            _ligneSiipsLue += ";" + _iNumLigne.ToString();
                            swfichier.WriteLine(_ligneSiipsLue);
                        }
                    }

                    swfichier.Close();
                    srficsiipsansi.Close();

                    try
                    {
                        // Loads siips.txt into SIIPS_IMP using the semicolon separator; a failure
                        // names the source file in the OException.
                        oBD.ImporterFichier(RepWksP + "\\siips.txt", "SIIPS_IMP", SEP_CHAMP.P_ADDIN_P_POINT_VIRGULE);
                    }
                    catch (Exception _e)
                    {
                        throw new OException("Problème lors de l'importation dans la base du fichiers SIIPS " + fi.Name, _e);
                    }
                    // Copies this file's rows into SIIPS_EXP, stamping IDFICHIER with k and
                    // trimming NUMRSS and NUMADM. NUMRSA and the flags computed later by SQL are
                    // inserted as NULL, so later updates can test IS NULL.
                    oBD.doREQ_ACT("INSERT INTO SIIPS_EXP SELECT NUMLIGNE," + k + " AS IDFICHIER,FINESS,US,TRIM(SIIPS_IMP.NUMRSS) AS NUMRSS,TRIM(SIIPS_IMP.NUMADM) AS NUMADM,NULL AS NUMRSA,DATEENTUM,DATESORUM,NBJOURS_US,CHGTOTSOINBASE,CHGTOTSOINTECH,CHGTOTSOINEDREL,INCAPSOINSHYG,ATTINTEGPEAU,ALTELIMURFEC,ALTMOBPHY,INCAPPARTOTALIM,ISOLEMSOCIAL,ALTOPERPENSEE,PERTESPOIR,ANXIETEPEUR,MANQUECONNAISS,COMPLICPOSTOP,DOULEUR "
                        + ",ERR_NBCHAMPS,ERR_FORMATDATES,ERR_DATENTSUPDATESOR,ERR_PRESNUMADMNUMRSS,ERR_CODEUNITESOINSABS,ERR_INDICSIIPSVALERRON,ERR_VARCOMPLVALERRON,NULL AS ERR_FINESSERRONNE,NULL AS ERR_RATTACHMENTIMPOS,NULL AS ERR_DATEENTSTRICTINFPMSI,NULL AS ERR_DATESORSTRICTSUPPMSI,NULL AS ERR_SEQUENCEMENT,NULL AS ERR_NBJOURSSIIPSSUPNBJOURSPMSI FROM SIIPS_IMP ");

                }

                // A row whose FINESS is missing or differs from numfiness gets ERR_FINESSERRONNE =
                // 1; matching rows keep NULL, which the later queries treat as no error. Quotes
                // are doubled inside the literal.
                oBD.doREQ_ACT("UPDATE SIIPS_EXP SET ERR_FINESSERRONNE=1 WHERE FINESS IS NULL OR FINESS<>'" + numfiness.Replace("'", "''") + "'");

                // First link: a row whose NUMRSS equals a trimmed RSA_ADM.NORSS gets that NORSA
                // and ERR_RATTACHMENTIMPOS = 0. Rows with a wrong FINESS are not linked by any of
                // these updates and keep NULL, which excludes them from export.
                oBD.doREQ_ACT("UPDATE SIIPS_EXP,RSA_ADM SET SIIPS_EXP.NUMRSA=RSA_ADM.NORSA,SIIPS_EXP.ERR_RATTACHMENTIMPOS=0 WHERE (ERR_FINESSERRONNE IS NULL) AND (TRIM(RSA_ADM.NORSS)=SIIPS_EXP.NUMRSS)");

                // Still-unlinked rows whose NUMADM has no RSA_ADM.ADMNOSEJ get 1.
                oBD.doREQ_ACT("UPDATE SIIPS_EXP SET SIIPS_EXP.ERR_RATTACHMENTIMPOS=1 WHERE (ERR_FINESSERRONNE IS NULL) AND (SIIPS_EXP.ERR_RATTACHMENTIMPOS IS NULL) AND IDSIIPS IN(SELECT IDSIIPS FROM SIIPS_EXP S LEFT JOIN RSA_ADM R ON S.NUMADM = R.ADMNOSEJ WHERE R.ADMNOSEJ IS NULL)");

                // Still-unlinked rows whose NUMADM matches more than one RSA_ADM row also get 1;
                // this must run before the next update, so that only an unambiguous NUMADM is used
                // for linking.
                oBD.doREQ_ACT("UPDATE SIIPS_EXP SET SIIPS_EXP.ERR_RATTACHMENTIMPOS=1 WHERE (ERR_FINESSERRONNE IS NULL) AND (SIIPS_EXP.ERR_RATTACHMENTIMPOS IS NULL) AND IDSIIPS IN(SELECT IDSIIPS FROM SIIPS_EXP S INNER JOIN RSA_ADM R ON S.NUMADM = R.ADMNOSEJ GROUP BY S.IDSIIPS HAVING COUNT(*)>1)");

                // Second link, for rows still NULL: through NUMADM, also overwriting NUMRSS with
                // the linked NORSS.
                oBD.doREQ_ACT("UPDATE SIIPS_EXP,RSA_ADM SET SIIPS_EXP.NUMRSA=RSA_ADM.NORSA,SIIPS_EXP.NUMRSS=RSA_ADM.NORSS,SIIPS_EXP.ERR_RATTACHMENTIMPOS=0 WHERE (ERR_FINESSERRONNE IS NULL) AND (SIIPS_EXP.ERR_RATTACHMENTIMPOS IS NULL) AND (RSA_ADM.ADMNOSEJ=SIIPS_EXP.NUMADM)");

                // Range checks against the linked RSA_ADM row, for rows with well-formed dates: an
                // entry before DATENT sets ERR_DATEENTSTRICTINFPMSI and an exit after DATSOR sets
                // ERR_DATESORSTRICTSUPPMSI. CVDate turns the text dates into dates, and equal
                // dates are accepted.
                oBD.doREQ_ACT("UPDATE SIIPS_EXP,RSA_ADM SET SIIPS_EXP.ERR_DATEENTSTRICTINFPMSI=1 WHERE SIIPS_EXP.NUMRSA IS NOT NULL AND SIIPS_EXP.NUMRSA=RSA_ADM.NORSA AND ERR_FORMATDATES=0 AND (CVDate(SIIPS_EXP.DATEENTUM)<CVDate(RSA_ADM.DATENT))");
                oBD.doREQ_ACT("UPDATE SIIPS_EXP,RSA_ADM SET SIIPS_EXP.ERR_DATESORSTRICTSUPPMSI=1 WHERE SIIPS_EXP.NUMRSA IS NOT NULL AND SIIPS_EXP.NUMRSA=RSA_ADM.NORSA AND ERR_FORMATDATES=0 AND (CVDate(SIIPS_EXP.DATESORUM)>CVDate(RSA_ADM.DATSOR))");

                OleDbConnection odbcon = null;
                OleDbDataAdapter odbdadRSA = null;
                OleDbDataReader odbreader = null;
                OleDbCommand odbcommand = null;
                try
                {
                    odbcon = new OleDbConnection(_sDataConnexion);
                    // Loads linked rows with valid dates, sorted by NUMRSA and then by entry and
                    // exit dates, so the rows of one RSA are contiguous and in time order; the
                    // grouping loop below depends on this.
                    odbdadRSA = new OleDbDataAdapter("SELECT * FROM SIIPS_EXP WHERE SIIPS_EXP.NUMRSA IS NOT NULL AND ERR_FORMATDATES=0 ORDER BY NUMRSA,CVDate(DATEENTUM),CVDate(DATESORUM)", odbcon);
                    //commande update
                    odbdadRSA.UpdateCommand = new OleDbCommand("UPDATE SIIPS_EXP SET ERR_SEQUENCEMENT = ?, ERR_NBJOURSSIIPSSUPNBJOURSPMSI = ? WHERE IDSIIPS = ?", odbcon);
                    // OLE DB parameters are positional: the order of the Add calls must follow the
                    // ? placeholders, with IDSIIPS last for the WHERE clause. Each one takes the
                    // current row value of its source column.
                    odbdadRSA.UpdateCommand.Parameters.Add("ERR_SEQUENCEMENT", OleDbType.Integer, 0, "ERR_SEQUENCEMENT");
                    odbdadRSA.UpdateCommand.Parameters.Add("ERR_NBJOURSSIIPSSUPNBJOURSPMSI", OleDbType.Integer, 0, "ERR_NBJOURSSIIPSSUPNBJOURSPMSI");
                    odbdadRSA.UpdateCommand.Parameters.Add("IDSIIPS", OleDbType.Integer, 0, "IDSIIPS");
                    //va rechercher le dataset
                    DataSet dsSIIPS;
                    dsSIIPS = new DataSet();
                    odbdadRSA.Fill(dsSIIPS, "lessiips");
                    // Loop state: ii_numrsap is the RSA of the current group, iinbjoursus the
                    // group's day total, idtdatesor the exit date of the previous row, and
                    // lstdupSsResult the group's rows.
                    bool blpremierrecord = true;
                    int ii_numrsap = 0;
                    int ii_numrsa = 0;
                    int iinbjoursus = 0;
                    int iinbjourspmsi = 0;
                    DateTime idtdatesor = DateTime.Now;
                    DateTime idtdateentorg = DateTime.Now;
                    DateTime idtdatesororg = DateTime.Now;
                    // Create a List of Rows that have duplicates.
                    List<DataRow> lstdupSsResult = new List<DataRow>();
                    DataRow iddrW = null;
                    bool bIsLastRow = false;
                    DataTable dtlessiips = dsSIIPS.Tables["lessiips"];
                    // Runs one step past the last row, so the group in progress is closed on the
                    // extra pass; with no rows at all, that pass reaches the break at once.
                    for (int i = 0, Rows = dtlessiips.Rows.Count; i < (Rows + 1); i++)
                    {
                        if (i < Rows)
                        {
                            iddrW = dtlessiips.Rows[i];
                            ii_numrsa = int.Parse(iddrW["NUMRSA"].ToString());
                        }
                        else
                        {
                            bIsLastRow = true;
                        }
                        // A new group starts at the first row, at a change of NUMRSA, or on the
                        // extra pass.
                        if (blpremierrecord || bIsLastRow || ii_numrsa != ii_numrsap)
                        {
                            // Closing the previous group: its day total is compared with the
                            // RSA_ADM duration of that RSA.
                            if (blpremierrecord == false)
                            {
                                // Reads DATENT and DATSOR of the group's RSA from the first row
                                // returned; the connection is opened here on first use, reused for
                                // later groups, and closed in the finally block.
                                odbcommand = new OleDbCommand("select DATENT,DATSOR from RSA_ADM where NORSA=" + ii_numrsap, odbcon);
                                if (odbcon.State == ConnectionState.Closed)
                                {
                                    odbcon.Open();
                                }
                                odbreader = odbcommand.ExecuteReader();
                                odbreader.Read();

                                DateTime.TryParse(odbreader["DATENT"].ToString(), out idtdateentorg);
                                DateTime.TryParse(odbreader["DATSOR"].ToString(), out idtdatesororg);
                                odbreader.Close();
                                odbcommand.Dispose();
                                // PMSI duration in days. Example: 3 and 4 days of care in one
                                // group against a 6-day stay give 7 > 6, so every row of the group
                                // is flagged; a total of 6 or less leaves them untouched.
                                TimeSpan dureePmsi = idtdatesororg - idtdateentorg;
                                iinbjourspmsi = (int)dureePmsi.TotalDays;
                                if (iinbjoursus > iinbjourspmsi)
                                {
                                    foreach (DataRow drsejour in lstdupSsResult)
                                    {
                                        drsejour["ERR_NBJOURSSIIPSSUPNBJOURSPMSI"] = 1;
                                    }
                                }
                            }
                            // The extra pass has nothing to start, so it stops after closing the
                            // group.
                            if (bIsLastRow)
                            {
                                break;
                            }
                            ii_numrsap = ii_numrsa;

                            lstdupSsResult.Clear();
                            lstdupSsResult.Add(iddrW);
                            // Only rows with valid, ordered dates count their days; otherwise the
                            // total starts at 0. The query already keeps only ERR_FORMATDATES = 0,
                            // so the day-order flag is what decides here.
                            if (int.Parse(iddrW["ERR_FORMATDATES"].ToString()) == 0 && int.Parse(iddrW["ERR_DATENTSUPDATESOR"].ToString()) == 0)
                            {
                                iinbjoursus = int.Parse(iddrW["NBJOURS_US"].ToString());
                            }
                            else
                            {
                                iinbjoursus = 0;
                            }
                            // Remembers this row's exit date for the sequence test on the next row
                            // of the group; the first row of a group is not tested for sequence.
                            DateTime.TryParseExact(iddrW["DATESORUM"].ToString(), "dd/MM/yyyy", enFR, DateTimeStyles.None, out idtdatesor);
                            blpremierrecord = false;
                        }
                        else
                        {
                            // Sequence test: an entry strictly before the previous row's exit sets
                            // ERR_SEQUENCEMENT, while an entry on that exit day passes. A failed
                            // parse yields DateTime.MinValue, which skips the test; idtdateentorg
                            // is reused here for the current entry date.
                            if (idtdatesor != DateTime.MinValue)
                            {
                                DateTime.TryParseExact(iddrW["DATEENTUM"].ToString(), "dd/MM/yyyy", enFR, DateTimeStyles.None, out idtdateentorg);
                                if (idtdateentorg != DateTime.MinValue)
                                {
                                    if (idtdateentorg.CompareTo(idtdatesor) < 0)
                                    {
                                        iddrW["ERR_SEQUENCEMENT"] = 1;
                                    }
                                }
                            }
                            // Adds this row's days to the group total under the same condition as
                            // for the group's first row.
                            if (int.Parse(iddrW["ERR_FORMATDATES"].ToString()) == 0 && int.Parse(iddrW["ERR_DATENTSUPDATESOR"].ToString()) == 0)
                            {
                                iinbjoursus += int.Parse(iddrW["NBJOURS_US"].ToString());
                            }
                            DateTime.TryParseExact(iddrW["DATESORUM"].ToString(), "dd/MM/yyyy", enFR, DateTimeStyles.None, out idtdatesor);
                            lstdupSsResult.Add(iddrW);
                        }
                    } // for each rows
                    try
                    {
                        // Writes back only the rows modified in the loop, through UpdateCommand
                        // keyed on IDSIIPS; unchanged rows send nothing. On an OLE DB error the
                        // in-memory changes are rolled back before the rethrow.
                        odbdadRSA.Update(dsSIIPS, "lessiips");
                        dsSIIPS.AcceptChanges();
                    }
                    catch (OleDbException)
                    {
                        dsSIIPS.RejectChanges();
                        throw;
                    }
                }
                catch (Exception e1)
                {
                    throw e1;
                }
                finally
                {
                    if (odbdadRSA != null)
                        odbdadRSA.Dispose();
                    if (odbcon != null && odbcon.State == ConnectionState.Open)
                        odbcon.Close();
                }

                // Writes siips_exp.txt from rows that pass every blocking check; non-blocking
                // flags (US, indicators, variables, sequence, day total) do not stop export. Each
                // blocking flag must be 0 or NULL as written in the WHERE clause, and
                // ERR_RATTACHMENTIMPOS must be 0, so unlinked rows are left out.
                swsiipsexp = new StreamWriter(RepWksP + "\\siips_exp.txt", false, System.Text.Encoding.Default);
                //on boucle sur SIIPS_EXP pour les fichiers a exporter 
                string sSQL = "SELECT * FROM SIIPS_EXP WHERE ERR_NBCHAMPS=0 AND ERR_FORMATDATES=0 AND ERR_DATENTSUPDATESOR=0 AND ERR_PRESNUMADMNUMRSS=0 AND ERR_FINESSERRONNE IS NULL AND ERR_RATTACHMENTIMPOS=0 AND ERR_DATEENTSTRICTINFPMSI IS NULL AND ERR_DATESORSTRICTSUPPMSI IS NULL ORDER BY NUMRSA,CVDate(DATEENTUM),CVDate(DATESORUM),IDSIIPS";
                OleDbCommand objOLECMD = null;
                OleDbDataReader objOLEDR = null;
                OleDbConnection objOLECON = null;
                _nbsiips_exportes = 0;
                try
                {
                    objOLECON = new OleDbConnection(_sDataConnexion);
                    objOLECMD = new OleDbCommand(sSQL, objOLECON);
                    objOLECON.Open();
                    objOLEDR = objOLECMD.ExecuteReader();
                    while (objOLEDR.Read())
                    {
                        // Line layout: FINESS; period padded to 2; year padded to 4; NUMRSA padded
                        // to 10; US; NBJOURS_US; then the 15 variables. Example: period 3 becomes
                        // 03 and NUMRSA 1234 becomes 0000001234.
                        swsiipsexp.WriteLine("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11};{12};{13};{14};{15};{16};{17};{18};{19};{20}",
                            objOLEDR["FINESS"], periode.PadLeft(2, '0'), annee.PadLeft(4, '0'), objOLEDR["NUMRSA"].ToString().PadLeft(10, '0'), objOLEDR["US"].ToString(),
                            objOLEDR["NBJOURS_US"].ToString(), objOLEDR["CHGTOTSOINBASE"].ToString(), objOLEDR["CHGTOTSOINTECH"].ToString(), objOLEDR["CHGTOTSOINEDREL"].ToString(), objOLEDR["INCAPSOINSHYG"].ToString(),
                            objOLEDR["ATTINTEGPEAU"].ToString(), objOLEDR["ALTELIMURFEC"].ToString(), objOLEDR["ALTMOBPHY"].ToString(), objOLEDR["INCAPPARTOTALIM"].ToString(), objOLEDR["ISOLEMSOCIAL"].ToString(),
                            objOLEDR["ALTOPERPENSEE"].ToString(), objOLEDR["PERTESPOIR"].ToString(), objOLEDR["ANXIETEPEUR"].ToString(), objOLEDR["MANQUECONNAISS"].ToString(), objOLEDR["COMPLICPOSTOP"].ToString(),
                             objOLEDR["DOULEUR"].ToString());
                        _nbsiips_exportes += 1;
                    }
                }
                finally
                {
                    if (objOLEDR != null)
                        objOLEDR.Close();

                    if (objOLECMD != null)
                        objOLECMD.Dispose();

                    if (objOLECON != null && objOLECON.State == ConnectionState.Open)
                        objOLECON.Close();
                }
                swsiipsexp.Close();
                swsiipsexp = null;
                //si aucun enregistrement a exporter efface le fichier
                if (_nbsiips_exportes == 0)
                {
                    // With nothing exported the empty file is removed, so its absence means there
                    // were no exportable SIIPS rows.
                    File.Delete(RepWksP + "\\siips_exp.txt");
                }
                swlogsynth.WriteLine("/******************************************************************************/");
                swlogsynth.WriteLine("/               RAPPORT DE CONTROLE DES FICHIERS SIIPS                        /");
                swlogsynth.WriteLine("/******************************************************************************/");
                swlogsynth.WriteLine();

                // One-row summary with a SUM per flag plus the row count. SUM ignores NULL and
                // yields NULL when all values are NULL, hence the IsDBNull tests below that map to
                // 0.
                sSQL = "SELECT SUM(ERR_CODEUNITESOINSABS) AS ERRUS,SUM(ERR_INDICSIIPSVALERRON) AS ERRIND,SUM(ERR_VARCOMPLVALERRON) AS ERRVARCOMP,SUM(ERR_SEQUENCEMENT) AS ERRSEQ,SUM(ERR_NBJOURSSIIPSSUPNBJOURSPMSI) AS ERRNBJPMSI,SUM(ERR_NBCHAMPS) AS ERRNBCHAMPS,SUM(ERR_FORMATDATES) AS ERRFMTDATES " +
                          ",SUM(ERR_DATENTSUPDATESOR) AS ERRENTSUPSOR " +
                          ",SUM(ERR_PRESNUMADMNUMRSS) AS ERRABSADMRSS,SUM(ERR_RATTACHMENTIMPOS) AS ERRRATIMPOS" +
                          ",SUM(ERR_DATEENTSTRICTINFPMSI) AS ERRENTINFP,SUM(ERR_DATESORSTRICTSUPPMSI) AS ERRSORSUPP" +
                          ",SUM(ERR_FINESSERRONNE) AS ERRFINESSER " +
                          ",COUNT(*) AS NBTOTSIIPS FROM SIIPS_EXP";
                // construit les erreurs 
                try
                {
                    objOLECON = new OleDbConnection(_sDataConnexion);
                    objOLECMD = new OleDbCommand(sSQL, objOLECON);
                    objOLECON.Open();
                    objOLEDR = objOLECMD.ExecuteReader();
                    int iErrUS = 0;
                    int iErrIND = 0;
                    int iErrVarComp = 0;
                    int iErrSEQ = 0;
                    int iErrNBJPMSI = 0;
                    int iErrNBChamps = 0;
                    int iErrFmtDates = 0;
                    int iErrEntSupSor = 0;
                    int iErrAbsAdmRSS = 0;
                    int iErrRatImpos = 0;
                    int iErrEntInfP = 0;
                    int iErrSorSupp = 0;
                    int iErrFinessEr = 0;
                    int iTotAvecErr = 0;
                    _nbtotenregsiipslus = 0;
                    while (objOLEDR.Read())
                    {
                        // Ordinals 0 to 13 follow the select-list order of the summary query, so
                        // adding a column there means shifting these indexes.
                        iErrUS = objOLEDR.IsDBNull(0) ? 0 : Convert.ToInt32(objOLEDR["ERRUS"]);
                        iErrIND = objOLEDR.IsDBNull(1) ? 0 : Convert.ToInt32(objOLEDR["ERRIND"]);
                        iErrVarComp = objOLEDR.IsDBNull(2) ? 0 : Convert.ToInt32(objOLEDR["ERRVARCOMP"]);
                        iErrSEQ = objOLEDR.IsDBNull(3) ? 0 : Convert.ToInt32(objOLEDR["ERRSEQ"]);
                        iErrNBJPMSI = objOLEDR.IsDBNull(4) ? 0 : Convert.ToInt32(objOLEDR["ERRNBJPMSI"]);
                        iErrNBChamps = objOLEDR.IsDBNull(5) ? 0 : Convert.ToInt32(objOLEDR["ERRNBCHAMPS"]);
                        iErrFmtDates = objOLEDR.IsDBNull(6) ? 0 : Convert.ToInt32(objOLEDR["ERRFMTDATES"]);
                        iErrEntSupSor = objOLEDR.IsDBNull(7) ? 0 : Convert.ToInt32(objOLEDR["ERRENTSUPSOR"]);
                        iErrAbsAdmRSS = objOLEDR.IsDBNull(8) ? 0 : Convert.ToInt32(objOLEDR["ERRABSADMRSS"]);
                        iErrRatImpos = objOLEDR.IsDBNull(9) ? 0 : Convert.ToInt32(objOLEDR["ERRRATIMPOS"]);
                        iErrEntInfP = objOLEDR.IsDBNull(10) ? 0 : Convert.ToInt32(objOLEDR["ERRENTINFP"]);
                        iErrSorSupp = objOLEDR.IsDBNull(11) ? 0 : Convert.ToInt32(objOLEDR["ERRSORSUPP"]);
                        iErrFinessEr = objOLEDR.IsDBNull(12) ? 0 : Convert.ToInt32(objOLEDR["ERRFINESSER"]);
                        _nbtotenregsiipslus = objOLEDR.IsDBNull(13) ? 0 : Convert.ToInt32(objOLEDR["NBTOTSIIPS"]);
                        iTotAvecErr = iErrUS + iErrIND + iErrVarComp + iErrSEQ + iErrNBJPMSI + iErrNBChamps + iErrFmtDates + iErrEntSupSor + iErrAbsAdmRSS + iErrRatImpos + iErrEntInfP + iErrSorSupp + iErrFinessEr;

                    }
                    object objRetour;
                    // Counts rows with no flag set at all, non-blocking ones included; exported
                    // minus this count gives the exported rows that carry only non-blocking
                    // errors. Example: 100 exported and 80 clean gives 20.
                    objRetour = oBD.doREQ_SEL("SELECT COUNT(*) from SIIPS_EXP WHERE ERR_CODEUNITESOINSABS=0 AND ERR_INDICSIIPSVALERRON=0 AND ERR_VARCOMPLVALERRON=0 AND ERR_SEQUENCEMENT IS NULL AND ERR_NBJOURSSIIPSSUPNBJOURSPMSI IS NULL AND ERR_NBCHAMPS=0 AND ERR_FORMATDATES=0 AND ERR_DATENTSUPDATESOR=0 AND ERR_PRESNUMADMNUMRSS=0 AND ERR_RATTACHMENTIMPOS=0 AND ERR_DATEENTSTRICTINFPMSI IS NULL AND ERR_DATESORSTRICTSUPPMSI IS NULL AND ERR_FINESSERRONNE IS NULL");
                    int iTotSansErreurNonBloquantes = 0;
                    if (objRetour != null)
                    {
                        iTotSansErreurNonBloquantes = (int)objRetour;
                    }
                    // Percentages divide by the total SIIPS_EXP row count, cast to double so that
                    // 37 of 40 gives 92.5 rather than the integer 92.
                    swlogsynth.WriteLine("***Nombre total d'enregistrements SIIPS exportés (qui seront transmis): " + _nbsiips_exportes + " sur " + _nbtotenregsiipslus + " (" + ((_nbsiips_exportes * 100 / (double)_nbtotenregsiipslus)).ToString("0.0") + "%)");
                    swlogsynth.WriteLine(" dont : " + (_nbsiips_exportes - iTotSansErreurNonBloquantes) + " contenant des erreurs non bloquantes.");
                    swlogsynth.WriteLine();
                    swlogsynth.WriteLine("***Nombre total d'enregistrements SIIPS non exportés (qui ne seront pas transmis): " + (_nbtotenregsiipslus - _nbsiips_exportes) + " (" + (((_nbtotenregsiipslus - _nbsiips_exportes) * 100 / (double)_nbtotenregsiipslus)).ToString("0.0") + "%)");
                    swlogsynth.WriteLine();
                                  swlogsynth.WriteLine();
                    //faire le rapport de synthèse
                    swlogsynth.WriteLine("***Nombre d'enregistrements SIIPS contenant des erreurs non bloquantes (ne bloquant pas la transmission de l'enregistrement), par numéro d'erreur :");
                    // Non-blocking errors are listed one line each, only when their count is
                    // positive, and "Aucun" is printed when all five are zero.
                    if (iErrUS > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrUS.ToString(), ((int)erreursSIIPS.ERRSIIPS_ABSUS).ToString(), (iErrUS * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrIND > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrIND.ToString(), ((int)erreursSIIPS.ERRSIIPS_VALINDIC).ToString(), (iErrIND * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrVarComp > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrVarComp.ToString(), ((int)erreursSIIPS.ERRSIIPS_VALVARCOMPL).ToString(), (iErrVarComp * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrSEQ > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrSEQ.ToString(), ((int)erreursSIIPS.ERRSIIPS_SEQUENCEMENT).ToString(), (iErrSEQ * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrNBJPMSI > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrNBJPMSI.ToString(), ((int)erreursSIIPS.ERRSIIPS_NBJOURSPMSI).ToString(), (iErrNBJPMSI * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if ((iErrUS == 0) && (iErrIND == 0) && (iErrVarComp == 0) && (iErrSEQ == 0) && (iErrNBJPMSI == 0))
                    {
                        swlogsynth.WriteLine("Aucun");
                    }
                    swlogsynth.WriteLine(); 
                    swlogsynth.WriteLine("***Nombre d'enregistrements SIIPS contenant des erreurs bloquantes (qui ne seront pas transmis), par numéro d'erreur :");

                    // Blocking errors, with the same layout; the FINESS error adds a label to its
                    // line.
                    if (iErrNBChamps > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrNBChamps.ToString(), ((int)erreursSIIPS.ERRSIIPS_NBCHAMPS).ToString(), (iErrNBChamps * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrFmtDates > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrFmtDates.ToString(), ((int)erreursSIIPS.ERRSIIPS_FORMATDATES).ToString(), (iErrFmtDates * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrEntSupSor > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrEntSupSor.ToString(), ((int)erreursSIIPS.ERRSIIPS_DATENTSUPDATESOR).ToString(), (iErrEntSupSor * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrAbsAdmRSS > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrAbsAdmRSS.ToString(), ((int)erreursSIIPS.ERRSIIPS_PRESNUMADMNUMRSS).ToString(), (iErrAbsAdmRSS * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrRatImpos > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrRatImpos.ToString(), ((int)erreursSIIPS.ERRSIIPS_ERR_RATTACHMENTIMPOS).ToString(), (iErrRatImpos * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrEntInfP > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrEntInfP.ToString(), ((int)erreursSIIPS.ERRSIIPS_ERR_DATEENTSTRICTINFPMSI).ToString(), (iErrEntInfP * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrSorSupp > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrSorSupp.ToString(), ((int)erreursSIIPS.ERRSIIPS_ERR_DATESORSTRICTSUPPMSI).ToString(), (iErrSorSupp * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if (iErrFinessEr > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} (N°FINESS ERRONE) ({2}%)", iErrFinessEr.ToString(), ((int)erreursSIIPS.ERRSIIPS_ERR_FINESSERRONE).ToString(), (iErrFinessEr * 100 / (double)_nbtotenregsiipslus).ToString("0.0"));
                    }
                    if ((iErrNBChamps == 0) && (iErrFmtDates == 0) && (iErrEntSupSor == 0) && (iErrAbsAdmRSS == 0) && (iErrRatImpos == 0) && (iErrEntInfP == 0) && (iErrSorSupp == 0) && (iErrFinessEr == 0))
                    {
                        swlogsynth.WriteLine("Aucun");
                    }
                    swlogsynth.WriteLine();
                }
                finally
                {
                    if (objOLEDR != null)
                        objOLEDR.Close();

                    if (objOLECMD != null)
                        objOLECMD.Dispose();

                    if (objOLECON != null && objOLECON.State == ConnectionState.Open)
                        objOLECON.Close();
                }

                // Detail CSV: one line per SIIPS_EXP row with at least one flag equal to 1, in
                // file order and then line order.
                swsiipsdetaillogcsv = new StreamWriter(RepWksP + "\\siips.detail.log.csv", false, System.Text.Encoding.Default);
                swsiipsdetaillogcsv.WriteLine("NOMFICHIER;NUMLIGNE;NUMRSS;NUMADMIN;NBERREURS;LISTE ERREURS");


                sSQL = "SELECT * from SIIPS_EXP WHERE ERR_CODEUNITESOINSABS=1 OR ERR_INDICSIIPSVALERRON=1 OR ERR_VARCOMPLVALERRON=1 OR ERR_SEQUENCEMENT=1 OR ERR_NBJOURSSIIPSSUPNBJOURSPMSI=1 OR ERR_NBCHAMPS=1 OR ERR_FORMATDATES=1 OR ERR_DATENTSUPDATESOR=1 OR ERR_PRESNUMADMNUMRSS=1 OR ERR_RATTACHMENTIMPOS=1 OR ERR_DATEENTSTRICTINFPMSI=1 OR ERR_DATESORSTRICTSUPPMSI=1 OR ERR_FINESSERRONNE=1 ORDER BY IDFICHIER,NUMLIGNE";
                try
                {
                    objOLECON = new OleDbConnection(_sDataConnexion);
                    objOLECMD = new OleDbCommand(sSQL, objOLECON);
                    objOLECON.Open();
                    objOLEDR = objOLECMD.ExecuteReader();
                    string sLigneLog = String.Empty;
                    int iErrTrouvees = 0;
                    while (objOLEDR.Read())
                    {
                        sLigneLog = String.Empty;
                        iErrTrouvees = 0;
                        // Walks every column of the row and keeps those whose name maps to an
                        // error code and whose value is 1; the switch leaves sErr empty for other
                        // columns, so they are skipped.
                        for (int i = 0; i < objOLEDR.FieldCount; i++)
                        {
                            string sErr = String.Empty;
                            switch (objOLEDR.GetName(i))
                            {
                                case "ERR_NBCHAMPS":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_NBCHAMPS).ToString();
                                    break;
                                case "ERR_FORMATDATES":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_FORMATDATES).ToString();
                                    break;
                                case "ERR_DATENTSUPDATESOR":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_DATENTSUPDATESOR).ToString();
                                    break;
                                case "ERR_PRESNUMADMNUMRSS":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_PRESNUMADMNUMRSS).ToString();
                                    break;
                                case "ERR_RATTACHMENTIMPOS":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_ERR_RATTACHMENTIMPOS).ToString();
                                    break;
                                case "ERR_DATEENTSTRICTINFPMSI":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_ERR_DATEENTSTRICTINFPMSI).ToString();
                                    break;
                                case "ERR_DATESORSTRICTSUPPMSI":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_ERR_DATESORSTRICTSUPPMSI).ToString();
                                    break;
                                case "ERR_FINESSERRONNE":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_ERR_FINESSERRONE).ToString();
                                    break;
                                case "ERR_CODEUNITESOINSABS":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_ABSUS).ToString();
                                    break;
                                case "ERR_INDICSIIPSVALERRON":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_VALINDIC).ToString();
                                    break;
                                case "ERR_VARCOMPLVALERRON":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_VALVARCOMPL).ToString();
                                    break;
                                case "ERR_SEQUENCEMENT":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_SEQUENCEMENT).ToString();
                                    break;
                                case "ERR_NBJOURSSIIPSSUPNBJOURSPMSI":
                                    sErr = ((int)erreursSIIPS.ERRSIIPS_NBJOURSPMSI).ToString();
                                    break;
                            }
                            // NULL flags are skipped before the value is cast.
                            if (sErr != String.Empty && !objOLEDR.IsDBNull(i) && (int)objOLEDR.GetValue(i) == 1)
                            {
                                sLigneLog += ";" + sErr;
                                iErrTrouvees++;
                            }
                        }
                        // The line is built right to left by prepending the count, NUMADM, NUMRSS,
                        // NUMLIGNE and file name, giving
                        // NOMFICHIER;NUMLIGNE;NUMRSS;NUMADM;count;codes; errors 20 and 23 end it
                        // with 2;20;23. Ordinals 5 and 6 are NUMRSS and NUMADM in the CREATE TABLE
                        // order.
                        sLigneLog = iErrTrouvees.ToString() + sLigneLog;
                        sLigneLog = (objOLEDR.IsDBNull(6) ? "" : objOLEDR["NUMADM"]) + ";" + sLigneLog;
                        sLigneLog = (objOLEDR.IsDBNull(5) ? "" : objOLEDR["NUMRSS"]) + ";" + sLigneLog;
                        sLigneLog = Convert.ToInt32(objOLEDR["NUMLIGNE"]) + ";" + sLigneLog;
                        // IDFICHIER is 1-based, so the second file (IDFICHIER 2) is found at index
                        // 1.
                        sLigneLog = _lesNomsDeFichiers[Convert.ToInt32(objOLEDR["IDFICHIER"]) - 1].ToString() + ";" + sLigneLog;

                        swsiipsdetaillogcsv.WriteLine(sLigneLog);
                    }
                }
                finally
                {
                    if (objOLEDR != null)
                        objOLEDR.Close();

                    if (objOLECMD != null)
                        objOLECMD.Dispose();

                    if (objOLECON != null && objOLECON.State == ConnectionState.Open)
                        objOLECON.Close();
                }
                // Runs last, on the fully flagged SIIPS_EXP.
                GenererFichierErreurExporte();
            }
            catch (Exception e)
            {
                // Every failure, including those already wrapped above, surfaces as an OException
                // whose text carries the inner message.
                throw new OException("Problème lors du traitement du/des fichiers SIIPS" + Environment.NewLine + e.Message, e);
            }
            finally
            {
                if (swlogsynth != null)
                    swlogsynth.Close();

                if (swsiipsdetaillogcsv != null)
                    swsiipsdetaillogcsv.Close();

                if (swsiipsexp != null)
                    swsiipsexp.Close();

                if (srficsiipsansi != null)
                    srficsiipsansi.Close();

                if (swfichier != null)
                    swfichier.Close();
            }
        }

        /// <summary>
        /// Correspondence pass, shaped like TraiterSIIPS but on a single file: convert, add flag
        /// columns, import into CORRESP_IMP, copy into CORRESP_EXP, link to RSA_ADM, then write the
        /// export, a summary appended to the SIIPS log, and a detail CSV. The code reads the path
        /// from FichierCorrespondance, which TraitChargeEnSoins assigns just before the call.
        /// </summary>
        private void TraiterFichierCorrespondance(string sFicCorrespEnqPMSI)
        {
            QUATEVIA.API.PP.UTILS.Any2ansi any2ansi = null;
            StreamWriter swlogsynth = null;
            StreamWriter swcorrespdetaillogcsv = null;
            StreamWriter swcorrespexp = null;
            StreamReader srficcorrespansi = null;
            StreamWriter swfichier = null;

            try
            {
                string RepWksP = appconfig.sDirWks;
                any2ansi = new QUATEVIA.API.PP.UTILS.Any2ansi();

                BDLib oBD = new BDLib(_sDataConnexion);
                // Recreates CORRESP_EXP; IDCORRESP is an autonumber, and the link and duplicate
                // flags start NULL.
                oBD.doREQ_ACT("DROP TABLE CORRESP_EXP");
                oBD.doREQ_ACT("CREATE TABLE CORRESP_EXP (IDCORRESP COUNTER,NUMLIGNE INTEGER,NUMADM TEXT(20),NUMRSS TEXT(20),NUMRSA LONG,NUMSEQENQ TEXT(20),ERR_NBCHAMPS INTEGER,ERR_PRESNUMADMNUMRSS INTEGER,ERR_RATTACHMENTIMPOS INTEGER,ERR_RATTACHMULTIPLE INTEGER,ERR_NUMENQMULTRSS INTEGER)");

                CreerSchemaImportationCorresp();

                long lTotalSynthese = 0;
                long lNbErr = 0;
                long lNbIgnore = 0;

                // The conversion result and counters are checked as in the SIIPS pass: a nonzero
                // return, or every line ignored or in error (an empty file included), stops the
                // pass.
                int r = any2ansi.any2ansi(FichierCorrespondance, RepWksP + "\\correspondance_ansi.txt", RepWksP + "\\correspondance_ansi.log.txt", true, LG_MIN_CORRESP, LG_MAX_CORRESP, ref lTotalSynthese, ref lNbIgnore, ref lNbErr);
                if (r != 0)
                {
                    throw new OException(" Problème de lecture du fichier de correspondance : " + FichierCorrespondance);

                }
                if ((lNbIgnore + lNbErr) == lTotalSynthese)
                {
                    throw new OException(" Problème de lecture du fichier de correspondance : " + FichierCorrespondance);
                }

                srficcorrespansi = new StreamReader(RepWksP + "\\correspondance_ansi.txt", System.Text.Encoding.Default);
                swfichier = new StreamWriter(RepWksP + "\\correspondance.txt", false, System.Text.Encoding.Default);
                _ligneCorrespLue = String.Empty;
                _nbchampsLus = 0;
                int _iNumLigne = 0;
                while ((_ligneCorrespLue = srficcorrespansi.ReadLine()) != null)
                {
                    _iNumLigne += 1;
                    if (_ligneCorrespLue.Length != 0)
                    {
                        _leschampsLus = _ligneCorrespLue.Split(';');
                        _nbchampsLus = _leschampsLus.GetLength(0);
                        // Field count check as for SIIPS: short lines are padded to 3 fields and
                        // long ones cut to 3, both with ERR_NBCHAMPS 1. Example: 2 fields get one
                        // ';' and then ';1'.
                        if (_nbchampsLus < NB_CHAMPS_CORRESP)
                        {
                            _ligneCorrespLue += ";".PadRight(NB_CHAMPS_CORRESP - _nbchampsLus, ';');
                            _ligneCorrespLue += ";";
                            _ligneCorrespLue += "1";
                        }
                        else if (_nbchampsLus > NB_CHAMPS_CORRESP)
                        {
                            string sligne = string.Empty;
                            for (int i = 0; i < NB_CHAMPS_CORRESP - 1; i++)
                            {
                                sligne += _leschampsLus[i] + ";";
                            }
                            sligne += _leschampsLus[NB_CHAMPS_CORRESP - 1];
                            _ligneCorrespLue = sligne;
                            _ligneCorrespLue += ";";
                            _ligneCorrespLue += "1";
                        }
                        else
                        {
                            _ligneCorrespLue += ";";
                            _ligneCorrespLue += "0";
                        }

                        // ERR_PRESNUMADMNUMRSS: 0 when NUMADM (field 1) or NUMRSS (field 2) is
                        // non-empty, 1 when both are empty, and empty when field 1 is empty and
                        // field 2 is absent.
                        if (_nbchampsLus >= 1)
                        {
                            if (_leschampsLus[0] != "")
                            {
                                _ligneCorrespLue += ";";
                                _ligneCorrespLue += "0";
                            }
                            else
                            {
                                if (_nbchampsLus >= 2)
                                {
                                    if (_leschampsLus[1] != "")
                                    {
                                        _ligneCorrespLue += ";";
                                        _ligneCorrespLue += "0";
                                    }
                                    else
                                    {
                                        _ligneCorrespLue += ";";
                                        _ligneCorrespLue += "1";
                                    }
                                }
                                else
                                {
                                    _ligneCorrespLue += ";";
                                }
                            }
                        }
                        else
                        {
                            _ligneCorrespLue += ";";
                        }
                        // NUMLIGNE is the sixth column, matching col6 of the correspondence
                        // schema.
                        _ligneCorrespLue += ";" + _iNumLigne.ToString();
                        swfichier.WriteLine(_ligneCorrespLue);
                    }
                }

                swfichier.Close();
                srficcorrespansi.Close();

                try
                {
                    // Imports correspondance.txt into CORRESP_IMP; the schema.ini just written
                    // describes this file.
                    oBD.ImporterFichier(RepWksP + "\\correspondance.txt", "CORRESP_IMP", SEP_CHAMP.P_ADDIN_P_POINT_VIRGULE);
                }
                catch (Exception _e)
                {
                    throw new OException("Problème lors de l'importation dans la base du fichiers de correspondance " + FichierCorrespondance, _e);
                }
                //On passe au traitement d'enrichissement par harmonisation avec les tables de Pmsi
                oBD.doREQ_ACT("INSERT INTO CORRESP_EXP SELECT NUMLIGNE,NUMADM,NUMRSS,NULL AS NUMRSA,NUMSEQENQ,ERR_NBCHAMPS,ERR_PRESNUMADMNUMRSS,NULL AS ERR_RATTACHMENTIMPOS,NULL AS ERR_RATTACHMULTIPLE,NULL AS ERR_NUMENQMULTRSS FROM CORRESP_IMP ");
                //rattachement en fonction du NUMRSS
                oBD.doREQ_ACT("UPDATE CORRESP_EXP,RSA_ADM SET CORRESP_EXP.NUMRSA=RSA_ADM.NORSA,CORRESP_EXP.ERR_RATTACHMENTIMPOS=0,CORRESP_EXP.ERR_RATTACHMULTIPLE=0 WHERE (TRIM(RSA_ADM.NORSS)=TRIM(CORRESP_EXP.NUMRSS))");
                //les lignes non liées dont NUMADM n'existe pas dans Pmsi
                oBD.doREQ_ACT("UPDATE CORRESP_EXP SET CORRESP_EXP.ERR_RATTACHMENTIMPOS=1 WHERE (CORRESP_EXP.ERR_RATTACHMENTIMPOS IS NULL) AND IDCORRESP IN(SELECT IDCORRESP FROM CORRESP_EXP S LEFT JOIN RSA_ADM R ON S.NUMADM = R.ADMNOSEJ WHERE R.ADMNOSEJ IS NULL)");
                //les lignes non leies mais ou la table RSA_ADM possède 2 entrées avec le nr de NUMADM
                oBD.doREQ_ACT("UPDATE CORRESP_EXP SET CORRESP_EXP.ERR_RATTACHMULTIPLE=1 WHERE (CORRESP_EXP.ERR_RATTACHMENTIMPOS IS NULL) AND IDCORRESP IN(SELECT IDCORRESP FROM CORRESP_EXP S INNER JOIN RSA_ADM R ON S.NUMADM = R.ADMNOSEJ GROUP BY S.IDCORRESP HAVING COUNT(*)>1)");
                // Final link by trimmed NUMADM for rows still undecided, copying NORSA and NORSS.
                // The earlier updates link by trimmed NUMRSS, then flag NUMADM values absent from
                // RSA_ADM or found more than once, so only a unique NUMADM reaches this step.
                oBD.doREQ_ACT("UPDATE CORRESP_EXP,RSA_ADM SET CORRESP_EXP.NUMRSA=RSA_ADM.NORSA,CORRESP_EXP.NUMRSS=RSA_ADM.NORSS,CORRESP_EXP.ERR_RATTACHMENTIMPOS=0,CORRESP_EXP.ERR_RATTACHMULTIPLE=0 WHERE (CORRESP_EXP.ERR_RATTACHMENTIMPOS IS NULL) AND (CORRESP_EXP.ERR_RATTACHMULTIPLE IS NULL) AND (TRIM(RSA_ADM.ADMNOSEJ)=TRIM(CORRESP_EXP.NUMADM))");
                //les NUMSEQENQ en doublon dans le fichier exporté
                oBD.doREQ_ACT("UPDATE CORRESP_EXP SET CORRESP_EXP.ERR_NUMENQMULTRSS=1 WHERE " +
                    " NUMSEQENQ IN(SELECT NUMSEQENQ FROM (SELECT DISTINCT NUMRSA,NUMSEQENQ FROM CORRESP_EXP WHERE (CORRESP_EXP.NUMRSA IS NOT NULL) AND (CORRESP_EXP.NUMSEQENQ IS NOT NULL)) GROUP BY NUMSEQENQ HAVING COUNT(*)>1)");

                //on boucle sur CORRESP_EXP pour les fichiers a exporter 
                swcorrespexp = new StreamWriter(RepWksP + "\\correspondance_exp.txt", false, System.Text.Encoding.Default);
                // Exports rows that are linked, complete and not part of a duplicate enquiry
                // number. ERR_NUMENQMULTRSS is set above when one NUMSEQENQ is tied to more than
                // one distinct NUMRSA: NUMSEQENQ 7 on RSA 10 and 11 flags every row with 7, while
                // 7 twice on RSA 10 does not.
                string sSQL = "SELECT * FROM CORRESP_EXP WHERE ERR_NBCHAMPS=0 AND ERR_PRESNUMADMNUMRSS=0 AND ERR_RATTACHMENTIMPOS=0 AND ERR_RATTACHMULTIPLE=0 AND ERR_NUMENQMULTRSS IS NULL ORDER BY NUMRSA,IDCORRESP";
                OleDbCommand objOLECMD = null;
                OleDbDataReader objOLEDR = null;
                OleDbConnection objOLECON = null;
                _nbcorresp_exportes = 0;
                try
                {
                    objOLECON = new OleDbConnection(_sDataConnexion);
                    objOLECMD = new OleDbCommand(sSQL, objOLECON);
                    objOLECON.Open();
                    objOLEDR = objOLECMD.ExecuteReader();
                    while (objOLEDR.Read())
                    {
                        // Layout: establishment number from the parameters, not from the file;
                        // period padded to 2; year padded to 4; NUMRSA padded to 10; NUMSEQENQ.
                        swcorrespexp.WriteLine("{0};{1};{2};{3};{4}",
                            numfiness, periode.PadLeft(2, '0'), annee.PadLeft(4, '0'), objOLEDR["NUMRSA"].ToString().PadLeft(10, '0'), objOLEDR["NUMSEQENQ"].ToString());
                        _nbcorresp_exportes += 1;
                    }
                }
                finally
                {
                    if (objOLEDR != null)
                        objOLEDR.Close();

                    if (objOLECMD != null)
                        objOLECMD.Dispose();

                    if (objOLECON != null && objOLECON.State == ConnectionState.Open)
                        objOLECON.Close();
                }
                swcorrespexp.Close();
                swcorrespexp = null;
                //si aucun enregistrement a exporter efface le fichier
                if (_nbcorresp_exportes == 0)
                {
                    // As for SIIPS, an empty export file is deleted.
                    File.Delete(RepWksP + "\\correspondance_exp.txt");
                }


                // Opens the synthesis log in append mode, so this report follows the SIIPS report
                // written by the first pass.
                swlogsynth = new StreamWriter(RepWksP + "\\siips.synth.log.txt", true, System.Text.Encoding.Default);
                swlogsynth.WriteLine();
                swlogsynth.WriteLine("/******************************************************************************/");
                swlogsynth.WriteLine("/     RAPPORT DE CONTROLE DES FICHIERS DE CORRESPONDANCE ENQUETE/PMSI          /");
                swlogsynth.WriteLine("/******************************************************************************/");
                swlogsynth.WriteLine();

                // Summary sums and total row count; NULL sums become 0 below, with ordinals 0 to 5
                // following the select list.
                sSQL = "SELECT SUM(ERR_NBCHAMPS) AS ERRNBCHAMPS,SUM(ERR_PRESNUMADMNUMRSS) AS ERRABSADMRSS,SUM(ERR_RATTACHMENTIMPOS) AS ERRRATIMPOS,SUM(ERR_RATTACHMULTIPLE) AS ERRRATMULT,SUM(ERR_NUMENQMULTRSS) AS ERRNUMENQMULTRSS " +
                          ",COUNT(*) AS NBTOTCORRESP FROM CORRESP_EXP";
                try
                {
                    objOLECON = new OleDbConnection(_sDataConnexion);
                    objOLECMD = new OleDbCommand(sSQL, objOLECON);
                    objOLECON.Open();
                    objOLEDR = objOLECMD.ExecuteReader();
                    int iErrNBChamps = 0;
                    int iErrAbsAdmRSS = 0;
                    int iErrRatImpos = 0;
                    int iErrRatMult = 0;
                    int iErrNumEnqMultRSS = 0;
                    _nbtotenregcorresplus = 0;
                    while (objOLEDR.Read())
                    {
                        iErrNBChamps = objOLEDR.IsDBNull(0) ? 0 : Convert.ToInt32(objOLEDR["ERRNBCHAMPS"]);
                        iErrAbsAdmRSS = objOLEDR.IsDBNull(1) ? 0 : Convert.ToInt32(objOLEDR["ERRABSADMRSS"]);
                        iErrRatImpos = objOLEDR.IsDBNull(2) ? 0 : Convert.ToInt32(objOLEDR["ERRRATIMPOS"]);
                        iErrRatMult = objOLEDR.IsDBNull(3) ? 0 : Convert.ToInt32(objOLEDR["ERRRATMULT"]);
                        iErrNumEnqMultRSS = objOLEDR.IsDBNull(4) ? 0 : Convert.ToInt32(objOLEDR["ERRNUMENQMULTRSS"]);
                        _nbtotenregcorresplus = objOLEDR.IsDBNull(5) ? 0 : Convert.ToInt32(objOLEDR["NBTOTCORRESP"]);

                    }
                    object objRetour;
                    // Uses the same filter as the export query, so it counts the exported rows.
                    objRetour = oBD.doREQ_SEL("SELECT COUNT(*) from CORRESP_EXP WHERE ERR_NBCHAMPS=0 AND ERR_PRESNUMADMNUMRSS=0 AND ERR_RATTACHMENTIMPOS=0 AND ERR_RATTACHMULTIPLE=0 AND ERR_NUMENQMULTRSS IS NULL");
                    int iTotSansErreurNonBloquantes = 0;
                    if (objRetour != null)
                    {
                        iTotSansErreurNonBloquantes = (int)objRetour;
                    }

                    swlogsynth.WriteLine("***Nombre total d'enregistrements de correspondance exportés (qui seront transmis): " + _nbcorresp_exportes + " sur " + _nbtotenregcorresplus + " (" + (_nbcorresp_exportes * 100 / (double)_nbtotenregcorresplus).ToString("0.0") + "%)");
                    swlogsynth.WriteLine(" dont : " + (_nbcorresp_exportes - iTotSansErreurNonBloquantes) + " contenant des erreurs non bloquantes.");
                    swlogsynth.WriteLine();
                    swlogsynth.WriteLine("***Nombre total d'enregistrements de correspondance non exportés (qui ne seront pas transmis): " + (_nbtotenregcorresplus - _nbcorresp_exportes) + " (" + (((_nbtotenregcorresplus - _nbcorresp_exportes) * 100 / (double)_nbtotenregcorresplus)).ToString("0.0") + "%)");
                    swlogsynth.WriteLine();
                    swlogsynth.WriteLine();
                    //faire le rapport de synthèse
                    swlogsynth.WriteLine("***Nombre d'enregistrements de correspondance contenant des erreurs non bloquantes (ne bloquant pas la transmission de l'enregistrement), par numéro d'erreur :");
                    // This pass sets no non-blocking flag, so this section prints "Aucun" in every
                    // run.
                    swlogsynth.WriteLine("Aucun");
                    swlogsynth.WriteLine(); 
                    swlogsynth.WriteLine("***Nombre d'enregistrements de correspondance contenant des erreurs bloquantes (qui ne seront pas transmis), par numéro d'erreur :");
                    if (iErrNBChamps > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrNBChamps.ToString(), ((int)erreursCORRESP.ERRCORRESP_NBCHAMPS).ToString(), (iErrNBChamps * 100 / (double)_nbtotenregcorresplus).ToString("0.0"));
                    }
                    if (iErrAbsAdmRSS > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrAbsAdmRSS.ToString(), ((int)erreursCORRESP.ERRCORRESP_PRESNUMADMNUMRSS).ToString(), (iErrAbsAdmRSS * 100 / (double)_nbtotenregcorresplus).ToString("0.0"));
                    }
                    if (iErrRatImpos > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrRatImpos.ToString(), ((int)erreursCORRESP.ERRCORRESP_ERR_RATTACHMENTIMPOS).ToString(), (iErrRatImpos * 100 / (double)_nbtotenregcorresplus).ToString("0.0"));
                    }
                    if (iErrRatMult > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrRatMult.ToString(), ((int)erreursCORRESP.ERRCORRESP_ERR_RATTACHMENTMULTIPLE).ToString(), (iErrRatMult * 100 / (double)_nbtotenregcorresplus).ToString("0.0"));
                    }
                    if (iErrNumEnqMultRSS > 0)
                    {
                        swlogsynth.WriteLine("    {0} enregistrement(s) en erreur n°{1} ({2}%)", iErrNumEnqMultRSS.ToString(), ((int)erreursCORRESP.ERRCORRESP_ERR_NUMENQMULTRSS).ToString(), (iErrNumEnqMultRSS * 100 / (double)_nbtotenregcorresplus).ToString("0.0"));
                    }
                    if ((iErrNBChamps == 0) && (iErrAbsAdmRSS == 0) && (iErrRatImpos == 0) && (iErrRatMult == 0) && (iErrNumEnqMultRSS == 0))
                    {
                        swlogsynth.WriteLine("Aucun");
                    }
                    swlogsynth.WriteLine();

                }
                finally
                {
                    if (objOLEDR != null)
                        objOLEDR.Close();

                    if (objOLECMD != null)
                        objOLECMD.Dispose();

                    if (objOLECON != null && objOLECON.State == ConnectionState.Open)
                        objOLECON.Close();
                }

                // Detail CSV for correspondence rows with any flag equal to 1, ordered by line;
                // there is no file column because there is a single input file.
                swcorrespdetaillogcsv = new StreamWriter(RepWksP + "\\correspondance.detail.log.csv", false, System.Text.Encoding.Default);
                swcorrespdetaillogcsv.WriteLine("NUMLIGNE;NUMRSS;NUMADMIN;NBERREURS;LISTE ERREURS");


                sSQL = "SELECT * from CORRESP_EXP WHERE ERR_NBCHAMPS=1 OR ERR_PRESNUMADMNUMRSS=1 OR ERR_RATTACHMENTIMPOS=1 OR ERR_RATTACHMULTIPLE=1 OR ERR_NUMENQMULTRSS=1 ORDER BY NUMLIGNE";
                try
                {
                    objOLECON = new OleDbConnection(_sDataConnexion);
                    objOLECMD = new OleDbCommand(sSQL, objOLECON);
                    objOLECON.Open();
                    objOLEDR = objOLECMD.ExecuteReader();
                    string sLigneLog = String.Empty;
                    int iErrTrouvees = 0;
                    while (objOLEDR.Read())
                    {
                        sLigneLog = String.Empty;
                        iErrTrouvees = 0;
                        for (int i = 0; i < objOLEDR.FieldCount; i++)
                        {
                            string sErr = String.Empty;
                            switch (objOLEDR.GetName(i))
                            {
                                case "ERR_NBCHAMPS":
                                    sErr = ((int)erreursCORRESP.ERRCORRESP_NBCHAMPS).ToString();
                                    break;
                                case "ERR_PRESNUMADMNUMRSS":
                                    sErr = ((int)erreursCORRESP.ERRCORRESP_PRESNUMADMNUMRSS).ToString();
                                    break;
                                case "ERR_RATTACHMENTIMPOS":
                                    sErr = ((int)erreursCORRESP.ERRCORRESP_ERR_RATTACHMENTIMPOS).ToString();
                                    break;
                                case "ERR_RATTACHMULTIPLE":
                                    sErr = ((int)erreursCORRESP.ERRCORRESP_ERR_RATTACHMENTMULTIPLE).ToString();
                                    break;
                                case "ERR_NUMENQMULTRSS":
                                    sErr = ((int)erreursCORRESP.ERRCORRESP_ERR_NUMENQMULTRSS).ToString();
                                    break;
                            }
                            if (sErr != String.Empty && !objOLEDR.IsDBNull(i) && (int)objOLEDR.GetValue(i) == 1)
                            {
                                sLigneLog += ";" + sErr;
                                iErrTrouvees++;
                            }
                        }
                        sLigneLog = iErrTrouvees.ToString() + sLigneLog;
                        // Ordinals 2 and 3 are NUMADM and NUMRSS in the CORRESP_EXP layout; the
                        // line reads NUMLIGNE;NUMRSS;NUMADM;count;codes.
                        sLigneLog = (objOLEDR.IsDBNull(2) ? "" : objOLEDR["NUMADM"]) + ";" + sLigneLog;
                        sLigneLog = (objOLEDR.IsDBNull(3) ? "" : objOLEDR["NUMRSS"]) + ";" + sLigneLog;
                        sLigneLog = Convert.ToInt32(objOLEDR["NUMLIGNE"]) + ";" + sLigneLog;
                        swcorrespdetaillogcsv.WriteLine(sLigneLog);
                    }
                }
                finally
                {
                    if (objOLEDR != null)
                        objOLEDR.Close();

                    if (objOLECMD != null)
                        objOLECMD.Dispose();

                    if (objOLECON != null && objOLECON.State == ConnectionState.Open)
                        objOLECON.Close();
                }
            }
            catch (Exception e)
            {
                throw new OException("Problème lors du traitement du de correspondance enquête/PMSI" + Environment.NewLine + e.Message, e);
            }
            finally
            {
                if (swlogsynth != null)
                    swlogsynth.Close();

                if (swcorrespdetaillogcsv != null)
                    swcorrespdetaillogcsv.Close();

                if (swcorrespexp != null)
                    swcorrespexp.Close();

                if (srficcorrespansi != null)
                    srficcorrespansi.Close();

                if (swfichier != null)
                    swfichier.Close();
            }
        }
        /// <summary>
        /// Writes schema.ini for siips.txt: no header row, ';' delimited, ANSI, and 30 typed
        /// columns whose order must match the line layout built in TraiterSIIPS, that is the 21
        /// input fields, then the eight flag and day columns, then NUMLIGNE. The file is
        /// overwritten, so it describes only siips.txt until the correspondence pass rewrites it.
        /// </summary>
        private void CreerSchemaImportationSIIPS()
        {
            StreamWriter swfichier = null;

            try
            {
                swfichier = new StreamWriter(appconfig.sDirWks + "\\schema.ini", false, System.Text.Encoding.Default);
                swfichier.WriteLine("[siips.txt]");
                swfichier.WriteLine("ColNameHeader=False");
                swfichier.WriteLine("Format=Delimited(;)");
                swfichier.WriteLine("MaxScanRows=10");
                swfichier.WriteLine("CharacterSet=ANSI");
                // Identifiers and dates are imported as text; the dates are converted later in SQL
                // with CVDate.
                swfichier.WriteLine("col1=FINESS Char Width 9");
                swfichier.WriteLine("col2=US Char Width 20");
                swfichier.WriteLine("col3=NUMRSS Char Width 20");
                swfichier.WriteLine("col4=NUMADM Char Width 20");
                swfichier.WriteLine("col5=DATEENTUM Char Width 10");
                swfichier.WriteLine("col6=DATESORUM Char Width 10");
                swfichier.WriteLine("col7=CHGTOTSOINBASE Integer");
                swfichier.WriteLine("col8=CHGTOTSOINTECH Integer");
                swfichier.WriteLine("col9=CHGTOTSOINEDREL Integer");
                swfichier.WriteLine("col10=INCAPSOINSHYG Integer");
                swfichier.WriteLine("col11=ATTINTEGPEAU Integer");
                swfichier.WriteLine("col12=ALTELIMURFEC Integer");
                swfichier.WriteLine("col13=ALTMOBPHY Integer");
                swfichier.WriteLine("col14=INCAPPARTOTALIM Integer");
                swfichier.WriteLine("col15=ISOLEMSOCIAL Integer");
                swfichier.WriteLine("col16= ALTOPERPENSEE Integer");
                swfichier.WriteLine("col17= PERTESPOIR Integer");
                swfichier.WriteLine("col18= ANXIETEPEUR Integer");
                swfichier.WriteLine("col19= MANQUECONNAISS Integer");
                swfichier.WriteLine("col20= COMPLICPOSTOP Integer");
                swfichier.WriteLine("col21= DOULEUR Integer");
                // Columns 22 onward are produced by TraiterSIIPS rather than read from the source
                // file; NBJOURS_US sits between the date flags and the presence flag, in the order
                // they are appended.
                swfichier.WriteLine("col22= ERR_NBCHAMPS Integer");
                swfichier.WriteLine("col23= ERR_FORMATDATES Integer");
                swfichier.WriteLine("col24= ERR_DATENTSUPDATESOR Integer");
                swfichier.WriteLine("col25= NBJOURS_US Integer");
                swfichier.WriteLine("col26= ERR_PRESNUMADMNUMRSS Integer");
                swfichier.WriteLine("col27= ERR_CODEUNITESOINSABS Integer");
                swfichier.WriteLine("col28= ERR_INDICSIIPSVALERRON Integer");
                swfichier.WriteLine("col29= ERR_VARCOMPLVALERRON Integer");
                swfichier.WriteLine("col30= NUMLIGNE Integer");
                swfichier.Close();
            }
            finally
            {
                if (swfichier != null)
                    swfichier.Close();
            }
        }

        /// <summary>
        /// Checks fields 7 to 9: returns 1 at the first one that is not an integer or is negative,
        /// -1 as soon as one is missing, otherwise 0. Example: fields 7 and 8 holding 3 and x give
        /// 1, and an 8-field line with valid fields 7 and 8 gives -1. It reads the shared split
        /// fields, so it must follow the split of the current line.
        /// </summary>
        private int ControleIndicSiips()
        {
            int _valeur = 0;
            int _iretour = 0;
            // i is a 1-based field number, hence the i - 1 index.
            for (int i = 7; i <= 9; i++)
            {
                if (_nbchampsLus >= i)
                {
                    if (int.TryParse(_leschampsLus[i - 1], out _valeur) == false)
                    {
                        _iretour = 1;
                        break;
                    }
                    else
                    {
                        if (_valeur < 0)
                        {
                            _iretour = 1;
                            break;
                        }
                    }
                }
                else
                {
                    _iretour = -1;
                    break;
                }
            }
            return (_iretour);
        }
        /// <summary>
        /// Checks fields 10 to 21: an empty field is accepted, otherwise the value must be an
        /// integer from 0 to 3. Returns 1 at the first bad value, -1 at the first missing field,
        /// else 0; a bad value found before the first missing field still gives 1.
        /// </summary>
        private int ControleVariablesComplementaires()
        {
            int _valeur = 0;
            int _iretour = 0;
            for (int i = 10; i <= NB_CHAMPS_SIIPS; i++)
            {
                if (_nbchampsLus >= i)
                {
                    if (_leschampsLus[i - 1] != "")
                    {
                        if (int.TryParse(_leschampsLus[i - 1], out _valeur) == false)
                        {
                            _iretour = 1;
                            break;
                        }
                        else
                        {
                            // Example: 2 passes, while 4 or -1 returns 1; int.TryParse with its
                            // default style also accepts surrounding white space, so " 1" passes.
                            if (_valeur != 0 && _valeur != 1 && _valeur != 2 && _valeur != 3)
                            {
                                _iretour = 1;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    _iretour = -1;
                    break;
                }
            }
            return (_iretour);
        }
        /// <summary>
        /// Writes schema.ini for correspondance.txt, replacing the SIIPS content; the six columns
        /// are the three input fields followed by the two flags and NUMLIGNE appended in
        /// TraiterFichierCorrespondance.
        /// </summary>
        private void CreerSchemaImportationCorresp()
        {
            StreamWriter swfichier = null;

            try
            {
                swfichier = new StreamWriter(appconfig.sDirWks + "\\schema.ini", false, System.Text.Encoding.Default);
                swfichier.WriteLine("[correspondance.txt]");
                swfichier.WriteLine("ColNameHeader=False");
                swfichier.WriteLine("Format=Delimited(;)");
                swfichier.WriteLine("MaxScanRows=10");
                swfichier.WriteLine("CharacterSet=ANSI");
                swfichier.WriteLine("col1=NUMADM Char Width 20");
                swfichier.WriteLine("col2=NUMRSS Char Width 20");
                swfichier.WriteLine("col3=NUMSEQENQ Char Width 20");
                swfichier.WriteLine("col4= ERR_NBCHAMPS Integer");
                swfichier.WriteLine("col5= ERR_PRESNUMADMNUMRSS Integer");
                swfichier.WriteLine("col6= NUMLIGNE Integer");
                swfichier.Close();
            }
            finally
            {
                if (swfichier != null)
                    swfichier.Close();
            }
        }
        /// <summary>
        /// Writes siipscorresp_err.txt with one line per FINESS and NUMRSA among rows that pass the
        /// blocking checks, listing their non-blocking errors. It uses the same filter as the SIIPS
        /// export, so each exported RSA gets a line even with a count of 0; the file is deleted
        /// when no group is found.
        /// </summary>
        private void GenererFichierErreurExporte()
        {
            StreamWriter swErreurExporte = null;
            OleDbConnection odbconErr = null;
            OleDbCommand odbcommandErr = null;
            OleDbDataReader odbreaderErr = null;
            string sRepTravail = appconfig.sDirWks;
            // Cleared at the first group read; if it is still true after the loop, the file is
            // deleted.
            bool blAucunSejourCasem20 = true;
            try
            {
                swErreurExporte = new StreamWriter(sRepTravail + "\\siipscorresp_err.txt", false, System.Text.Encoding.Default);
                string ssqlerr = "SELECT FINESS,NUMRSA,SUM(ERR_CODEUNITESOINSABS) AS ERRUS,SUM(ERR_INDICSIIPSVALERRON) AS ERRIND,SUM(ERR_VARCOMPLVALERRON) AS ERRVARCOMP,SUM(ERR_SEQUENCEMENT) AS ERRSEQ,SUM(ERR_NBJOURSSIIPSSUPNBJOURSPMSI) AS ERRNBJPMSI FROM SIIPS_EXP WHERE ERR_NBCHAMPS=0 AND ERR_FORMATDATES=0 AND ERR_DATENTSUPDATESOR=0 AND ERR_PRESNUMADMNUMRSS=0 AND ERR_FINESSERRONNE IS NULL AND ERR_RATTACHMENTIMPOS=0 AND ERR_DATEENTSTRICTINFPMSI IS NULL AND ERR_DATESORSTRICTSUPPMSI IS NULL GROUP BY FINESS,NUMRSA ORDER BY NUMRSA";
                try
                {
                    odbconErr = new OleDbConnection(_sDataConnexion);
                    odbcommandErr = new OleDbCommand(ssqlerr, odbconErr);
                    odbconErr.Open();
                    odbreaderErr = odbcommandErr.ExecuteReader();
                    string sLigne = string.Empty;
                    int iErrUS = 0;
                    int iErrInd = 0;
                    int iErrVarComp = 0;
                    int iErrSeq = 0;
                    int iErrNBPMSI = 0;
                    int iTotErreur = 0;

                    while (odbreaderErr.Read())
                    {
                        blAucunSejourCasem20=false;
                        sLigne = string.Empty;
                        iErrUS = odbreaderErr.IsDBNull(2) ? 0 : Convert.ToInt32(odbreaderErr["ERRUS"]);
                        // Each code is repeated as many times as rows of the RSA carry it: two
                        // rows missing US and one sequence error give "3;20;20;23" once the total
                        // is prepended.
                        for (int i = 0; i < iErrUS; i++)
                        {
                            sLigne += ";" + ((int)erreursSIIPS.ERRSIIPS_ABSUS).ToString();
                        }
                        iErrInd = odbreaderErr.IsDBNull(3) ? 0 : Convert.ToInt32(odbreaderErr["ERRIND"]);
                        for (int i = 0; i < iErrInd; i++)
                        {
                            sLigne += ";" + ((int)erreursSIIPS.ERRSIIPS_VALINDIC).ToString();
                        }
                        iErrVarComp = odbreaderErr.IsDBNull(4) ? 0 : Convert.ToInt32(odbreaderErr["ERRVARCOMP"]);
                        for (int i = 0; i < iErrVarComp; i++)
                        {
                            sLigne += ";" + ((int)erreursSIIPS.ERRSIIPS_VALVARCOMPL).ToString();
                        }
                        iErrSeq = odbreaderErr.IsDBNull(5) ? 0 : Convert.ToInt32(odbreaderErr["ERRSEQ"]);
                        for (int i = 0; i < iErrSeq; i++)
                        {
                            sLigne += ";" + ((int)erreursSIIPS.ERRSIIPS_SEQUENCEMENT).ToString();
                        }
                        iErrNBPMSI = odbreaderErr.IsDBNull(6) ? 0 : Convert.ToInt32(odbreaderErr["ERRNBJPMSI"]);
                        for (int i = 0; i < iErrNBPMSI; i++)
                        {
                            sLigne += ";" + ((int)erreursSIIPS.ERRSIIPS_NBJOURSPMSI).ToString();
                        }
                        iTotErreur = iErrUS + iErrInd + iErrVarComp + iErrSeq + iErrNBPMSI;
                        sLigne = iTotErreur.ToString() + sLigne;
                        // Layout: FINESS; period padded to 2; year padded to 4; NUMRSA padded to
                        // 10; then the total and the codes.
                        swErreurExporte.WriteLine("{0};{1};{2};{3};{4}",
                            odbreaderErr["FINESS"], periode.PadLeft(2, '0'), annee.PadLeft(4, '0'), odbreaderErr["NUMRSA"].ToString().PadLeft(10, '0'), sLigne);
                    }
                }
                finally
                {
                    if (odbreaderErr != null)
                        odbreaderErr.Close();

                    if (odbcommandErr != null)
                        odbcommandErr.Dispose();

                    if (odbconErr != null && odbconErr.State == ConnectionState.Open)
                        odbconErr.Close();
                }
                swErreurExporte.Close();
                swErreurExporte = null;
                //si aucun enregistrement a exporter efface le fichier
                if (blAucunSejourCasem20)
                {
                    File.Delete(sRepTravail + "\\siipscorresp_err.txt");
                }

            }
            finally
            {
                if (swErreurExporte != null)
                    swErreurExporte.Close();
            }
        }
    }
}
