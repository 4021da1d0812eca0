/*
 * Runs one full processing pass over PMSI input files. Traitement calls a fixed sequence of steps,
 * most of them defined in other parts of this partial class, and reports each stage to
 * Quatevia.Suivi before it runs. The steps do not pass data to each other directly. Instead they
 * share instance state: the configuration object, the TraitUM instance, the temporary file
 * collection, the identifying strings and the two hashtables. The entry-file setters copy input
 * files into the configuration's input backup folder. ProcessAtuFile runs the PmsiExporter on the
 * ATU file, copies its work-folder outputs to backup and log files, and writes a summary of
 * rejected stays.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using ControlFiness;
using Utilite;

namespace ETAPESTT
{
    public partial class EtapTrait
    {
        private string currentOutputFile = "";
        public String RssTraitFile = "";
        public String RssIniFile = "";
        public String g_Fact = "";
        public String g_FicFactErr = "";
        public String g_FicMerge = "";
        public String g_FicMergeErr = "";
        public String RsaFile = "";
        public String RssFile = "";        
        public String AnoFile = "";
        public String PipFile = "";
        public String AtuFile = "";
        public String g_FicRsaErr = "";
        public String g_FicRsaDiff = "";
        public String g_LogGenrsap = "";
        public String g_LogGeneral = "";
        public String g_FicRsfa = "";

        public String g_FicFact = "";
        public String UmFile = "";
        public String g_FicUMansi = "";
        public String g_FicCltFact = "";
        public String g_FicCltLog = "";
        public String g_FicCltErr = "";
        public String g_FicCltRsfLog = "";
        /// <summary>
        /// Needs to be set through OCnfCur before any entry-file setter or Traitement is used,
        /// because those read its folder paths without a null check.
        /// </summary>
        private configuration.OConfig appConfig;
        /// <summary>
        /// ProcessAtuFile creates and initialises one on demand when this is null, and uses its
        /// connection string for the PMSI exporter.
        /// </summary>
        private TraitUM traitUm; 
        private exportation.OExportation exporter = new exportation.OExportation();
        private sauvegarde.OSauvegarde backupService = new sauvegarde.OSauvegarde();
        private string finess = string.Empty;
        private string year = string.Empty;
        private string period = string.Empty;
        private string appSignature = string.Empty;
        private string calculatedVersion = string.Empty;
        private string spareTextTwo = string.Empty;
        private string spareTextThree = string.Empty;
        private string header = string.Empty;
        private string rssEntryFile = string.Empty;
        private string rssUsedFile = string.Empty;
        private string umEntryFile = string.Empty;
        private string rsfEntryFile = string.Empty;
        private string rsfFileName = string.Empty;
        private string spareTextFour = string.Empty;
        public string g_FicSejNonAutor = string.Empty;
        /// <summary>
        /// Starts false and is passed unchanged to TraitUM.TraitFicComp by Traitement in the code
        /// shown here.
        /// </summary>
        private bool dialyseMode = false;

        /// <summary>
        /// Its BasePath is the prefix of the two double-stay log paths exposed below.
        /// </summary>
        private TempFileCollection tempFiles = new TempFileCollection();
        private int anonymizedCount = 0;
        Hashtable mergeKeyLines;
        Hashtable rsfaBlocks;

        private static Regex NumericPattern;
        private static Func<CtrlFiness, bool> controlFilter;

        public configuration.OConfig OCnfCur
        {
            get { return appConfig; }
            set { appConfig = value; }
        }
        public TraitUM OTraitCur
        {
            get { return traitUm; }
            set { traitUm = value; }
        }

        public string sFINESS
        {
            get { return finess; }
            set { finess = value; }
        }

        /// <summary>
        /// The year of the processing; it goes as the year to ExportFullReport, ExportSimpleReport
        /// and the padder.
        /// </summary>
        public string sANNEE
        {
            get { return year; }
            set { year = value; }
        }

        public string sPERIODE
        {
            get { return period; }
            set { period = value; }
        }

        public string sSgnAPP
        {
            get { return appSignature; }
            set { appSignature = value; }
        }

        /// <summary>
        /// The setter copies an existing file into the input backup folder, overwriting any file of
        /// the same name, and stores the path of the copy rather than the given path. For example,
        /// "C:\in\a.rss" becomes sDirSauvIn + "\a.rss". A path that does not exist is silently
        /// ignored and the previous value is kept.
        /// </summary>
        public string RssEntryFile
        {
            get { return rssEntryFile; }
            set 
            {
                if (File.Exists(value))
                {
                    FileInfo oInfo = new FileInfo(value);
                    File.Copy(oInfo.FullName, this.OCnfCur.sDirSauvIn + "\\" + oInfo.Name, true);
                    rssEntryFile = this.OCnfCur.sDirSauvIn + "\\" + oInfo.Name;
                }
            }
        }
        /// <summary>
        /// Same copy-and-redirect rule as RssEntryFile: the stored value is the backup copy's path,
        /// and a missing file leaves the value unchanged.
        /// </summary>
        public string RssUsedFile
        {
            get { return rssUsedFile; }
            set 
            {
                if (File.Exists(value))
                {
                    FileInfo oInfo = new FileInfo(value);
                    File.Copy(oInfo.FullName, this.OCnfCur.sDirSauvIn + "\\" + oInfo.Name, true);
                    rssUsedFile = this.OCnfCur.sDirSauvIn + "\\" + oInfo.Name;
                }
            }
        }

        /// <summary>
        /// Same copy-and-redirect rule as RssEntryFile, applied to the UM input.
        /// </summary>
        public string UmEntryFile
        {
            get { return umEntryFile; }
            set 
            {
                if (File.Exists(value))
                {
                    FileInfo oInfo = new FileInfo(value);
                    File.Copy(oInfo.FullName, this.OCnfCur.sDirSauvIn + "\\" + oInfo.Name, true);
                    umEntryFile = this.OCnfCur.sDirSauvIn + "\\" + oInfo.Name;
                }
            }
        }

        /// <summary>
        /// Unlike the other entry setters, this one throws when the file is missing and never
        /// updates its field. The given file is copied over whatever path rsfEntryFile already
        /// holds. With the initial empty string as destination, File.Copy throws instead.
        /// </summary>
        public string RsfEntryFile
        {
            get { return rsfEntryFile; }
            set
            {
                if (!File.Exists(value))
                    throw new FileNotFoundException("Le fichier RSF n'existe pas" + System.Environment.NewLine);
                File.Copy(value, rsfEntryFile, true);
            }
        }

        /// <summary>
        /// Both log paths start with the temporary collection's base path (a file name prefix, as
        /// for the result files of Initialise), so they point into the temporary working area and
        /// not into the log folder.
        /// </summary>
        public string sLogSejDblTra
        {
            get { return tempFiles.BasePath + "Log_sej_avec_dbl_tra.txt"; }
        }

        public string sLogSejDblTraErr
        {
            get { return tempFiles.BasePath + "Log_sej_avec_dbl_tra_err.txt"; }
        }
        
        /// <summary>
        /// Read from the exporter, so it reflects whatever name the export step has set on it.
        /// </summary>
        public string sFicExp
        {
            get { return exporter.sNomFichExport; }
        }

        public string sEntete
        {
            get { return header; }
            set { header = value; }
        }

        public int nbNumerosAnonymes
        {
            get { return anonymizedCount; }
            set { anonymizedCount = value; }
        }

        /// <summary>
        /// The steps depend on order, because each one works on files and fields that earlier steps
        /// produced. Any exception is rethrown as commun.OException, with the original kept as the
        /// inner exception. The finally block always removes generated files and the
        /// configuration's folders, even after a failure.
        /// </summary>
        public void Traitement(string FicRss, string FicRsf, string FicUm, string FicATU, string FicORP)
        {
            try
            {
                // Points the Agraf working directory at the application folder before the import
                // step uses it.
                Quatevia.Pmsi.Agraf.Rep.RepTravail = OCnfCur.sDirApp;
                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.INITIALISATION), "");
                RunImport(FicRss, FicRsf);
                
                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.INIT_DLLPATCH_QUATEVIA), "Fin d'initialisation des fonctions SmartPatch190");
                EnsureFactProcessed(FicRsf);

                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.GESTION_PMSI_DATA_TIME), "");
                RunStartupChecks();
                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.INIT_FACTURATION), "");
                RunTraitExport();
                // TraitFicComp is sandwiched between NettoyFicGen and RenomFicComp. It receives
                // the UM file, the base name from GetTtFileName and the dialysis flag.
                NettoyFicGen();
                OTraitCur.TraitFicComp(FicUm, GetTtFileName(), dialyseMode);
                RenomFicComp();

                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.GESTION_SOR), "");
                RunControlAndArchive();

                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.CONSTRUCTION), "");
                LoadKeySets();

                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.INCOHERENCES), "");
                CountDistinctMergeKeys();

                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.ANONYMISATION), "");
                ApplyDatabaseUpdates();

                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.CMS_PIP), "");
                ProcessAtuFile(FicATU);
                ImportTraitFile(FicORP);
                ApplyRsaUpdates();
                
                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.REPRISE_ERREUR), "");
                WriteLogEntries();
                GestLog();
                
                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.VERIF_FIN_DE_SEJOUR), "");
                PadOutputFiles();
                
                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.UCNM_ACENORM_ANJ), "");
                CollectBackupFiles();
                
                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.DEPLAFONNEMENT_ACENORM_ANJ), "");
                ExportArchives();

                Quatevia.Suivi.Renseigne(Convert.ToInt32(ProgressConstants.Bootstrapper.EtapeSuivi.FIN_AGRAF), "");
            }
            catch (Exception ex)
            {
                throw (new commun.OException("erreur de'traitement : " + System.Environment.NewLine + ex.Message, ex));
            }
            finally
            {
                // GestLog already ran at the end of a successful pass. It runs again here whenever
                // avis.txt is absent from the FINESS format folder, and that includes runs that
                // succeeded.
                if (File.Exists(OCnfCur.sDirFmt + "\\" + finess + "\\avis.txt") == false)
                {
                    GestLog();
                }
                SuppFicGen();
                OCnfCur.DeleteDossiers();
            }
        }
        /// <summary>
        /// Copies the ATU file to the input backup folder, then runs the full report export into
        /// the FINESS format folder using the work folder as scratch space. It then turns the
        /// work-folder outputs ERREURS, ERRFICHIER and RAPPORT into backup copies and log sections,
        /// and finally counts rejections for the summary file.
        /// </summary>
        private void ProcessAtuFile(string FicATU)
        {
            try
            {
                int validateMCO, err_norejeter;
                validateMCO = err_norejeter = 0;
                // File.Exists is false for an empty path, so an absent ATU argument takes the else
                // branch.
                if (File.Exists(FicATU) && FicATU.Trim().Length > 0)
                {
                    FileInfo oFicATU = new FileInfo(FicATU);
                    Util.CopyFile(FicATU, OCnfCur.sDirSauvIn + "\\" + oFicATU.Name);
                    // Lazy creation covers callers that never assigned a TraitUM. Initialise must
                    // run before sDataConnexion is read.
                    if (OTraitCur == null)
                    {
                        OTraitCur = new TraitUM();
                        OTraitCur.OCnfCur = OCnfCur;
                        OTraitCur.Initialise();
                    }
                    PmsiExport.PmsiExporter pmsiExporter = new PmsiExport.PmsiExporter(OTraitCur.sDataConnexion);
                    // Both reference sets are prepared into the work folder before
                    // ExportFullReport reads from it.
                    pmsiExporter.PrepareReference(OCnfCur.sDirWks, OCnfCur.sDirRef + "\\MINIMUM\\ANNEES", "");
                    pmsiExporter.PrepareReference(OCnfCur.sDirWks, OCnfCur.sDirRef + "\\REF_ENS\\ACENS", "");

                    // Any non-zero return code is treated as failure. The outer catch then rewraps
                    // this exception.
                    if (pmsiExporter.ExportFullReport(finess, year, period, FicATU, OCnfCur.sDirFmt + "\\" + finess, OCnfCur.sDirWks) != 0)
                        throw new commun.OException("Problème à l'exécution du FMTUTM.dll");
                    // ERREURS is saved to the output backup as .atu and ERRFICHIER as .faux, each
                    // named after GetTtFileName.
                    if (File.Exists(OCnfCur.sDirWks + "\\ERREURS")) 
                        Util.CopyFile(OCnfCur.sDirWks + "\\ERREURS", OCnfCur.sDirSauvOut + "\\" + GetTtFileName() + ".atu");

                    if (File.Exists(OCnfCur.sDirWks + "\\ERRFICHIER"))
                        Util.CopyFile(OCnfCur.sDirWks + "\\ERRFICHIER", OCnfCur.sDirSauvOut + "\\" + GetTtFileName() + ".faux");

                    // Opened in append mode, so these sections are added after whatever the run's
                    // log already holds. The RAPPORT section is written before the ERREURS
                    // section.
                    StreamWriter swLog = new StreamWriter(OCnfCur.sDirLog + "\\" + GetTtFileName() + ".log", true, System.Text.Encoding.Default);
                    
                    if (File.Exists(OCnfCur.sDirWks + "\\RAPPORT"))
                    {
                        swLog.WriteLine("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
                        swLog.WriteLine("&&&&&&&ERREUR UCNM & Minimum année&&&&&&");
                        swLog.WriteLine("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
                        swLog.WriteLine("");
                        swLog.WriteLine("---Récapitulatif Général des erreurs---");
                        swLog.WriteLine("");
                        Util.ConcatFic(OCnfCur.sDirWks + "\\RAPPORT", swLog);
                        swLog.WriteLine("");
                    }
                    if (File.Exists(OCnfCur.sDirWks + "\\ERREURS"))
                    {
                        swLog.WriteLine("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
                        swLog.WriteLine("&&&&&&&&&ERREUR ACE NORMAND -ANJ&&&&&&&&");
                        swLog.WriteLine("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
                        swLog.WriteLine("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
                        swLog.WriteLine("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
                        swLog.WriteLine("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
                        swLog.WriteLine("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
                        swLog.WriteLine("");
                        Util.ConcatFic(OCnfCur.sDirWks + "\\ERREURS", swLog);
                    }
                    swLog.Close();
                    // ERREURS is copied a third time, this time to the input backup folder with
                    // the .err extension.
                    if (File.Exists(OCnfCur.sDirWks + "\\ERREURS"))
                    {
                        Util.CopyFile(OCnfCur.sDirWks + "\\ERREURS", OCnfCur.sDirSauvIn + "\\" + GetTtFileName() + ".err");
                    }

                    // Both counters start at zero and are filled by reference. The second summary
                    // figure is their difference. For example, err_norejeter 12 and validateMCO 5
                    // give 5 stays rejected at MCO validation and 7 at prise en charge.
                    VerifTabValid("SEJERR.CTL", ref err_norejeter);
                    VerifTabValid("PHASE", ref validateMCO);
                    WriteSummaryLog(validateMCO, err_norejeter - validateMCO);
                }
                else
                {
                    // With no ATU file, empty .atu and .faux files are still created in the output
                    // backup, so both names exist either way.
                    StreamWriter swATU = new StreamWriter(OCnfCur.sDirSauvOut + "\\" + GetTtFileName() + ".atu", false, System.Text.Encoding.Default);
                    swATU.Close();
                    swATU = new StreamWriter(OCnfCur.sDirSauvOut + "\\" + GetTtFileName() + ".faux", false, System.Text.Encoding.Default);
                    swATU.Close();
                }
            }
            catch (Exception ex)
            {
                // The new exception carries the caught exception's message, but its inner
                // exception is the caught one's InnerException. That can be null.
                throw (new commun.OException("Problème lors de l'exécution du FMTUTM" + System.Environment.NewLine + ex.Message, ex.InnerException));
            }
        }

        /// <summary>
        /// Overwrites the .rs file in the log folder on every call. Each count is formatted with
        /// grouping in the current culture and right-aligned to eight characters. For example, 1234
        /// shows as "   1,234" under an English culture.
        /// </summary>
        private void WriteSummaryLog(int nbRejetValidaMco, int nbRejetPip)
        {
            StreamWriter swrs = new StreamWriter(OCnfCur.sDirLog + "\\" + GetTtFileName() + ".rs", false, System.Text.Encoding.Default);
            swrs.WriteLine("********************************************");
            swrs.WriteLine("*       Etat des séjours à l'issue         *");
            swrs.WriteLine("********************************************");
            swrs.WriteLine();
            swrs.WriteLine("({0,8}) séjour(s) rejeté(s) à la validation MCO", nbRejetValidaMco.ToString("#,##0"));
            swrs.WriteLine("({0,8}) séjour(s) rejeté(s) à la prise en Charge", nbRejetPip.ToString("#,##0"));
            swrs.WriteLine("********************************************");
            swrs.Close();
        }
    }
}
