/*
 * Main window of a desktop tool that turns stay and billing input files into XML export files,
 * then copies or transmits them. The user picks input paths and a period. The UM step cleans the
 * RSS file, optionally imports the UM file, and runs a recording dialog whose result sets
 * bResValid and signs the UM export. The RSF step needs bResValid and a valid UM signature, or the
 * no-RSS option. It hands the RSF file to oEtapTrait, which writes XML into the export folder and
 * sets bResTraitem. Export and transmission read that folder. Paths, period and FINESS live in the
 * INI file named by oConfig, which all three helper objects share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Resources;
using System.Diagnostics;
using Quatevia.ePOP3;
using Ini;

using AGRAF;

using Utilite;

namespace traitement
{
	/// <summary>
	/// Single-instance main form; Main creates it with the command-line arguments, which
	/// RecupFicEnt turns into preselected input files.
	/// </summary>
	public class frTraitement : System.Windows.Forms.Form
	{
        /// <summary>
        /// Set false at the start of every RSF run and true only for a run with the no-RSS option;
        /// LanceTraitement passes it to oEtapTrait.MajParam.
        /// </summary>
        public bool bDialyse;

        /// <summary>
        /// Set true by LanceTraitement once the engine has run; btnExporter refuses to export while
        /// it is false.
        /// </summary>
        private bool     bResTraitem;
        /// <summary>
        /// When true, the log menu handlers open their files without first checking that they
        /// exist.
        /// </summary>
        private bool     bLogDispo;
		/// <summary>
		/// Result of the recording dialog. LanceTraitement requires it, together with a valid UM
		/// signature, unless the no-RSS option is checked. When false, btnTraitUm rebuilds the
		/// working folders from scratch. It is reset to false whenever the RSS, UM, ATU or ORP file
		/// or the period changes.
		/// </summary>
		private bool     bResValid;

        private string tabTemp;
        private string entTemp;
        /// <summary>
        /// Header read from the RSS input by btnTraitUm and also stored on the EtapTrait instance
        /// for the end of processing.
        /// </summary>
        private string sEntete;
        /// <summary>
        /// Stay file handed to the engine. After the UM step it is the validated RSS file; in a
        /// no-RSS run it is the empty placeholder created in the work folder. LanceTraitement
        /// appends Resources._218 to it when calling Traitement.
        /// </summary>
        private string sFicRssTrait;
        private string sRssIni;
        /// <summary>
        /// Backing fields of the input properties below; an empty string means no file was chosen.
        /// </summary>
        private string _sFicRSSEnt;
        private string _sFicRSFEnt; 
        private string _sDossierRSFEnt;
        private string _sFicUMEnt;
        private string _sFicATUEnt;
        private string _sFicORPEnt;

        /// <summary>
        /// Computed once in frTraitement_Load and checked again by oConfig.VerifSig before each RSF
        /// run and each transmission.
        /// </summary>
        private string signatureApp;
        /// <summary>
        /// Semicolon-separated list of the export file names produced in the current RSF run; it is
        /// emptied at the start of each run, so two processed files give "a;b".
        /// </summary>
        private string fichiersExport;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The single configuration object; the constructor hands the same instance to
        /// oGestInterface, oEtapTrait and oTraitUm so they share folders and the INI path.
        /// </summary>
        private configuration.OConfig oConfig;
        private configuration.OGestionInterface oGestInterface;
        /// <summary>
        /// Replaced by btnTraitUm with the instance it used once the recording dialog has been
        /// shown, so LanceTraitement works on the state that step built.
        /// </summary>
        private ETAPESTT.EtapTrait oEtapTrait;
        /// <summary>
        /// Replaced in the UM step as above, and by a fresh instance for each file in a no-RSS RSF
        /// run.
        /// </summary>
        private ETAPESTT.TraitUM oTraitUm;
        /// <summary>
        /// Settings for transmission; btnEnvoi reloads them from file before every send.
        /// </summary>
        private EPOPClientConfiguration epopConfig;
        private System.Windows.Forms.ToolTip toolTip;

        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem mnuLogs;
        private System.Windows.Forms.MenuItem mnuLogAgraf;
        private System.Windows.Forms.MenuItem mnuAgrafIn;
        private System.Windows.Forms.MenuItem mnuFinessIn;
        private System.Windows.Forms.MenuItem mnuAgrafOut;
        private System.Windows.Forms.MenuItem mnuFinessErr;
        private System.Windows.Forms.MenuItem mnuFinessLog;
        private System.Windows.Forms.MenuItem mnuFactAvecEtm;
        private System.Windows.Forms.MenuItem mnuLogSej;
        private System.Windows.Forms.MenuItem mnuLogCs22;
        private System.Windows.Forms.MenuItem mnuLogCs11;
        private System.Windows.Forms.MenuItem mnuRecap;
        private System.Windows.Forms.MenuItem mnuParametres;
        private System.Windows.Forms.MenuItem mnuParamCache;
        private System.Windows.Forms.MenuItem mnuParamRepertoires;
        private System.Windows.Forms.MenuItem mnuExportParam;
        private System.Windows.Forms.MenuItem mnuImportParam;
        private System.Windows.Forms.MenuItem mnuAide;
        private System.Windows.Forms.MenuItem mnuAPropos;
        private System.Windows.Forms.MenuItem mnuManuel;
        private System.Windows.Forms.TextBox txtRss;
        private System.Windows.Forms.TextBox txtRsf;
        private System.Windows.Forms.Button btnOuvrirRss;
        private System.Windows.Forms.Button btnOuvrirRsf;
        private System.Windows.Forms.Label lblRss;
        private System.Windows.Forms.Label lblRsf;
        private System.Windows.Forms.Button btnQuitter;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.StatusBarPanel statusPanel;
        private System.Windows.Forms.Button btnExporter;
        private System.Windows.Forms.Button btnInfoExport;
        private System.Windows.Forms.Panel pnlTraitUm;
        private System.Windows.Forms.Button btnTraitUm;
        private System.Windows.Forms.Panel pnlTraitRsf;
        private System.Windows.Forms.Button btnTraitRsf;
        private System.Windows.Forms.Panel pnlEnvoi;
        private System.Windows.Forms.Button btnEnvoi;
        private System.Windows.Forms.TextBox txtUm;
        private System.Windows.Forms.Label lblUm;
        private System.Windows.Forms.Button btnOuvrirUm;
        private System.Windows.Forms.Button btnEffacerRss;
        private System.Windows.Forms.Button btnEffacerUm;
        private System.Windows.Forms.Button btnEffacerRsf;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialogAux;
        private System.Windows.Forms.CheckBox chkSansRss;
        private System.Windows.Forms.GroupBox grpOptions;
        private System.Windows.Forms.CheckBox chkRepertoire;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.ComboBox cboAnnee;
        private System.Windows.Forms.ComboBox cboPeriode;
        private System.Windows.Forms.Label lblPeriode;
        private System.Windows.Forms.TextBox txtAtu;
        private System.Windows.Forms.Label lblAtu;
        private System.Windows.Forms.Button btnOuvrirAtu;
        private System.Windows.Forms.Button btnEffacerAtu;
        private System.Windows.Forms.TextBox txtOrp;
        private System.Windows.Forms.Label lblOrp;
        private System.Windows.Forms.Button btnOuvrirOrp;
        private System.Windows.Forms.Button btnEffacerOrp;
        private System.Windows.Forms.GroupBox grpExport;
        private System.Windows.Forms.GroupBox grpProgression;
        /// <summary>
        /// Public so btnTraitRsf can hand it, with lblMessage, to the static progress tracker used
        /// by the engine.
        /// </summary>
        public System.Windows.Forms.ProgressBar progressBar;
        public System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.GroupBox grpRss;
        private System.Windows.Forms.GroupBox grpAtuOrp;
        private System.Windows.Forms.GroupBox grpRsf;

        /// <summary>
        /// Accepts an empty string or the path of an existing file; any other value throws
        /// OException and keeps the previous path.
        /// </summary>
        public string RssInputFile {
            get { return _sFicRSSEnt; }
            set {
                if (value == string.Empty || System.IO.File.Exists(value))
                { 
                    _sFicRSSEnt = value;
                }
                else
                    throw new commun.OException(AGRAF.Properties.Resources._141);

            }
        }
        /// <summary>
        /// Same rule as RssInputFile; the RSF step assigns this from the text box, so a typed path
        /// that does not exist aborts that run.
        /// </summary>
        public string RsfInputFile {
            get { return _sFicRSFEnt; }
            set {
                if (value == string.Empty || System.IO.File.Exists(value))
                { 
                    _sFicRSFEnt = value;
                }
                else
                    throw new commun.OException(AGRAF.Properties.Resources._137);

            }
        }
        /// <summary>
        /// Used in folder mode (chkRepertoire); accepts an empty string or an existing directory
        /// and throws otherwise.
        /// </summary>
        public string sDossierRSFEnt {
            get { return _sDossierRSFEnt; }
            set {
                if (value == string.Empty || System.IO.Directory.Exists(value))
                {
                    _sDossierRSFEnt = value;
                }
                else
                    throw new commun.OException(AGRAF.Properties.Resources._206);

            }
        }
        
        /// <summary>
        /// Unlike the RSS and RSF properties, a path that does not exist is ignored silently and
        /// the previous value stays, even though the text box shows the new text.
        /// </summary>
        public string UmInputFile {
            get { return _sFicUMEnt; }
            set {
                if (value == string.Empty || System.IO.File.Exists(value))
                { 
                    _sFicUMEnt = value;
                }
            }
        }
        /// <summary>
        /// Same silent rule as UmInputFile; the value is passed to oEtapTrait.Traitement as the ATU
        /// file.
        /// </summary>
        public string AtuInputFile {
            get { return _sFicATUEnt; }
            set {
                if (value == string.Empty || System.IO.File.Exists(value))
                { 
                    _sFicATUEnt = value;
                }
            }
        }

        /// <summary>
        /// Same silent rule as UmInputFile; passed to oEtapTrait.Traitement as the ORP file.
        /// </summary>
        public string OrpInputFile {
            get { return _sFicORPEnt; }
            set {
                if (value == string.Empty || System.IO.File.Exists(value))
                { 
                    _sFicORPEnt = value;
                }
            }
        }

        /// <summary>
        /// Order matters: configuration and the shared helpers must exist before
        /// InitializeComponent, RecupFicEnt and the combo filling use them.
        /// </summary>
        public frTraitement(string[] args)
		{
			// Initialisation Public
			tabTemp        = string.Empty;
			entTemp        = string.Empty;
            signatureApp   = string.Empty;
            fichiersExport = string.Empty;
            bResTraitem    = false;
            bResValid      = false;
            sFicRssTrait   = string.Empty;
            sRssIni        = string.Empty;
            sEntete        = string.Empty;
            _sFicRSSEnt    = string.Empty; // Paramètre RSS
            _sFicRSFEnt    = string.Empty; // Paramètre RSF
            _sFicUMEnt     = string.Empty; // Paramètre UMs
            
            // Any exception in this block is reported in one warning box; the constructor still
            // returns, and every step after the failing one is skipped.
            try {
                epopConfig = new EPOPClientConfiguration();

                // Test de l'emplacement des fichiers de configuration pour l'utilisateur courant
                if (Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail == string.Empty || AGRAF.Properties.Settings.Default.AfficheParam
                    || !System.IO.Directory.Exists(Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail)
                    || !System.IO.Directory.Exists(Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail + "//IMPORT")
                    || !System.IO.Directory.Exists(Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail + "//config")
                    ) {
                    // Runs when the working-folder setting is empty, when AfficheParam forces it,
                    // or when that folder or its IMPORT or config subfolder is missing. FrmParam
                    // is shown non-modally, so construction continues with the settings as they
                    // stand.
                    mnuParamRepertoires_Click(this, null);
                }

                // Built from the executable path; its version is written into the user settings
                // and saved at every start.
                oConfig = new configuration.OConfig(Application.ExecutablePath);
                AGRAF.Properties.Settings.Default.Version = oConfig.RenvoiVersionLogiciel();
                AGRAF.Properties.Settings.Default.Save();

                //
                // copie des fichiers de parametres depuis le repertoire de l'exe vers le repertoire de travail
                //
                FileInfo fiExe = new FileInfo(Application.ExecutablePath);

                // If the working folder still does not exist, it is replaced by the roaming
                // application-data folder plus Resources._53.
                if (!System.IO.Directory.Exists(Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail))
                {		
                    Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + AGRAF.Properties.Resources._53;
                }
 
                // Reference files are copied from the executable's folder into the working folder
                // at every start, so edits made in the working copies of those folders are
                // replaced.
                CopierRefVersNouveauRepertoire(fiExe.DirectoryName, Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail);

                oGestInterface = new configuration.OGestionInterface();
                oEtapTrait     = new ETAPESTT.EtapTrait();
                oTraitUm       = new ETAPESTT.TraitUM();

                oGestInterface.OConfCurr = oConfig;
				oEtapTrait.OCnfCur = oConfig;
				oTraitUm.OCnfCur = oConfig;

                //
                // Requis pour la prise en charge du concepteur Windows Forms
                //
                InitializeComponent();
                // Must run after InitializeComponent; the hover handlers use this tooltip.
                InitToolTip();

                this.BackColor = oGestInterface.RecupBackGrdCfg();

                //
                // Recuperation des arguments de la ligne de commande
                // 
                RecupFicEnt(args);

                // The year list is filled first because CreaPeriode builds the period list from
                // the selected year.
                oGestInterface.CreaAnnee(cboAnnee);
				oGestInterface.CreaPeriode(cboPeriode, cboAnnee);

				// Setting Text on these drop-down lists selects the matching item when one exists,
				// which raises the SelectedIndexChanged handlers; the year goes first so the
				// period list is rebuilt before the stored period label is restored.
				cboAnnee.Text = oGestInterface.RenvoiVariableIni(AGRAF.Properties.Resources._59);
                cboPeriode.Text = oGestInterface.RenvoiVariableIni(AGRAF.Properties.Resources._93);
            }
            catch (Exception ex){
                MessageBox.Show(AGRAF.Properties.Resources._54 + Environment.NewLine + ex.Message, AGRAF.Properties.Resources._7 ,MessageBoxButtons.OK, MessageBoxIcon.Warning ); 
            }
		}

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components, including the main menu, are disposed only on an explicit
			// dispose, not from the finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Code généré par le Concepteur Windows Form
        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frTraitement));
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.mnuLogs = new System.Windows.Forms.MenuItem();
            this.mnuLogAgraf = new System.Windows.Forms.MenuItem();
            this.mnuAgrafIn = new System.Windows.Forms.MenuItem();
            this.mnuFinessIn = new System.Windows.Forms.MenuItem();
            this.mnuAgrafOut = new System.Windows.Forms.MenuItem();
            this.mnuFinessErr = new System.Windows.Forms.MenuItem();
            this.mnuFinessLog = new System.Windows.Forms.MenuItem();
            this.mnuFactAvecEtm = new System.Windows.Forms.MenuItem();
            this.mnuLogSej = new System.Windows.Forms.MenuItem();
            this.mnuLogCs22 = new System.Windows.Forms.MenuItem();
            this.mnuLogCs11 = new System.Windows.Forms.MenuItem();
            this.mnuRecap = new System.Windows.Forms.MenuItem();
            this.mnuParametres = new System.Windows.Forms.MenuItem();
            this.mnuParamCache = new System.Windows.Forms.MenuItem();
            this.mnuParamRepertoires = new System.Windows.Forms.MenuItem();
            this.mnuExportParam = new System.Windows.Forms.MenuItem();
            this.mnuImportParam = new System.Windows.Forms.MenuItem();
            this.mnuAide = new System.Windows.Forms.MenuItem();
            this.mnuAPropos = new System.Windows.Forms.MenuItem();
            this.mnuManuel = new System.Windows.Forms.MenuItem();
            this.txtRss = new System.Windows.Forms.TextBox();
            this.txtRsf = new System.Windows.Forms.TextBox();
            this.btnOuvrirRss = new System.Windows.Forms.Button();
            this.btnOuvrirRsf = new System.Windows.Forms.Button();
            this.lblRss = new System.Windows.Forms.Label();
            this.lblRsf = new System.Windows.Forms.Label();
            this.btnQuitter = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.statusPanel = new System.Windows.Forms.StatusBarPanel();
            this.btnExporter = new System.Windows.Forms.Button();
            this.btnInfoExport = new System.Windows.Forms.Button();
            this.pnlTraitUm = new System.Windows.Forms.Panel();
            this.btnTraitUm = new System.Windows.Forms.Button();
            this.pnlTraitRsf = new System.Windows.Forms.Panel();
            this.btnTraitRsf = new System.Windows.Forms.Button();
            this.pnlEnvoi = new System.Windows.Forms.Panel();
            this.btnEnvoi = new System.Windows.Forms.Button();
            this.txtUm = new System.Windows.Forms.TextBox();
            this.lblUm = new System.Windows.Forms.Label();
            this.btnOuvrirUm = new System.Windows.Forms.Button();
            this.btnEffacerRss = new System.Windows.Forms.Button();
            this.btnEffacerUm = new System.Windows.Forms.Button();
            this.btnEffacerRsf = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialogAux = new System.Windows.Forms.OpenFileDialog();
            this.chkSansRss = new System.Windows.Forms.CheckBox();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.chkRepertoire = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.cboAnnee = new System.Windows.Forms.ComboBox();
            this.cboPeriode = new System.Windows.Forms.ComboBox();
            this.lblPeriode = new System.Windows.Forms.Label();
            this.txtAtu = new System.Windows.Forms.TextBox();
            this.lblAtu = new System.Windows.Forms.Label();
            this.btnOuvrirAtu = new System.Windows.Forms.Button();
            this.btnEffacerAtu = new System.Windows.Forms.Button();
            this.txtOrp = new System.Windows.Forms.TextBox();
            this.lblOrp = new System.Windows.Forms.Label();
            this.btnOuvrirOrp = new System.Windows.Forms.Button();
            this.btnEffacerOrp = new System.Windows.Forms.Button();
            this.grpExport = new System.Windows.Forms.GroupBox();
            this.grpProgression = new System.Windows.Forms.GroupBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblMessage = new System.Windows.Forms.Label();
            this.grpRss = new System.Windows.Forms.GroupBox();
            this.grpAtuOrp = new System.Windows.Forms.GroupBox();
            this.grpRsf = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.statusPanel)).BeginInit();
            this.pnlTraitUm.SuspendLayout();
            this.pnlTraitRsf.SuspendLayout();
            this.pnlEnvoi.SuspendLayout();
            this.grpOptions.SuspendLayout();
            this.grpExport.SuspendLayout();
            this.grpProgression.SuspendLayout();
            this.grpRss.SuspendLayout();
            this.grpAtuOrp.SuspendLayout();
            this.grpRsf.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuLogs,
            this.mnuParametres,
            this.mnuAide});
            // 
            // mnuLogs
            // 
            this.mnuLogs.Index = 0;
            this.mnuLogs.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuLogAgraf,
            this.mnuAgrafIn,
            this.mnuFinessIn,
            this.mnuAgrafOut,
            this.mnuFinessErr,
            this.mnuFinessLog,
            this.mnuFactAvecEtm,
            this.mnuLogSej,
            this.mnuLogCs22,
            this.mnuLogCs11,
            this.mnuRecap});
            this.mnuLogs.Text = global::AGRAF.Properties.Resources._1;
            // 
            // mnuLogAgraf
            // 
            this.mnuLogAgraf.Index = 0;
            this.mnuLogAgraf.Text = global::AGRAF.Properties.Resources._2;
            this.mnuLogAgraf.Click += new System.EventHandler(this.mnuLogAgraf_Click);
            // 
            // mnuAgrafIn
            // 
            this.mnuAgrafIn.Index = 1;
            this.mnuAgrafIn.Text = global::AGRAF.Properties.Resources._3;
            this.mnuAgrafIn.Click += new System.EventHandler(this.mnuAgrafIn_Click);
            // 
            // mnuFinessIn
            // 
            this.mnuFinessIn.Index = 2;
            this.mnuFinessIn.Text = global::AGRAF.Properties.Resources._4;
            this.mnuFinessIn.Click += new System.EventHandler(this.mnuFinessIn_Click);
            // 
            // mnuAgrafOut
            // 
            this.mnuAgrafOut.Index = 3;
            this.mnuAgrafOut.Text = global::AGRAF.Properties.Resources._5;
            this.mnuAgrafOut.Click += new System.EventHandler(this.mnuAgrafOut_Click);
            // 
            // mnuFinessErr
            // 
            this.mnuFinessErr.Index = 4;
            this.mnuFinessErr.Text = global::AGRAF.Properties.Resources._6;
            this.mnuFinessErr.Click += new System.EventHandler(this.mnuFinessErr_Click);
            // 
            // mnuFinessLog
            // 
            this.mnuFinessLog.Index = 5;
            this.mnuFinessLog.Text = global::AGRAF.Properties.Resources._200;
            this.mnuFinessLog.Click += new System.EventHandler(this.mnuFinessLog_Click);
            // 
            // mnuFactAvecEtm
            // 
            this.mnuFactAvecEtm.Index = 6;
            this.mnuFactAvecEtm.Text = global::AGRAF.Properties.Resources._8;
            this.mnuFactAvecEtm.Click += new System.EventHandler(this.mnuFactAvecEtm_Click);
            // 
            // mnuLogSej
            // 
            this.mnuLogSej.Index = 7;
            this.mnuLogSej.Text = global::AGRAF.Properties.Resources._9;
            this.mnuLogSej.Click += new System.EventHandler(this.mnuLogSej_Click);
            // 
            // mnuLogCs22
            // 
            this.mnuLogCs22.Index = 8;
            this.mnuLogCs22.Text = global::AGRAF.Properties.Resources._10;
            this.mnuLogCs22.Click += new System.EventHandler(this.mnuLogCs22_Click);
            // 
            // mnuLogCs11
            // 
            this.mnuLogCs11.Index = 9;
            this.mnuLogCs11.Text = global::AGRAF.Properties.Resources._11;
            this.mnuLogCs11.Click += new System.EventHandler(this.mnuLogCs11_Click);
            // 
            // mnuRecap
            // 
            this.mnuRecap.Index = 10;
            this.mnuRecap.Text = global::AGRAF.Properties.Resources._12;
            this.mnuRecap.Click += new System.EventHandler(this.mnuRecap_Click);
            // 
            // mnuParametres
            // 
            this.mnuParametres.Index = 1;
            this.mnuParametres.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuParamCache,
            this.mnuParamRepertoires,
            this.mnuExportParam,
            this.mnuImportParam});
            this.mnuParametres.Text = global::AGRAF.Properties.Resources._13;
            // 
            // mnuParamCache
            // 
            this.mnuParamCache.Index = 0;
            this.mnuParamCache.Text = global::AGRAF.Properties.Resources._14;
            this.mnuParamCache.Visible = false;
            // 
            // mnuParamRepertoires
            // 
            this.mnuParamRepertoires.Index = 1;
            this.mnuParamRepertoires.Text = global::AGRAF.Properties.Resources._15;
            this.mnuParamRepertoires.Click += new System.EventHandler(this.mnuParamRepertoires_Click);
            // 
            // mnuExportParam
            // 
            this.mnuExportParam.Index = 2;
            this.mnuExportParam.Text = global::AGRAF.Properties.Resources._16;
            this.mnuExportParam.Click += new System.EventHandler(this.mnuExportParam_Click);
            // 
            // mnuImportParam
            // 
            this.mnuImportParam.Index = 3;
            this.mnuImportParam.Text = global::AGRAF.Properties.Resources._17;
            this.mnuImportParam.Click += new System.EventHandler(this.mnuImportParam_Click);
            // 
            // mnuAide
            // 
            this.mnuAide.Index = 2;
            this.mnuAide.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuAPropos,
            this.mnuManuel});
            this.mnuAide.Text = global::AGRAF.Properties.Resources._18;
            // 
            // mnuAPropos
            // 
            this.mnuAPropos.Index = 0;
            this.mnuAPropos.Text = global::AGRAF.Properties.Resources._19;
            this.mnuAPropos.Click += new System.EventHandler(this.mnuAPropos_Click);
            // 
            // mnuManuel
            // 
            this.mnuManuel.Index = 1;
            this.mnuManuel.Text = global::AGRAF.Properties.Resources._20;
            this.mnuManuel.Click += new System.EventHandler(this.mnuManuel_Click);
            // 
            // txtRss
            // 
            this.txtRss.BackColor = System.Drawing.SystemColors.HighlightText;
            this.txtRss.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRss.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtRss.Location = new System.Drawing.Point(152, 27);
            this.txtRss.Name = "txtRss";
            this.txtRss.Size = new System.Drawing.Size(597, 22);
            this.txtRss.TabIndex = 1;
            this.txtRss.MouseHover += new System.EventHandler(this.txtRss_MouseHover);
            // 
            // txtRsf
            // 
            this.txtRsf.BackColor = System.Drawing.SystemColors.HighlightText;
            this.txtRsf.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtRsf.Location = new System.Drawing.Point(150, 32);
            this.txtRsf.Name = "txtRsf";
            this.txtRsf.Size = new System.Drawing.Size(598, 22);
            this.txtRsf.TabIndex = 8;
            this.txtRsf.MouseHover += new System.EventHandler(this.txtRsf_MouseHover);
            // 
            // btnOuvrirRss
            // 
            this.btnOuvrirRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOuvrirRss.Image = ((System.Drawing.Image)(resources.GetObject("btnOuvrirRss.Image")));
            this.btnOuvrirRss.Location = new System.Drawing.Point(754, 27);
            this.btnOuvrirRss.Name = "btnOuvrirRss";
            this.btnOuvrirRss.Size = new System.Drawing.Size(24, 24);
            this.btnOuvrirRss.TabIndex = 3;
            this.btnOuvrirRss.Click += new System.EventHandler(this.btnOuvrirRss_Click);
            // 
            // btnOuvrirRsf
            // 
            this.btnOuvrirRsf.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOuvrirRsf.Image = ((System.Drawing.Image)(resources.GetObject("btnOuvrirRsf.Image")));
            this.btnOuvrirRsf.Location = new System.Drawing.Point(753, 30);
            this.btnOuvrirRsf.Name = "btnOuvrirRsf";
            this.btnOuvrirRsf.Size = new System.Drawing.Size(24, 24);
            this.btnOuvrirRsf.TabIndex = 12;
            this.btnOuvrirRsf.Click += new System.EventHandler(this.btnOuvrirRsf_Click);
            // 
            // lblRss
            // 
            this.lblRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRss.Location = new System.Drawing.Point(8, 27);
            this.lblRss.Name = "lblRss";
            this.lblRss.Size = new System.Drawing.Size(130, 24);
            this.lblRss.TabIndex = 6;
            this.lblRss.Text = global::AGRAF.Properties.Resources._21;
            // 
            // lblRsf
            // 
            this.lblRsf.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRsf.Location = new System.Drawing.Point(8, 33);
            this.lblRsf.Name = "lblRsf";
            this.lblRsf.Size = new System.Drawing.Size(145, 21);
            this.lblRsf.TabIndex = 7;
            this.lblRsf.Text = global::AGRAF.Properties.Resources._22;
            // 
            // btnQuitter
            // 
            this.btnQuitter.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnQuitter.Location = new System.Drawing.Point(733, 584);
            this.btnQuitter.Name = "btnQuitter";
            this.btnQuitter.Size = new System.Drawing.Size(96, 32);
            this.btnQuitter.TabIndex = 20;
            this.btnQuitter.Text = global::AGRAF.Properties.Resources._23;
            this.btnQuitter.Click += new System.EventHandler(this.btnQuitter_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = global::AGRAF.Properties.Resources._24;
            this.openFileDialog.Title = global::AGRAF.Properties.Resources._25;
            // 
            // statusBar
            // 
            this.statusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusBar.Location = new System.Drawing.Point(0, 653);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusPanel});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(840, 22);
            this.statusBar.TabIndex = 11;
            // 
            // statusPanel
            // 
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Text = global::AGRAF.Properties.Resources._26;
            this.statusPanel.Width = 582;
            // 
            // btnExporter
            // 
            this.btnExporter.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExporter.Location = new System.Drawing.Point(283, 22);
            this.btnExporter.Name = "btnExporter";
            this.btnExporter.Size = new System.Drawing.Size(96, 34);
            this.btnExporter.TabIndex = 17;
            this.btnExporter.Text = global::AGRAF.Properties.Resources._27;
            this.btnExporter.Click += new System.EventHandler(this.btnExporter_Click);
            // 
            // btnInfoExport
            // 
            this.btnInfoExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnInfoExport.Image = ((System.Drawing.Image)(resources.GetObject("btnInfoExport.Image")));
            this.btnInfoExport.Location = new System.Drawing.Point(384, 29);
            this.btnInfoExport.Name = "btnInfoExport";
            this.btnInfoExport.Size = new System.Drawing.Size(40, 22);
            this.btnInfoExport.TabIndex = 18;
            this.btnInfoExport.Click += new System.EventHandler(this.btnInfoExport_Click);
            // 
            // pnlTraitUm
            // 
            this.pnlTraitUm.BackColor = System.Drawing.Color.DodgerBlue;
            this.pnlTraitUm.Controls.Add(this.btnTraitUm);
            this.pnlTraitUm.Location = new System.Drawing.Point(484, 86);
            this.pnlTraitUm.Name = "pnlTraitUm";
            this.pnlTraitUm.Size = new System.Drawing.Size(265, 36);
            this.pnlTraitUm.TabIndex = 7;
            // 
            // btnTraitUm
            // 
            this.btnTraitUm.BackColor = System.Drawing.Color.LightSkyBlue;
            this.btnTraitUm.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTraitUm.Location = new System.Drawing.Point(3, 3);
            this.btnTraitUm.Name = "btnTraitUm";
            this.btnTraitUm.Size = new System.Drawing.Size(260, 30);
            this.btnTraitUm.TabIndex = 7;
            this.btnTraitUm.Text = global::AGRAF.Properties.Resources._28;
            this.btnTraitUm.UseVisualStyleBackColor = false;
            this.btnTraitUm.Click += new System.EventHandler(this.btnTraitUm_Click);
            // 
            // pnlTraitRsf
            // 
            this.pnlTraitRsf.BackColor = System.Drawing.Color.DodgerBlue;
            this.pnlTraitRsf.Controls.Add(this.btnTraitRsf);
            this.pnlTraitRsf.Location = new System.Drawing.Point(483, 69);
            this.pnlTraitRsf.Name = "pnlTraitRsf";
            this.pnlTraitRsf.Size = new System.Drawing.Size(265, 36);
            this.pnlTraitRsf.TabIndex = 17;
            // 
            // btnTraitRsf
            // 
            this.btnTraitRsf.BackColor = System.Drawing.Color.LightSkyBlue;
            this.btnTraitRsf.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTraitRsf.Location = new System.Drawing.Point(2, 3);
            this.btnTraitRsf.Name = "btnTraitRsf";
            this.btnTraitRsf.Size = new System.Drawing.Size(260, 30);
            this.btnTraitRsf.TabIndex = 16;
            this.btnTraitRsf.Text = global::AGRAF.Properties.Resources._29;
            this.btnTraitRsf.UseVisualStyleBackColor = false;
            this.btnTraitRsf.Click += new System.EventHandler(this.btnTraitRsf_Click);
            // 
            // pnlEnvoi
            // 
            this.pnlEnvoi.BackColor = System.Drawing.Color.DodgerBlue;
            this.pnlEnvoi.Controls.Add(this.btnEnvoi);
            this.pnlEnvoi.Location = new System.Drawing.Point(482, 21);
            this.pnlEnvoi.Name = "pnlEnvoi";
            this.pnlEnvoi.Size = new System.Drawing.Size(265, 36);
            this.pnlEnvoi.TabIndex = 21;
            // 
            // btnEnvoi
            // 
            this.btnEnvoi.BackColor = System.Drawing.Color.LightSkyBlue;
            this.btnEnvoi.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEnvoi.Location = new System.Drawing.Point(3, 3);
            this.btnEnvoi.Name = "btnEnvoi";
            this.btnEnvoi.Size = new System.Drawing.Size(260, 30);
            this.btnEnvoi.TabIndex = 19;
            this.btnEnvoi.Text = global::AGRAF.Properties.Resources._30;
            this.btnEnvoi.UseVisualStyleBackColor = false;
            this.btnEnvoi.Click += new System.EventHandler(this.btnEnvoi_Click);
            // 
            // txtUm
            // 
            this.txtUm.BackColor = System.Drawing.SystemColors.HighlightText;
            this.txtUm.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtUm.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtUm.Location = new System.Drawing.Point(152, 51);
            this.txtUm.Name = "txtUm";
            this.txtUm.Size = new System.Drawing.Size(597, 22);
            this.txtUm.TabIndex = 4;
            this.txtUm.MouseHover += new System.EventHandler(this.txtUm_MouseHover);
            // 
            // lblUm
            // 
            this.lblUm.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUm.Location = new System.Drawing.Point(8, 55);
            this.lblUm.Name = "lblUm";
            this.lblUm.Size = new System.Drawing.Size(139, 20);
            this.lblUm.TabIndex = 54;
            this.lblUm.Text = global::AGRAF.Properties.Resources._31;
            // 
            // btnOuvrirUm
            // 
            this.btnOuvrirUm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOuvrirUm.Image = ((System.Drawing.Image)(resources.GetObject("btnOuvrirUm.Image")));
            this.btnOuvrirUm.Location = new System.Drawing.Point(754, 51);
            this.btnOuvrirUm.Name = "btnOuvrirUm";
            this.btnOuvrirUm.Size = new System.Drawing.Size(24, 24);
            this.btnOuvrirUm.TabIndex = 5;
            this.btnOuvrirUm.Click += new System.EventHandler(this.btnOuvrirUm_Click);
            // 
            // btnEffacerRss
            // 
            this.btnEffacerRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEffacerRss.Image = ((System.Drawing.Image)(resources.GetObject("btnEffacerRss.Image")));
            this.btnEffacerRss.Location = new System.Drawing.Point(784, 27);
            this.btnEffacerRss.Name = "btnEffacerRss";
            this.btnEffacerRss.Size = new System.Drawing.Size(24, 24);
            this.btnEffacerRss.TabIndex = 4;
            this.btnEffacerRss.Click += new System.EventHandler(this.btnEffacerRss_Click);
            // 
            // btnEffacerUm
            // 
            this.btnEffacerUm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEffacerUm.Image = ((System.Drawing.Image)(resources.GetObject("btnEffacerUm.Image")));
            this.btnEffacerUm.Location = new System.Drawing.Point(784, 51);
            this.btnEffacerUm.Name = "btnEffacerUm";
            this.btnEffacerUm.Size = new System.Drawing.Size(24, 24);
            this.btnEffacerUm.TabIndex = 6;
            this.btnEffacerUm.Click += new System.EventHandler(this.btnEffacerUm_Click);
            // 
            // btnEffacerRsf
            // 
            this.btnEffacerRsf.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEffacerRsf.Image = ((System.Drawing.Image)(resources.GetObject("btnEffacerRsf.Image")));
            this.btnEffacerRsf.Location = new System.Drawing.Point(781, 30);
            this.btnEffacerRsf.Name = "btnEffacerRsf";
            this.btnEffacerRsf.Size = new System.Drawing.Size(24, 24);
            this.btnEffacerRsf.TabIndex = 13;
            this.btnEffacerRsf.Click += new System.EventHandler(this.btnEffacerRsf_Click);
            // 
            // chkSansRss
            // 
            this.chkSansRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSansRss.Location = new System.Drawing.Point(12, 21);
            this.chkSansRss.Name = "chkSansRss";
            this.chkSansRss.Size = new System.Drawing.Size(198, 24);
            this.chkSansRss.TabIndex = 14;
            this.chkSansRss.Text = global::AGRAF.Properties.Resources._32;
            this.chkSansRss.CheckedChanged += new System.EventHandler(this.chkSansRss_CheckedChanged);
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.chkRepertoire);
            this.grpOptions.Controls.Add(this.chkSansRss);
            this.grpOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpOptions.Location = new System.Drawing.Point(12, 410);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(816, 55);
            this.grpOptions.TabIndex = 0;
            this.grpOptions.TabStop = false;
            this.grpOptions.Text = global::AGRAF.Properties.Resources._33;
            // 
            // chkRepertoire
            // 
            this.chkRepertoire.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkRepertoire.Location = new System.Drawing.Point(201, 21);
            this.chkRepertoire.Name = "chkRepertoire";
            this.chkRepertoire.Size = new System.Drawing.Size(273, 24);
            this.chkRepertoire.TabIndex = 15;
            this.chkRepertoire.Text = global::AGRAF.Properties.Resources._34;
            this.chkRepertoire.CheckedChanged += new System.EventHandler(this.chkRepertoire_CheckedChanged);
            // 
            // cboAnnee
            // 
            this.cboAnnee.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAnnee.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboAnnee.Location = new System.Drawing.Point(463, 12);
            this.cboAnnee.Name = "cboAnnee";
            this.cboAnnee.Size = new System.Drawing.Size(89, 24);
            this.cboAnnee.TabIndex = 2;
            this.cboAnnee.SelectedIndexChanged += new System.EventHandler(this.cboAnnee_SelectedIndexChanged);
            // 
            // cboPeriode
            // 
            this.cboPeriode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPeriode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboPeriode.Location = new System.Drawing.Point(203, 12);
            this.cboPeriode.Name = "cboPeriode";
            this.cboPeriode.Size = new System.Drawing.Size(251, 24);
            this.cboPeriode.TabIndex = 1;
            this.cboPeriode.SelectedIndexChanged += new System.EventHandler(this.cboPeriode_SelectedIndexChanged);
            // 
            // lblPeriode
            // 
            this.lblPeriode.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPeriode.Location = new System.Drawing.Point(19, 12);
            this.lblPeriode.Name = "lblPeriode";
            this.lblPeriode.Size = new System.Drawing.Size(190, 24);
            this.lblPeriode.TabIndex = 6;
            this.lblPeriode.Text = global::AGRAF.Properties.Resources._35;
            // 
            // txtAtu
            // 
            this.txtAtu.BackColor = System.Drawing.SystemColors.HighlightText;
            this.txtAtu.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtAtu.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAtu.Location = new System.Drawing.Point(151, 30);
            this.txtAtu.Name = "txtAtu";
            this.txtAtu.Size = new System.Drawing.Size(595, 22);
            this.txtAtu.TabIndex = 4;
            this.txtAtu.MouseHover += new System.EventHandler(this.txtUm_MouseHover);
            // 
            // lblAtu
            // 
            this.lblAtu.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAtu.Location = new System.Drawing.Point(8, 33);
            this.lblAtu.Name = "lblAtu";
            this.lblAtu.Size = new System.Drawing.Size(141, 16);
            this.lblAtu.TabIndex = 54;
            this.lblAtu.Text = global::AGRAF.Properties.Resources._36;
            // 
            // btnOuvrirAtu
            // 
            this.btnOuvrirAtu.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOuvrirAtu.Image = ((System.Drawing.Image)(resources.GetObject("btnOuvrirAtu.Image")));
            this.btnOuvrirAtu.Location = new System.Drawing.Point(753, 29);
            this.btnOuvrirAtu.Name = "btnOuvrirAtu";
            this.btnOuvrirAtu.Size = new System.Drawing.Size(24, 24);
            this.btnOuvrirAtu.TabIndex = 8;
            this.btnOuvrirAtu.Click += new System.EventHandler(this.btnOuvrirAtu_Click);
            // 
            // btnEffacerAtu
            // 
            this.btnEffacerAtu.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEffacerAtu.Image = ((System.Drawing.Image)(resources.GetObject("btnEffacerAtu.Image")));
            this.btnEffacerAtu.Location = new System.Drawing.Point(782, 29);
            this.btnEffacerAtu.Name = "btnEffacerAtu";
            this.btnEffacerAtu.Size = new System.Drawing.Size(24, 24);
            this.btnEffacerAtu.TabIndex = 9;
            this.btnEffacerAtu.Click += new System.EventHandler(this.btnEffacerAtu_Click);
            // 
            // txtOrp
            // 
            this.txtOrp.BackColor = System.Drawing.SystemColors.HighlightText;
            this.txtOrp.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtOrp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOrp.Location = new System.Drawing.Point(151, 59);
            this.txtOrp.Name = "txtOrp";
            this.txtOrp.Size = new System.Drawing.Size(595, 22);
            this.txtOrp.TabIndex = 4;
            this.txtOrp.MouseHover += new System.EventHandler(this.txtUm_MouseHover);
            // 
            // lblOrp
            // 
            this.lblOrp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOrp.Location = new System.Drawing.Point(8, 64);
            this.lblOrp.Name = "lblOrp";
            this.lblOrp.Size = new System.Drawing.Size(134, 15);
            this.lblOrp.TabIndex = 54;
            this.lblOrp.Text = global::AGRAF.Properties.Resources._37;
            // 
            // btnOuvrirOrp
            // 
            this.btnOuvrirOrp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOuvrirOrp.Image = ((System.Drawing.Image)(resources.GetObject("btnOuvrirOrp.Image")));
            this.btnOuvrirOrp.Location = new System.Drawing.Point(753, 56);
            this.btnOuvrirOrp.Name = "btnOuvrirOrp";
            this.btnOuvrirOrp.Size = new System.Drawing.Size(24, 24);
            this.btnOuvrirOrp.TabIndex = 10;
            this.btnOuvrirOrp.Click += new System.EventHandler(this.btnOuvrirOrp_Click);
            // 
            // btnEffacerOrp
            // 
            this.btnEffacerOrp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEffacerOrp.Image = ((System.Drawing.Image)(resources.GetObject("btnEffacerOrp.Image")));
            this.btnEffacerOrp.Location = new System.Drawing.Point(782, 56);
            this.btnEffacerOrp.Name = "btnEffacerOrp";
            this.btnEffacerOrp.Size = new System.Drawing.Size(24, 24);
            this.btnEffacerOrp.TabIndex = 11;
            this.btnEffacerOrp.Click += new System.EventHandler(this.btnEffacerOrp_Click);
            // 
            // grpExport
            // 
            this.grpExport.Controls.Add(this.pnlEnvoi);
            this.grpExport.Controls.Add(this.btnExporter);
            this.grpExport.Controls.Add(this.btnInfoExport);
            this.grpExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpExport.Location = new System.Drawing.Point(12, 472);
            this.grpExport.Name = "grpExport";
            this.grpExport.Size = new System.Drawing.Size(816, 72);
            this.grpExport.TabIndex = 69;
            this.grpExport.TabStop = false;
            this.grpExport.Text = global::AGRAF.Properties.Resources._38;
            // 
            // grpProgression
            // 
            this.grpProgression.Controls.Add(this.progressBar);
            this.grpProgression.Controls.Add(this.lblMessage);
            this.grpProgression.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpProgression.Location = new System.Drawing.Point(12, 552);
            this.grpProgression.Name = "grpProgression";
            this.grpProgression.Size = new System.Drawing.Size(714, 87);
            this.grpProgression.TabIndex = 104;
            this.grpProgression.TabStop = false;
            this.grpProgression.Text = global::AGRAF.Properties.Resources._39;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(6, 51);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(697, 20);
            this.progressBar.TabIndex = 12;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblMessage.Location = new System.Drawing.Point(7, 23);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(696, 20);
            this.lblMessage.TabIndex = 11;
            // 
            // grpRss
            // 
            this.grpRss.Controls.Add(this.txtUm);
            this.grpRss.Controls.Add(this.btnOuvrirRss);
            this.grpRss.Controls.Add(this.lblRss);
            this.grpRss.Controls.Add(this.pnlTraitUm);
            this.grpRss.Controls.Add(this.txtRss);
            this.grpRss.Controls.Add(this.lblUm);
            this.grpRss.Controls.Add(this.btnOuvrirUm);
            this.grpRss.Controls.Add(this.btnEffacerRss);
            this.grpRss.Controls.Add(this.btnEffacerUm);
            this.grpRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpRss.Location = new System.Drawing.Point(12, 46);
            this.grpRss.Name = "grpRss";
            this.grpRss.Size = new System.Drawing.Size(816, 130);
            this.grpRss.TabIndex = 105;
            this.grpRss.TabStop = false;
            this.grpRss.Text = global::AGRAF.Properties.Resources._40;
            // 
            // grpAtuOrp
            // 
            this.grpAtuOrp.Controls.Add(this.btnOuvrirAtu);
            this.grpAtuOrp.Controls.Add(this.txtAtu);
            this.grpAtuOrp.Controls.Add(this.txtOrp);
            this.grpAtuOrp.Controls.Add(this.lblAtu);
            this.grpAtuOrp.Controls.Add(this.lblOrp);
            this.grpAtuOrp.Controls.Add(this.btnOuvrirOrp);
            this.grpAtuOrp.Controls.Add(this.btnEffacerAtu);
            this.grpAtuOrp.Controls.Add(this.btnEffacerOrp);
            this.grpAtuOrp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpAtuOrp.Location = new System.Drawing.Point(12, 184);
            this.grpAtuOrp.Name = "grpAtuOrp";
            this.grpAtuOrp.Size = new System.Drawing.Size(816, 94);
            this.grpAtuOrp.TabIndex = 106;
            this.grpAtuOrp.TabStop = false;
            this.grpAtuOrp.Text = global::AGRAF.Properties.Resources._41;
            // 
            // grpRsf
            // 
            this.grpRsf.Controls.Add(this.pnlTraitRsf);
            this.grpRsf.Controls.Add(this.btnOuvrirRsf);
            this.grpRsf.Controls.Add(this.lblRsf);
            this.grpRsf.Controls.Add(this.txtRsf);
            this.grpRsf.Controls.Add(this.btnEffacerRsf);
            this.grpRsf.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpRsf.Location = new System.Drawing.Point(12, 286);
            this.grpRsf.Name = "grpRsf";
            this.grpRsf.Size = new System.Drawing.Size(816, 116);
            this.grpRsf.TabIndex = 107;
            this.grpRsf.TabStop = false;
            this.grpRsf.Text = global::AGRAF.Properties.Resources._42;
            // 
            // frTraitement
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(840, 675);
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.grpRsf);
            this.Controls.Add(this.grpAtuOrp);
            this.Controls.Add(this.grpRss);
            this.Controls.Add(this.grpProgression);
            this.Controls.Add(this.grpExport);
            this.Controls.Add(this.cboAnnee);
            this.Controls.Add(this.cboPeriode);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.btnQuitter);
            this.Controls.Add(this.lblPeriode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Menu = this.mainMenu;
            this.Name = "frTraitement";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frTraitement_Closing);
            this.Load += new System.EventHandler(this.frTraitement_Load);
            ((System.ComponentModel.ISupportInitialize)(this.statusPanel)).EndInit();
            this.pnlTraitUm.ResumeLayout(false);
            this.pnlTraitRsf.ResumeLayout(false);
            this.pnlEnvoi.ResumeLayout(false);
            this.grpOptions.ResumeLayout(false);
            this.grpExport.ResumeLayout(false);
            this.grpProgression.ResumeLayout(false);
            this.grpRss.ResumeLayout(false);
            this.grpRss.PerformLayout();
            this.grpAtuOrp.ResumeLayout(false);
            this.grpAtuOrp.PerformLayout();
            this.grpRsf.ResumeLayout(false);
            this.grpRsf.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// With these delays, a tip appears after 1 s, stays 5 s, and moving to another control
        /// reshows after 0.5 s; ShowAlways shows tips even when the form is inactive. Hover
        /// handlers set the text.
        /// </summary>
        private void InitToolTip()
        {
            toolTip = new System.Windows.Forms.ToolTip();
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 1000;
            toolTip.ReshowDelay = 500;
            toolTip.ShowAlways = true;
        }

        /// <summary>
        /// Copies reference data from RepExe into RepProfile, and only the folders present under
        /// RepExe are handled. The _201 and _138 trees and the config folder are deleted and
        /// recreated before copying, so stale files disappear. The _140 folder is merged without
        /// deleting, and file _143 is overwritten. Exceptions propagate to the caller.
        /// </summary>
        public void CopierRefVersNouveauRepertoire(string RepExe, string RepProfile) {
            try
            {
                if (System.IO.Directory.Exists(RepExe + "//IMPORT"))
                {
                    Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(RepExe + "//IMPORT", RepProfile + "//IMPORT");

                    if (System.IO.Directory.Exists(RepProfile + AGRAF.Properties.Resources._201))
                    {
                        System.IO.Directory.Delete(RepProfile + AGRAF.Properties.Resources._201, true);
                    }
                    System.IO.Directory.CreateDirectory(RepProfile + AGRAF.Properties.Resources._201);

                    Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(RepExe + AGRAF.Properties.Resources._201, RepProfile + AGRAF.Properties.Resources._201);

                    if (System.IO.Directory.Exists(RepProfile + AGRAF.Properties.Resources._138))
                    {
                        System.IO.Directory.Delete(RepProfile + AGRAF.Properties.Resources._138, true);
                    }
                    System.IO.Directory.CreateDirectory(RepProfile + AGRAF.Properties.Resources._138);

                    Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(RepExe + AGRAF.Properties.Resources._138, RepProfile + AGRAF.Properties.Resources._138);

                    System.IO.File.Copy(RepExe + AGRAF.Properties.Resources._143, RepProfile + AGRAF.Properties.Resources._143, true);
                }

                if (System.IO.Directory.Exists(RepExe + "//config"))
                {
                    if (System.IO.Directory.Exists(RepProfile + "//config"))
                    {
                        System.IO.Directory.Delete(RepProfile + "//config", true);
                    }
                   
                    if (!System.IO.Directory.Exists(RepProfile + "//config")) {
                        System.IO.Directory.CreateDirectory(RepProfile + "//config");
                    }

                    Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(RepExe + "//config", RepProfile + "//config");
                }

                if (System.IO.Directory.Exists(RepExe + AGRAF.Properties.Resources._140))
                {
                    if (!System.IO.Directory.Exists(RepProfile + AGRAF.Properties.Resources._140)) {
                        System.IO.Directory.CreateDirectory(RepProfile + AGRAF.Properties.Resources._140);
                    }

                    Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(RepExe + AGRAF.Properties.Resources._140, RepProfile + AGRAF.Properties.Resources._140);
                }
                 
            }catch( Exception e){
                throw e;
            }

        }


         #region GESTIONNAIRE D'EVENEMENTS MENU ET BOUTON
        /// <summary>
        /// Returns the chosen path, or an empty string on cancel. The filter is reset to
        /// Resources._24 because the UM, ATU and ORP buttons set the same dialog's filter to
        /// Resources._171.
        /// </summary>
        string OuvrirFichier(string _Titre)
		{
			openFileDialog.Title         = _Titre;
			openFileDialog.Filter        = AGRAF.Properties.Resources._24;
			if(openFileDialog.ShowDialog() == DialogResult.OK)
				return openFileDialog.FileName;
			else
				return string.Empty;
		}
		 
		/// <summary>
		/// Returns an empty string on cancel. Adding a backslash and cutting at the last one gives
		/// back SelectedPath unchanged: "C:\data" becomes "C:\data\" and then "C:\data", and "C:\"
		/// becomes "C:\\" and then "C:\".
		/// </summary>
		string OuvrirRepertoire()
		{
			string _rep = string.Empty;
			try
			{
				FolderBrowserDialog _formFolder = new FolderBrowserDialog();
				_formFolder.Description = AGRAF.Properties.Resources._43;
                _formFolder.RootFolder = System.Environment.SpecialFolder.Desktop;
				if(_formFolder.ShowDialog() == DialogResult.OK)
				{
					_rep = _formFolder.SelectedPath + "\\";
					_rep = _rep.Substring(0, _rep.LastIndexOf( "\\" ));
				}
				return _rep;
			}
			catch
			{
				throw;
			}
		}

		private void btnOuvrirRss_Click(object sender, System.EventArgs e)
		{
			string _sFichier = OuvrirFichier(lblRss.Text);	

			try
			{
                // A cancelled dialog returns an empty string and changes nothing.
                if ( _sFichier != "" && System.IO.File.Exists(_sFichier) ) {
                    txtRss.Text  = _sFichier;
                    RssInputFile = txtRss.Text;
                    // Reads the FINESS parameters from the new file, after which the title is
                    // rebuilt from the INI.
                    oEtapTrait.RechParamFiness( txtRss.Text );

                    this.Text = RecupParam();
                    // A new RSS file invalidates the previous recording, so the next UM step
                    // rebuilds everything.
                    bResValid = false;
				}
            }
			catch(Exception x)
			{
				MessageBox.Show(x.Message, AGRAF.Properties.Resources._7, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Only the text box is cleared; if the property setter already accepted the path,
				// RssInputFile keeps it.
				txtRss.Text = string.Empty;
			}
		}


		/// <summary>
		/// Used for a normal RSF run: both the RSS and RSF paths must be non-empty; shows a warning
		/// and returns false otherwise. Existence is not checked here.
		/// </summary>
		private bool VerifFichiersEntree(string _sFicRSS, string _sFicRSF)
		{
			// Vérifier les chemins des fichiers Finess
			if((_sFicRSS.Length == 0) || (_sFicRSF.Length == 0))
			{
				MessageBox.Show	( AGRAF.Properties.Resources._46, AGRAF.Properties.Resources._47 
								  , MessageBoxButtons.OK, MessageBoxIcon.Warning
								  );
				return false;
			}
			return true;

		}

		/// <summary>
		/// Used for no-RSS runs, where only the RSF path, file or folder, is required.
		/// </summary>
		private bool VerifFichierRsf(  string _sFicRSF  )
		{
			// Vérifier les chemins des fichiers Finess
			if((_sFicRSF.Length == 0) )
			{
				MessageBox.Show(AGRAF.Properties.Resources._48, AGRAF.Properties.Resources._47 
								  , MessageBoxButtons.OK, MessageBoxIcon.Warning
								  );
				return false;
			}
			return true;

		}

		/// <summary>
		/// Each failed precondition throws OException, and the shared catch shows it. The
		/// preconditions are a completed engine run, at least one XML file at the top level of the
		/// export folder, a chosen destination, and a destination not starting with the application
		/// folder path.
		/// </summary>
		private void btnExporter_Click(object sender, System.EventArgs e)
		{
			string _sRepEpmsi ;
			FolderBrowserDialog _BrowDial;

		    try {

				statusPanel.Text = AGRAF.Properties.Resources._49;

				// Vérifie qu'il y a bien un traitement fait
				if(!bResTraitem)
				{
					throw new commun.OException(AGRAF.Properties.Resources._50);
				}

				System.IO.FileInfo[] _fichTrait = new DirectoryInfo(oConfig.sDirExp).GetFiles("*.xml");
				if(_fichTrait.Length == 0 )
				{
					throw new commun.OException(AGRAF.Properties.Resources._51);
				}
				
				// Ouverture du browser
				_BrowDial = folderBrowserDialog;
				_BrowDial.Description  = AGRAF.Properties.Resources._52;
                _BrowDial.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				if(_BrowDial.ShowDialog(this) == DialogResult.Cancel)
				{
					throw new commun.OException(AGRAF.Properties.Resources._55);
				}

				// Traitement 
				_sRepEpmsi = folderBrowserDialog.SelectedPath;
				if(_sRepEpmsi.StartsWith(oConfig.sDirApp))
				{
					throw new commun.OException(AGRAF.Properties.Resources._56);
				}

                Quatevia.ePOP3.Basket inBasket;
                // Each XML file is put in its own basket and exported separately into the chosen
                // folder.
                foreach ( System.IO.FileInfo fi in _fichTrait){
                    inBasket = new Quatevia.ePOP3.Basket("");
                    inBasket.AddFile(fi.FullName);
                    inBasket.Export(_sRepEpmsi);
                }
                
                MessageBox.Show(AGRAF.Properties.Resources._57 + _sRepEpmsi, AGRAF.Properties.Resources._58, 
					MessageBoxButtons.OK, MessageBoxIcon.Information);

                statusPanel.Text = AGRAF.Properties.Resources._202;

			}
			catch(Exception x)
			{
				statusPanel.Text = AGRAF.Properties.Resources._55;
				MessageBox.Show(AGRAF.Properties.Resources._203 + Environment.NewLine + x.Message, 
					AGRAF.Properties.Resources._7, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}


		}

		private void btnQuitter_Click(object sender, System.EventArgs e)
		{	
			// Close raises frTraitement_Closing, which unmounts the virtual disk when it is
			// mounted.
			Close();
			GC.Collect();
		}

     
		/// <summary>
		/// A named mutex, requested as initially owned, lets only the first running copy open the
		/// form; a later copy shows a warning and exits. The mutex is released after
		/// Application.Run returns, when the form has closed.
		/// </summary>
		[STAThread]
		static void Main(string[] _args)
		{
				//Find out if the current instance of this EXE is the first/only one to be loaded.
				bool blnAppInstanceIsFirst;
				string strUniqueStringMutex = AGRAF.Properties.Resources._129;
                System.Threading.Mutex myMutex = new System.Threading.Mutex(true, strUniqueStringMutex, out blnAppInstanceIsFirst);

				//Check the results of testing whether you loaded the first copy or not.
				if(blnAppInstanceIsFirst)
				{
					Application.Run(new frTraitement(_args));
					//Release the mutex when finished.
					myMutex.ReleaseMutex();
				}
				else
				{//you're running another copy!
					MessageBox.Show(AGRAF.Properties.Resources._130 + Application.ProductName
						+ AGRAF.Properties.Resources._131, AGRAF.Properties.Resources._7 
						, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
		}

		/// <summary>
		/// The HTML log sits next to the reference file named in INI section _54 key _75, where
		/// GestLoggeneral writes it.
		/// </summary>
		private void mnuLogAgraf_Click(object sender, System.EventArgs e)
		{
            IniFile _myIni = new IniFile(oConfig.IniFile);
			string _sFicIniTest = _myIni.IniReadValue(AGRAF.Properties.Resources._54, AGRAF.Properties.Resources._75);
            // Without a configured reference file there is no log folder, as in GestLoggeneral.
            if (_sFicIniTest.Trim().Length == 0) { MessageBox.Show(AGRAF.Properties.Resources._132); return; }
            System.IO.FileInfo _fiTest = new System.IO.FileInfo(_sFicIniTest);
            // bLogDispo skips the existence check; without it the file must exist.
            if ( bLogDispo 
                || System.IO.File.Exists( _fiTest.DirectoryName + @"\AgrafLog.html"))
			{
				Utilite.Util.Affiche(_fiTest.DirectoryName + @"\AgrafLog.html");
			}
			else
			{
				MessageBox.Show(AGRAF.Properties.Resources._132);
			}
		}



		private void mnuFinessErr_Click(object sender, System.EventArgs e)
		{
			AfficheLogFichier(@"FINESS.err");
		}

		private void mnuFinessLog_Click(object sender, System.EventArgs e)
		{
			AfficheLogFichier(@"FINESS.log");
		}

		private void mnuFinessIn_Click(object sender, System.EventArgs e)
		{
			AfficheLogFichier(@"FINESS.in");
		}

		/// <summary>
		/// Existence check and display are both delegated to oEtapTrait, which knows the log
		/// folder; bLogDispo bypasses the check as in the other log menus.
		/// </summary>
		private void AfficheLogFichier(string _sNomFichier)
		{
			if(bLogDispo || oEtapTrait.FichierExiste(_sNomFichier))
			{
				oEtapTrait.AfficheLog( _sNomFichier );
			}
			else
			{
				MessageBox.Show(AGRAF.Properties.Resources._132);
			}
		}
		#endregion

		/// <summary>
		/// Uses a throwaway TraitUM only to add missing configuration files. The virtual disk is
		/// unmounted before being mounted, so each start mounts it fresh. The signature computed
		/// here is the one later runs verify. Exceptions show a warning and leave the form open.
		/// </summary>
		private void frTraitement_Load(object sender, System.EventArgs e)
		{
            ETAPESTT.TraitUM traitUm = new ETAPESTT.TraitUM();
            traitUm.OCnfCur = oConfig;

            try {
                oConfig.VerifDossiers();      // Test existence des dossiers de travail sDirWks, sDirExp, sDirSauv ...
                traitUm.AjoutConfigFmt();     // Ajoute les fichiers de configurations si nécessaire  
                
                configuration.VirtualFoin ofoin = new configuration.VirtualFoin();
                ofoin.UnMountDiskFoin();
                ofoin.MountDiskFoin();

                // Contrôle de la signature du logiciel
                signatureApp = oEtapTrait.CalcCtlVersion();
                oConfig.VerifSig(signatureApp);

                // initialisation des chemins d'entrée
                txtRss.Text = RssInputFile;
                txtRsf.Text = RsfInputFile;
                txtUm.Text  = UmInputFile;
                txtAtu.Text = AtuInputFile;

				this.Cursor = Cursors.Default;
				this.Text   = RecupParam();
				InitFicEnt(); 

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, AGRAF.Properties.Resources._7, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}


		#region Affichages et informations
		/// <summary>
		/// The dialog is shown modally and closed in finally even if Initialise throws.
		/// </summary>
		private void mnuAPropos_Click(object sender, System.EventArgs e)
		{
			configuration.Apropos    _fApropos = new configuration.Apropos();
			try
			{
				_fApropos.OConf = oConfig;
				_fApropos.Initialise();
				_fApropos.ShowDialog(this);
			}
			catch(Exception ex)
			{
				MessageBox.Show(AGRAF.Properties.Resources._134 + Environment.NewLine + ex.Message, AGRAF.Properties.Resources._135, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				_fApropos.Close();
			}
		}

		private void btnOuvrirRsf_Click(object sender, System.EventArgs e)
		{
			// txtRsf holds either a file or a folder path depending on chkRepertoire, and
			// btnTraitRsf reads it under the same checkbox.
			if(!chkRepertoire.Checked)
			{
				string _sFichier = OuvrirFichier(lblRsf.Text);
				if(_sFichier.Trim() != string.Empty && System.IO.File.Exists(_sFichier))
				{
					txtRsf.Text = _sFichier;
					RsfInputFile = txtRsf.Text;
					return;
				}
			}
			else
			{
				string _sRepertoire = OuvrirRepertoire();
				if(_sRepertoire.Trim() != string.Empty && System.IO.Directory.Exists(_sRepertoire))
				{
					txtRsf.Text = _sRepertoire;
					// Stored through the folder property, which throws if the folder disappeared
					// between choice and assignment.
					sDossierRSFEnt = txtRsf.Text;
				}
			}
		}

		private void btnInfoExport_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(AGRAF.Properties.Resources._204, AGRAF.Properties.Resources._205, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void mnuManuel_Click(object sender, System.EventArgs e)
		{
			oEtapTrait.AfficheManuel();
		}


		#endregion

		#region Gestion et enrégistrement des variables
        /// <summary>
        /// ChangeParam : paramètres clé valeur
        /// </summary>
        /// <param name="sParam">clé</param>
        /// <param name="sValeur">valeur</param>
        public void ChangeParam(   string sParam          // en cours
			                         , string sValeur          // valeur
			                         )
		{
			//write to file
			IniFile _ini = new IniFile(oConfig.IniFile);
			// Written in section _393, the same section RecupNomFichier, VerifParametres and
			// RechFiness use.
			_ini.IniWriteValue	( AGRAF.Properties.Resources._393
								, sParam
								, sValeur
								);
		}
		#endregion


        /// <summary>
        /// Traitement 
        /// </summary>
		private void btnTraitUm_Click(object sender, System.EventArgs e)
		{
            // Fresh instances for this run; they replace oEtapTrait and oTraitUm only once the
            // stays are loaded and the recording dialog has been shown.
            ETAPESTT.TraitUM traitUm     = new ETAPESTT.TraitUM();
			ETAPESTT.EtapTrait etapTrait = new ETAPESTT.EtapTrait();

			string sFicRssOut;
			string _sTabTempUM = "";
            string sFicUMOut;

			bool _bReussiTrait = true;
            long lRetVal = 0;

			sEntete = string.Empty;
		    try {	
				// Test des paramètres du logiciel
				if(VerifParametres() == false)
				{
					// The stored period label must be set; see VerifParametres.
					throw new commun.OException(AGRAF.Properties.Resources._119 + Environment.NewLine);
				}
				
				// Not yet validated: everything from an earlier run is removed first. That means
				// the input and output backups, the logs and the _142 work subfolder. The
				// configuration folders are then reset, and _142 is emptied or created so the new
				// run starts empty.
				if(bResValid == false)
				{
					// Supprime les répertoires de sauvegarde et de logs
					if(System.IO.Directory.Exists(oConfig.sDirSauvIn))
					{
						System.IO.Directory.Delete(oConfig.sDirSauvIn, true);
					}
					if(System.IO.Directory.Exists(oConfig.sDirSauvOut))
					{
						System.IO.Directory.Delete(oConfig.sDirSauvOut, true);
					}
					if(System.IO.Directory.Exists(oConfig.sDirLog))	// Anciens logs supprimés
					{
						System.IO.Directory.Delete(oConfig.sDirLog, true);
					}

					// Supprime le répertoire de travail
					if(System.IO.Directory.Exists(oConfig.sDirWks + AGRAF.Properties.Resources._142))
					{
						System.IO.Directory.Delete(oConfig.sDirWks + AGRAF.Properties.Resources._142, true);
					}

					oConfig.RefreshDossiers();
                    oConfig.DeleteDossiers();
                    if (System.IO.Directory.Exists(oConfig.sDirWks + AGRAF.Properties.Resources._142))
                    {
                        string[] _fichiers = System.IO.Directory.GetFiles(oConfig.sDirWks + AGRAF.Properties.Resources._142);
                        foreach (string s in _fichiers) { System.IO.File.Delete(s); }           
                    }
                    else {System.IO.Directory.CreateDirectory(oConfig.sDirWks + AGRAF.Properties.Resources._142); } 

					// RecupNomFichier gives "FINESS.year.period", so "111.2.3" splits into FINESS
					// "111", year "2" and period "3".
					string[] _CheminFichierEnt = RecupNomFichier().Split(new Char[] { '.' });

                    traitUm.OCnfCur    = oConfig;
                    etapTrait.OCnfCur  = oConfig;

                    traitUm.sFiness     = _CheminFichierEnt[0];
                    traitUm.sAnnee      = _CheminFichierEnt[1];
                    traitUm.sPeriode    = _CheminFichierEnt[2];
                    traitUm.Initialise();

                    etapTrait.sANNEE    = _CheminFichierEnt[1];

					// Traitement du chemin des entrées RSS
					RssInputFile = txtRss.Text ;
					
					if(RssInputFile != string.Empty)
					{
						statusPanel.Text = AGRAF.Properties.Resources._136;

						traitUm.SejourFileEntry = RssInputFile;

						// The chain is: header from the original file, a copy without the header,
						// a cleaned copy (CreaFicEpur returns -1 on failure), then a file keeping
						// only the RSS valid for the year and period.
						sEntete = etapTrait.RechEnTete( RssInputFile );
                        string _sFicSsEntete = etapTrait.CreaFicSsEnTete(RssInputFile);

                        // création d'un fichier d'entrée épuré
                        lRetVal = etapTrait.CreaFicEpur(_sFicSsEntete, out sFicRssOut, AGRAF.Properties.Resources.sFicRSSTemp);
                        // création d'un fichier d'entrée uniquement avec les RSS valides
                        string _sFicRssOk = etapTrait.CreaFicRssVidesOK (sFicRssOut, traitUm.sAnnee, traitUm.sPeriode);
                        
						etapTrait.sEntete  = sEntete ;  // stockage de l'entete pour fin de traitement

						// Continues only when the filtered file exists and cleaning did not return
						// -1; otherwise message _213 is shown.
						if(System.IO.File.Exists(_sFicRssOk) && lRetVal != -1)
						{
							etapTrait.RechParamFiness( _sFicRssOk);
							sFicRssTrait = _sFicRssOk;
							traitUm.SejourFileUtl  = sFicRssTrait;

							System.IO.FileInfo fi = new System.IO.FileInfo(_sFicRssOk);
							this.Cursor = Cursors.AppStarting;
							statusPanel.Text = AGRAF.Properties.Resources._207;
							statusPanel.Text = AGRAF.Properties.Resources._208;
							// suppression des tables des segmentations des séjours
							traitUm.SupprTabTemp();

							// Traitement UM uniquement si spécifié 
							if(UmInputFile != "")
							{
								// The UM import is optional; it runs only when a UM file was
								// accepted by UmInputFile.
								statusPanel.Text = AGRAF.Properties.Resources._139;

								// Kept false during the import so the log menus check for the
								// files; it becomes true only after a successful import.
								bLogDispo = false;
								traitUm.UmFileEntry = UmInputFile ;
								// création du fichier des UM épuré
								lRetVal = etapTrait.CreaFicEpur(UmInputFile, out sFicUMOut, AGRAF.Properties.Resources.sFicUMTemp);

			                    traitUm.InitLogImportUm(oConfig.sDirLog, RecupNomFichier());

								// contrôle si le fichier existe avant de le traiter
								if( System.IO.File.Exists(UmInputFile) &&  lRetVal != -1)
								{
									_sTabTempUM = sFicUMOut  ;
									// TraitUmFic2Tab is called with one argument empty: an empty
									// first argument and the cleaned UM file here load the UM
									// table, while the stay call below passes the file first and
									// an empty second argument.
									if( true == traitUm.TraitUmFic2Tab("", _sTabTempUM) )
									{
										// On success, table _209 is created, the INI is written,
										// log _210 is shown and file _88 in the work folder is
										// opened with its default program.
										if( true == traitUm.TraitImportUm(oConfig.sDirLog, RecupNomFichier() ) )
										{
											traitUm.CreaTabDef(AGRAF.Properties.Resources._209);
											etapTrait.EcritIniAgraf("");
											bLogDispo = true;

											AfficheLogFichier(AGRAF.Properties.Resources._210);
											System.Diagnostics.Process.Start(oConfig.sDirWks + AGRAF.Properties.Resources._88);
										}
										else
										{
											MessageBox.Show(AGRAF.Properties.Resources._115, AGRAF.Properties.Resources._7, MessageBoxButtons.OK, MessageBoxIcon.Warning);
											_bReussiTrait = false;
										}
									}
									else
									{
										_bReussiTrait = false;
									}
								}
								else
								{
									MessageBox.Show(AGRAF.Properties.Resources._124, AGRAF.Properties.Resources._135, MessageBoxButtons.OK, MessageBoxIcon.Information);
									_bReussiTrait = false;
								}

							}

							// Stays are loaded only when the UM part succeeded or was skipped; a
							// failure leaves bResValid unchanged.
							if(_bReussiTrait && traitUm.TraitUmFic2Tab(fi.FullName,""))
							{
								this.Text = RecupParam();
								statusPanel.Text = AGRAF.Properties.Resources._211;

								traitUm.CreaTableInter();

                                // The modal recording dialog works on traitUm; its bResEnrgt
                                // result becomes bResValid.
                                UtilRecUM.RecordingForm frEnr = new UtilRecUM.RecordingForm(AGRAF.Properties.Resources._116);
                                frEnr.OCnfCur = oConfig;
                                frEnr.OTraitCurr = traitUm;
                                frEnr.Initialise();

                                frEnr.ShowDialog();

								bResValid = frEnr.bResEnrgt;
								oEtapTrait = etapTrait;
								oTraitUm = traitUm;

								statusPanel.Text = AGRAF.Properties.Resources._212;
							}
						}
						else
						{
                            MessageBox.Show(AGRAF.Properties.Resources._213, AGRAF.Properties.Resources._135, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
					else
					{
						MessageBox.Show(AGRAF.Properties.Resources._214, AGRAF.Properties.Resources._135, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else
				{
					// Appel de l'interface d'enregistrement
					UtilRecUM.RecordingForm frEnr = new UtilRecUM.RecordingForm(AGRAF.Properties.Resources._215);
					// Already validated: the dialog is reopened on the kept oTraitUm without
					// rebuilding, and its result is not read back, so bResValid stays true.
					frEnr.OCnfCur = oConfig;
					frEnr.OTraitCurr = oTraitUm;
					frEnr.Initialise();

					frEnr.ShowDialog();
				}

				// On validation the UM export file and its signature are written; LanceTraitement
				// later requires VerifSignFicUm to succeed.
				if(bResValid)
				{
					oTraitUm.CreaFicExpUm();
					oTraitUm.CreaSignFicUm();
					bLogDispo = true;
				}
				else
				{
					MessageBox.Show(AGRAF.Properties.Resources._216, AGRAF.Properties.Resources._7, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					statusPanel.Text = AGRAF.Properties.Resources._217;
				}

			}
			catch(Exception ex)
			{
				MessageBox.Show(AGRAF.Properties.Resources.sFicUMTemp + Environment.NewLine + ex.Message, AGRAF.Properties.Resources._7, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				statusPanel.Text = AGRAF.Properties.Resources._217;
			}

			// Reached on success and after a caught error alike.
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Reads with the system default encoding and skips every line whose trimmed length is 59
		/// or less. It returns the 9 characters after the first character of the first longer line,
		/// so "X123456789…" gives "123456789", and stores them in INI section _393 key _101. If no
		/// such line exists, or anything else fails, OException _144 is thrown; the reader is
		/// closed in finally.
		/// </summary>
		private string RechFiness(string _sFichier)
		{
            System.IO.StreamReader _SR = new System.IO.StreamReader(_sFichier, System.Text.Encoding.Default);
			string _Stemp = _SR.ReadLine();
			string _Return = string.Empty;
            try 
            {
                // Lecture ligne par ligne 
                while(_Stemp.Trim().Length <= 59 && _Stemp != null)
                {
                    _Stemp=_SR.ReadLine();
                }

                _Return = _Stemp.Substring(1,9);
                // Mise à jour de l'INI FINESS
                IniFile _myIni = new IniFile(oConfig.IniFile);
                _myIni.IniWriteValue(AGRAF.Properties.Resources._393,AGRAF.Properties.Resources._101,_Return);

                return _Return;
			}
            catch
            {
                throw new commun.OException(AGRAF.Properties.Resources._144 + Environment.NewLine);
            }
			finally
			{
				_SR.Close();
			}
		}



		/// <summary>
		/// Writes a copy of the RSF file to the work file _148 and returns its path. A first line
		/// of exactly 59 characters is taken as a header and kept. Otherwise a header of FINESS
		/// plus " ".PadLeft(50) is added first: 9 + 50 = 59 characters. The first line and then the
		/// rest follow. An empty file or any failure gives OException _145.
		/// </summary>
		private string AjoutEnteteRsf(string _sFiness, string _sFicRsf)
		{
			string _sFactEpur = oConfig.sDirWks + AGRAF.Properties.Resources._148;

			System.IO.StreamReader _SR2 = null;
			System.IO.StreamWriter _SW2 = null;
			string _Stemp = "";

			try
			{
				_SR2 = new System.IO.StreamReader(_sFicRsf, System.Text.Encoding.Default);
				_SW2 = new System.IO.StreamWriter(_sFactEpur, false, System.Text.Encoding.Default);
                _Stemp = _SR2.ReadLine();

                if (_Stemp.Length == 59)
                {
                    _SW2.WriteLine(_Stemp);
                }
                else
                {
                    _SW2.WriteLine(_sFiness + " ".PadLeft(50, ' '));
                    _SW2.WriteLine(_Stemp);
                }

				oEtapTrait.StreamreaderToStreamwriter(_SR2, _SW2);

				return _sFactEpur;

			}
			catch
			{
				throw new commun.OException(AGRAF.Properties.Resources._145 + Environment.NewLine);
			}
			finally
			{
				// The writer is closed before the reader, and each only if it was opened.
				if(_SW2 != null)
				{
					_SW2.Close();
				}
				if(_SR2 != null)
				{
					_SR2.Close();
				}
			}
		}

		/// <summary>
		/// Saves period, year and all five paths to the INI, sets the engine's folder and FINESS,
		/// then checks paths and the signature. It runs one of three cases: every XML file of a
		/// folder, one file without RSS, or a normal run after the UM step. It ends with the HTML
		/// summary, even when the paths were refused.
		/// </summary>
		private void btnTraitRsf_Click(object sender, System.EventArgs e)
		{
			//
			// ecrire les variables en cours 
			//
            oGestInterface.EcritVariableIni( AGRAF.Properties.Resources._92 , oGestInterface.RenvoiPer( cboPeriode) );
			oGestInterface.EcritVariableIni( AGRAF.Properties.Resources._93 , oGestInterface.RenvoiPerLib( cboPeriode) );
			oGestInterface.EcritVariableIni( AGRAF.Properties.Resources._59 , oGestInterface.RenvoiAnnee  (cboAnnee) );
            oGestInterface.EcritVariableIni("txtRss", txtRss.Text );
            oGestInterface.EcritVariableIni("txtRsf", txtRsf.Text );
            oGestInterface.EcritVariableIni("txtUm", txtUm.Text  );
            oGestInterface.EcritVariableIni("txtAtu", txtAtu.Text );
            oGestInterface.EcritVariableIni("txtOrp", txtOrp.Text );
									
			Quatevia.Pmsi.Agraf.Rep.Agraf    = oConfig.sDirApp + "\\" ;

            IniFile _ini = new IniFile(oConfig.IniFile);
                
			// This is the value stored by the last RechFiness call; LanceTraitement calls
			// RechFiness again for the current file.
			string sFiness = _ini.IniReadValue(AGRAF.Properties.Resources._393,AGRAF.Properties.Resources._101);

			Quatevia.Pmsi.Agraf.Moteur.Finess =  sFiness;
            oEtapTrait.SuppFicGen();
            bDialyse = false; //false par défaut
			//
			// VERIFIER les chemins des fichiers en entrée  
			//
			bool bCheminsOk;

			if(!chkSansRss.Checked)
			{
				// Path checks run before the try, so their warning appears even though the
				// signature check follows.
				bCheminsOk = VerifFichiersEntree( txtRss.Text, txtRsf.Text );
			}
			else
			{
				bCheminsOk = VerifFichierRsf(txtRsf.Text);
			}

			try
			{
                // Throws when the signature no longer matches; the catch below shows the full
                // exception text.
                oConfig.VerifSig(signatureApp);

				if(!bCheminsOk)
				{
					statusPanel.Text = AGRAF.Properties.Resources._26;
				}
				else
                {
                    // The static progress tracker is bound to this form's bar and label before any
                    // engine step runs.
                    Quatevia.Suivi.ProgressBarMainForm = this.progressBar;
                    Quatevia.Suivi.MsgLabel = this.lblMessage;
                    Quatevia.Suivi.Init();

                    // RAZ des fichiers de traitements
                    oConfig.RefreshDossiers();

					if(!System.IO.Directory.Exists(oConfig.sDirWks + AGRAF.Properties.Resources._142))
						System.IO.Directory.CreateDirectory(oConfig.sDirWks + AGRAF.Properties.Resources._142);

					fichiersExport = string.Empty;
					// traitement sans RSS
					if(chkSansRss.Checked)
					{
					    bDialyse = true;
						//
						// création des fichiers d'entrée vierges : le rss
						// doit être le premier fichier généré 
						// -------------------------------
						string _nomfic = oConfig.sDirWks + AGRAF.Properties.Resources._125;
		                // File.Create truncates any existing file, so each no-RSS run starts with
		                // empty placeholders.
		                System.IO.FileStream _myfic = System.IO.File.Create(_nomfic);
		                _myfic.Close();
						
						string _nomT = oConfig.sDirWks + AGRAF.Properties.Resources._106;
		                _myfic = System.IO.File.Create(_nomT);
		                _myfic.Close();
						string _nomS = oConfig.sDirWks + AGRAF.Properties.Resources._107;
		                _myfic = System.IO.File.Create(_nomS);
		                _myfic.Close();

						// Récupération des fichiers depuis le répertoire de l'utilisateur
						if(chkRepertoire.Checked)
						{
							DirectoryInfo _di = new DirectoryInfo( txtRsf.Text) ;
							// Only XML files at the top level of the chosen folder are processed,
							// one LanceTraitement call each with its own TraitUM.
							System.IO.FileInfo[] _PathTraitDi = _di.GetFiles( "*.xml" );
							foreach( FileInfo sousfi in _PathTraitDi)
							{
								RsfInputFile = txtRsf.Text + "\\"
									+ sousfi.ToString();

							    // TRAITEMENT DU POINT D'ENTREE 
                                // ----------------------------
                                ETAPESTT.TraitUM traitUm = new ETAPESTT.TraitUM();
								traitUm.OCnfCur = oConfig;
								traitUm.Initialise();
								oTraitUm = traitUm;

								sFicRssTrait   = oConfig.sDirWks + AGRAF.Properties.Resources._125;
								
								if(!System.IO.Directory.Exists(oConfig.sDirWks + AGRAF.Properties.Resources._142))
									System.IO.Directory.CreateDirectory(oConfig.sDirWks + AGRAF.Properties.Resources._142);

								// Set before processing so the log menus open their files without
								// an existence check.
								bLogDispo = true;
								LanceTraitement(RsfInputFile);
							}
						}
						else
						{
							RsfInputFile = txtRsf.Text ;

							// TRAITEMENT DU POINT D'ENTREE 
                            // ----------------------------
                            ETAPESTT.TraitUM traitUm = new ETAPESTT.TraitUM();
							traitUm.OCnfCur = oConfig;
							traitUm.Initialise();
							oTraitUm = traitUm;

							sFicRssTrait   = oConfig.sDirWks + AGRAF.Properties.Resources._125;
							
							if(!System.IO.Directory.Exists(oConfig.sDirWks + AGRAF.Properties.Resources._142))
								System.IO.Directory.CreateDirectory(oConfig.sDirWks + AGRAF.Properties.Resources._142);
							
							bLogDispo = true;
							LanceTraitement(RsfInputFile);

						}


					}
					else
					{
						// cas d'un traitement normal 
						// ----------------------------
						RsfInputFile = txtRsf.Text ;
						// Normal case: oTraitUm is the instance kept by the UM step, which
						// LanceTraitement checks through bResValid and VerifSignFicUm.
						LanceTraitement(RsfInputFile);
					}


					statusPanel.Text = AGRAF.Properties.Resources._149 ;

					MessageBox.Show(AGRAF.Properties.Resources._149 ,
						AGRAF.Properties.Resources._150, 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);

                }

                // Runs also when the paths were refused; with bCheminsOk false the summary
                // contains only its header and footer.
                GestLoggeneral(bCheminsOk);
			}
			catch (Exception ex)
			{
				MessageBox.Show( ex.ToString(), 
							AGRAF.Properties.Resources._151, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				statusPanel.Text = AGRAF.Properties.Resources._152;
			}
			finally
			{ 
				this.Cursor = System.Windows.Forms.Cursors.Default ;
			}
		}

        /// <summary>
        /// Writes AgrafLog.html next to the reference file from INI section _54 key _75, or returns
        /// at once when that key is empty. For each file matching pattern _157 in that folder it
        /// writes a link and an identifier. The identifier is 9 characters starting 5 after marker
        /// _408: a marker at index 20 gives characters 25 to 33. The file is closed and displayed
        /// in finally, even after an error.
        /// </summary>
        public void GestLoggeneral(bool bCheminsOk) {
            IniFile _myIni = new IniFile(oConfig.IniFile);

            string _sFicIniTest = _myIni.IniReadValue(AGRAF.Properties.Resources._54, AGRAF.Properties.Resources._75);
            if (_sFicIniTest.Trim().Length == 0) { return; } 
            FileInfo _fiTest = new System.IO.FileInfo(_sFicIniTest);
            System.IO.StreamWriter _SW = new System.IO.StreamWriter(_fiTest.DirectoryName + @"\AgrafLog.html", false, System.Text.Encoding.Default);

            // construction du fichier de synthese html
            // ----------------------------------------
            try
            {
                _SW.WriteLine(AGRAF.Properties.Resources._153);
                _SW.WriteLine(AGRAF.Properties.Resources._154);

                if( bCheminsOk )
                {
                    // si on a bien des fichiers de suivi
                    // on les récupère
                    string[] _fichiersSuivi = System.IO.Directory.GetFiles(_fiTest.DirectoryName, AGRAF.Properties.Resources._157);
                    string _sEntm = string.Empty;

                    foreach (string _rFichier in _fichiersSuivi)
                    {
                        _SW.WriteLine( AGRAF.Properties.Resources._158 + _rFichier + AGRAF.Properties.Resources._159);
                        _sEntm = _rFichier.Substring(_rFichier.IndexOf(AGRAF.Properties.Resources._408) + 5, 9);
                        _SW.WriteLine( AGRAF.Properties.Resources._160 + _sEntm + AGRAF.Properties.Resources._161);
                    }
                }
                // fin du retour html
                _SW.WriteLine(AGRAF.Properties.Resources._162);
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (_SW != null) { _SW.Close(); }
                Utilite.Util.Affiche(_fiTest.DirectoryName + @"\AgrafLog.html");
            }

        }





		/// <summary>
		/// The parameter and RsfInputFile point to the same file in every call shown; RechFiness
		/// reads RsfInputFile while the header step works on the parameter.
		/// </summary>
		private void LanceTraitement(string _sFicRSFEnt2)
		{
			string _sFiness;
			string _sFicEpur;

			// Chercher et remplacer un éventuel NON SIGNE
			_sFiness = RechFiness(RsfInputFile);

			_sFicRSFEnt2 = AjoutEnteteRsf(_sFiness, _sFicRSFEnt2);

			// Lancement du traitement
			if((bResValid && oTraitUm.VerifSignFicUm()) || (chkSansRss.Checked))
			{
				string[] _CheminFichierEnt = RecupNomFichier().Split(new Char[] { '.' });

                oEtapTrait.OTraitCur  = oTraitUm;
				oEtapTrait.sFINESS    = _CheminFichierEnt[0];
				oEtapTrait.sANNEE     = _CheminFichierEnt[1];
				oEtapTrait.sPERIODE   = _CheminFichierEnt[2];
				oEtapTrait.sSgnAPP    = signatureApp;

				// An empty period code in the INI stops the run before any engine call, without
				// resetting the folders.
				if(_CheminFichierEnt[2] == "")
				{
					MessageBox.Show(AGRAF.Properties.Resources._163, AGRAF.Properties.Resources._114, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					
					return;
				}

                // Engine parameters are set before Initialise and before the INI is written for
                // the engine.
                oEtapTrait.MajParam(bDialyse);

 				oEtapTrait.Initialise();
									
				oEtapTrait.EcritIniAgraf("");

				oEtapTrait.RssTraitFile = sFicRssTrait;
				oEtapTrait.RssIniFile = sRssIni;
				oEtapTrait.g_Fact = _sFicRSFEnt2;
				// paramètres pour les consolidations des patients
				oEtapTrait.RsfEntryFile = _sFicRSFEnt2;
				oEtapTrait.RssEntryFile = oTraitUm.SejourFileEntry;
				oEtapTrait.RssUsedFile = oTraitUm.SejourFileUtl;
                oEtapTrait.UmEntryFile  = oTraitUm.UmFileEntry;

                this.Text = RecupParam();
			    this.Cursor = Cursors.AppStarting;
                statusPanel.Text = AGRAF.Properties.Resources._164;

                long lRetVal;
				// The cleaned RSF file feeds the pre-RSF, billing and FACT2 steps; AppFact
				// returning false aborts the run with OException _166.
				lRetVal = oEtapTrait.CreaFicEpur(_sFicRSFEnt2, out _sFicEpur, AGRAF.Properties.Resources.sFicRSFTemp);

                if (System.IO.File.Exists(_sFicEpur) && ( lRetVal != -1) )
				{
					oEtapTrait.EcritIniAgraf("");
					oEtapTrait.TraitPreRSFsansRSS( sFicRssTrait      // sFicRSSEnt
						                         , _sFicEpur         // sFicRSFEnt
						                         , chkSansRss.Checked
						                         );

					oEtapTrait.AppelFactureNewBis( oConfig.sDirWks + AGRAF.Properties.Resources._165);

					if(!oEtapTrait.AppFact(oConfig.sDirApp, oConfig.sDirApp + @"\FACT2"))
					{
						throw new commun.OException(AGRAF.Properties.Resources._166);
					}
				}

                // Traitement runs whether or not the cleaned-RSF block above ran.
                oEtapTrait.Traitement   ( sFicRssTrait + AGRAF.Properties.Resources._218
					                    , oConfig.sDirApp + @"\FACT2"
					                    , oConfig.sDirWks + AGRAF.Properties.Resources._107
					                    , AtuInputFile
					                    , OrpInputFile
					                    );

				// A separator is added only between entries, so the list never starts with ";".
				if(string.Empty != fichiersExport)
				{
					fichiersExport += ";";
				}
				fichiersExport += oEtapTrait.sFicExp;

				// Enables the export button and clears the temporary folders.
				bResTraitem	= true;         	
				oConfig.DeleteDossiers();
			}
			else
			{
				// Refused because the UM step is not validated or its signature check failed;
				// folders are reset so nothing half-prepared remains.
				MessageBox.Show(AGRAF.Properties.Resources._167, AGRAF.Properties.Resources._7, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				oConfig.RefreshDossiers();
				oConfig.DeleteDossiers();
			}
		}

		private void btnEnvoi_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The inner finally restores the cursor, focus and enabled state before the outer
				// catch shows any error.
				try
				{
	                oConfig.VerifSig(signatureApp);

					// The configuration is created when none exists; the one created in the
					// constructor reads again the settings saved since (parameters window, ePOP tab).
					if(null == epopConfig)
					{
						epopConfig = new EPOPClientConfiguration();
						epopConfig.LoadFromFile();
					}
					else
					{
						epopConfig.LoadFromFile();
					}

					// Unlike btnExporter, all top-level XML files from the export folder go into
					// one basket and a single transmission; an empty folder throws OException
					// _168.
					Basket _Bsktemp = new Basket();
						
					System.IO.FileInfo[]  _PathTraitDi = new DirectoryInfo( oConfig.sDirExp ).GetFiles("*.xml");
					if(_PathTraitDi.Length == 0 )
					{
						throw new commun.OException(AGRAF.Properties.Resources._168);
					}
					foreach(FileInfo sousfi in _PathTraitDi)
					{
						if(System.IO.File.Exists(sousfi.FullName))
						{
								_Bsktemp.AddFile(sousfi.FullName);
						}
						else
						{
							throw new Exception(string.Format(AGRAF.Properties.Resources._169, sousfi));
						}
					}

					// envoi du fichier
					epopConfig.EpmsiUser = string.Empty;
					epopConfig.EpmsiPassword = string.Empty;
			        Quatevia.ePOP3.Interface.Client.ClientTransmitter.TransmitBasket(_Bsktemp, epopConfig); 
				}
				finally
				{
					this.Enabled = true;
					this.Cursor = Cursors.Default ;
					Focus();
					BringToFront();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(AGRAF.Properties.Resources._219 + Environment.NewLine + ex.Message, AGRAF.Properties.Resources._7, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}


		private void btnOuvrirUm_Click(object sender, System.EventArgs e)
		{
            // Uses filter _171 on the shared dialog; a cancelled dialog leaves everything
            // unchanged.
            string _UMEnt = "";

            openFileDialog.Title = lblUm.Text;
            openFileDialog.Filter = AGRAF.Properties.Resources._171;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                _UMEnt = openFileDialog.FileName;
            }

            if (_UMEnt != "")
            {
                txtUm.Text = _UMEnt;
                UmInputFile = txtUm.Text;

                // A new UM file invalidates the previous recording, as a new RSS file does.
                this.bResValid = false;
            }
        }


        #region Gestion des fichiers d'entrée
		//
		// Initialisation des variables internes
		//
		public void RecupFicEnt(string[] Args)
		{
			// Args[0] names a folder under local application data, and FINESS is the part before
			// its first "_": "123_x" gives "123". Exactly one *.rss and one *.rsf file are
			// required, otherwise OException is thrown into the constructor's catch; a *.um* file
			// is taken only when exactly one exists.
			string _sRepBase   = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
			string[] _fichiers;
			string _ActualFiness = string.Empty;

			if(0 != Args.Length)
			{
				// Si command line appelée avec un chemin
				_ActualFiness = (Args[0]).Split(new Char[] {'_'})[0];

				_fichiers = System.IO.Directory.GetFiles( _sRepBase + "\\" + Args[0], "*.rss" );
				if( 1 == _fichiers.Length  )
				{
                    RssInputFile = _fichiers[0];
                    oEtapTrait.RechParamFiness( RssInputFile );
				}
				else
				{
					throw new commun.OException(AGRAF.Properties.Resources._173 + _ActualFiness + AGRAF.Properties.Resources._174 );
				}

				_fichiers = System.IO.Directory.GetFiles( _sRepBase + "\\" + Args[0], "*.rsf" );
				if( _fichiers.Length == 1  )
				{
					RsfInputFile = _fichiers[0];
				}
				else
				{
					throw new commun.OException(AGRAF.Properties.Resources._175 + _ActualFiness  );
				}

				_fichiers = System.IO.Directory.GetFiles( _sRepBase + "\\" + Args[0], "*.um*" );
				if(1 == _fichiers.Length  )
				{
				  UmInputFile = _fichiers[0];
				}
			}
		}

		//
		// Nouveau point d'entrée pour la gestion des fichiers d'entrée
		//
		public void InitFicEnt( )
		{
            // Refreshes the text boxes from the properties; ATU and ORP are not touched here.
            txtRss.Text = RssInputFile;
			txtUm.Text  = UmInputFile;
			txtRsf.Text = RsfInputFile;
		}

		#endregion

		#region Gestion des controles IHM
		/// <summary>
		/// Création des paramètres sous forme de texte : affichage de l'interface
		/// </summary>
		/// <returns>Nom et version du logiciel + FINESS + période + année</returns>
		public string RecupParam()
        {
	    	// Builds the window title from the software name and version, plus FINESS, period
	    	// label and year when all three are set in the INI. A period label beginning with
	    	// "1753" counts as unset and is erased from the INI.
	    	string _sFiness = oGestInterface.RenvoiVariableIni(AGRAF.Properties.Resources._101);

			string _sPeriode = oGestInterface.RenvoiVariableIni(AGRAF.Properties.Resources._93);
			if(_sPeriode.StartsWith("1753"))
			{
				oGestInterface.EcritVariableIni(AGRAF.Properties.Resources._93, string.Empty);
				_sPeriode = string.Empty;
			}
            string _sAnnee = oGestInterface.RenvoiVariableIni(AGRAF.Properties.Resources._59);
			string _Appl = oConfig.RenvoiNomLogiciel() + " " + oConfig.RenvoiVersionLogiciel();
			if(_sFiness != "" && _sPeriode != "" && _sAnnee != "")
			{
				_Appl = _Appl + AGRAF.Properties.Resources._176 +_sFiness+
					AGRAF.Properties.Resources._99 +
					_sPeriode + AGRAF.Properties.Resources._99 +
					_sAnnee + AGRAF.Properties.Resources._178 ;
			}
			return _Appl;
		}

		//
		// Validation des paramètres
		//
		private bool VerifParametres()
		{
			// Valid only when the period label in section _393 is non-empty and does not begin
			// with "1753"; the same rule RecupParam uses.
			IniFile _myIni = new IniFile(oConfig.IniFile);

			bool _bVal = true;
			if(_myIni.IniReadValue( AGRAF.Properties.Resources._393, AGRAF.Properties.Resources._93) == "" ||
				_myIni.IniReadValue( AGRAF.Properties.Resources._393, AGRAF.Properties.Resources._93).StartsWith("1753") )
			{
				_bVal = false;
			}

			return _bVal;
		}

		#endregion


		/// <summary>
		/// Returns FINESS, year and period code from section _393 joined with dots, year before
		/// period; callers split on "." and use indexes 0, 1 and 2.
		/// </summary>
		private string RecupNomFichier()
		{
			IniFile _myIni = new IniFile(oConfig.IniFile);

			string _ActualFiness = _myIni.IniReadValue(AGRAF.Properties.Resources._393, AGRAF.Properties.Resources._101);
			string _ActualPeriode = _myIni.IniReadValue(AGRAF.Properties.Resources._393, AGRAF.Properties.Resources._92);
			string _ActualAnnee   = _myIni.IniReadValue(AGRAF.Properties.Resources._393, AGRAF.Properties.Resources._59);

			return _ActualFiness + @"." + _ActualAnnee + @"." + _ActualPeriode;

		}

		private void mnuAgrafOut_Click(object sender, System.EventArgs e)
		{
			AfficheLogFichier(@"AGRAF.out");
		}

		private void mnuFactAvecEtm_Click(object sender, System.EventArgs e)
		{
			AfficheLogFichier(@"S-FactAvecETM.EAV");
		}

		private void mnuAgrafIn_Click(object sender, System.EventArgs e)
		{
			AfficheLogFichier(@"AGRAF.in");
		}

		/// <summary>
		/// The setter accepts an empty string, so this always clears the stored path; bResValid is
		/// left as it is.
		/// </summary>
		private void btnEffacerRss_Click(object sender, System.EventArgs e)
		{
            txtRss.Text = "";
            RssInputFile = "";
		}

		private void btnEffacerUm_Click(object sender, System.EventArgs e)
		{
            txtUm.Text = "";
            UmInputFile = "";
		}

		private void btnEffacerRsf_Click(object sender, System.EventArgs e)
		{
            txtRsf.Text = "";
            RsfInputFile = "";
		}

		/// <summary>
		/// The tooltip text is refreshed on every hover so it shows the full current path.
		/// </summary>
		private void txtRss_MouseHover(object sender, System.EventArgs e)
		{	toolTip.SetToolTip(txtRss, txtRss.Text);
		}

		private void txtUm_MouseHover(object sender, System.EventArgs e)
		{	toolTip.SetToolTip(txtUm, txtUm.Text);
		}

		private void txtRsf_MouseHover(object sender, System.EventArgs e)
		{	toolTip.SetToolTip(txtRsf, txtRsf.Text);
		}


		/// <summary>
		/// Unmounts the virtual disk only when device _179 currently has a target.
		/// </summary>
		private void frTraitement_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Démontage du disque virtuel
			if(   DosDevices.DosDeviceHelper.GetDosDeviceTarget(AGRAF.Properties.Resources._179) != string.Empty)
			{
				configuration.VirtualFoin _VirtualFoin = new configuration.VirtualFoin();
				_VirtualFoin.UnMountDiskFoin();
			}
		}

		/// <summary>
		/// Checking disables the RSS, UM and ATU controls and the UM step button, then shows an
		/// information box; ORP stays enabled. Unchecking also clears chkRepertoire, since folder
		/// mode requires the no-RSS option.
		/// </summary>
		private void chkSansRss_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkSansRss.Checked)
			{
				txtRss.Enabled        = false;
				txtUm.Enabled         = false;
				btnEffacerRss.Enabled = false;
				btnEffacerUm.Enabled  = false;
				btnOuvrirUm.Enabled   = false;
				btnOuvrirRss.Enabled  = false;
				btnTraitUm.Enabled    = false;
                btnEffacerAtu.Enabled = false;
                txtAtu.Enabled        = false;
                btnOuvrirAtu.Enabled  = false;
                MessageBox.Show(AGRAF.Properties.Resources._220, AGRAF.Properties.Resources._180, MessageBoxButtons.OK, MessageBoxIcon.Information) ;
			}
			else
			{
				chkRepertoire.Checked = false;
				txtRss.Enabled        = true;
				txtUm.Enabled         = true;
				btnEffacerRss.Enabled = true;
				btnEffacerUm.Enabled  = true;
				btnOuvrirUm.Enabled   = true;
				btnOuvrirRss.Enabled  = true;
                btnTraitUm.Enabled    = true;
                btnEffacerAtu.Enabled = true;
                txtAtu.Enabled        = true;
                btnOuvrirAtu.Enabled  = true;
			}

		}

		/// <summary>
		/// FrmParam is shown non-modally, so the wait cursor lasts only until it opens.
		/// </summary>
		private void mnuParamRepertoires_Click(object sender, System.EventArgs e)
		{
			try {
				//
				// PREPARE LA BOITE DE DIALOGUE DE LA MODIFICATION DES PARAMETRES
				//
				this.Cursor = Cursors.WaitCursor;
				FrmParam _frParam = new FrmParam();
				_frParam.Show();
			}catch(Exception ex ){
                MessageBox.Show(ex.Message);
            }
            finally
			{
				this.Cursor = Cursors.Default;
			}

		}

		private void mnuExportParam_Click(object sender, System.EventArgs e)
		{
			// Exporter les paramètres 
			FolderBrowserDialog _FolderDialog = new FolderBrowserDialog();
			if(_FolderDialog.ShowDialog() == DialogResult.OK)
			{
				// The file paramRepertoires.config is written into the chosen folder; success or
				// failure is reported in a message box.
				if(Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.ExporterParametre( AGRAF.Properties.Resources._54 , _FolderDialog.SelectedPath + @"\\paramRepertoires.config"))
				{
					MessageBox.Show(string.Format("Le fichier {0} a été générer avec succès", _FolderDialog.SelectedPath + @"\\paramRepertoires.config"), AGRAF.Properties.Resources._135 , MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					MessageBox.Show("Une erreur est survenue au cours de l'export", AGRAF.Properties.Resources._114 , MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Offers an export of the current settings first, then imports a chosen file into the
		/// local application-data subfolder. On success the settings are reloaded and the
		/// application exits so the next start uses them.
		/// </summary>
		private void mnuImportParam_Click(object sender, System.EventArgs e)
		{
			// Ouvrir la boite de dialogue pour charger le fichier paramRepertoires.config
            if (MessageBox.Show(AGRAF.Properties.Resources._181, AGRAF.Properties.Resources._183, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                mnuExportParam_Click(this, null);      
            }

             OpenFileDialog ofd = new OpenFileDialog();
             if (MessageBox.Show(AGRAF.Properties.Resources._184, AGRAF.Properties.Resources._221, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				if (ofd.ShowDialog() == DialogResult.OK)
				{
					if (true == Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.ImporterParametre(ofd.FileName , System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\AGRAF7_1"))
					{
						MessageBox.Show( AGRAF.Properties.Resources._186, AGRAF.Properties.Resources._135, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.Reload();

						MessageBox.Show( AGRAF.Properties.Resources._222 , AGRAF.Properties.Resources._94, MessageBoxButtons.OK, MessageBoxIcon.Information);
						Application.Exit();
					}
					else
					{
						MessageBox.Show( AGRAF.Properties.Resources._187, AGRAF.Properties.Resources._114, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>
		/// Folder mode forces the no-RSS option on, which raises chkSansRss_CheckedChanged and its
		/// message. Unchecking forces it off; that handler then sets chkRepertoire to false again,
		/// which is already its value, so no further event follows.
		/// </summary>
		private void chkRepertoire_CheckedChanged(object sender, System.EventArgs e)
		{
			// CASE A COCHER : Traiter repertoire
			if(chkRepertoire.Checked)
			{
				chkSansRss.Checked    = true;
				txtRss.Enabled        = false;
                txtUm.Enabled         = false;
				btnEffacerRss.Enabled = false;
				btnEffacerUm.Enabled  = false;
				btnOuvrirUm.Enabled   = false;
				btnOuvrirRss.Enabled  = false;
				btnTraitUm.Enabled    = false;
				lblRsf.Text  = AGRAF.Properties.Resources._188;
			}
			else
			{
				lblRsf.Text = AGRAF.Properties.Resources._189;
				chkSansRss.Checked    = false;
				txtRss.Enabled        = true;
				txtUm.Enabled         = true;
				btnEffacerRss.Enabled = true;
				btnEffacerUm.Enabled  = true;
				btnOuvrirUm.Enabled   = true;
				btnOuvrirRss.Enabled  = true;
				btnTraitUm.Enabled    = true;
			}
			
		}

		private void mnuLogSej_Click(object sender, System.EventArgs e)
		{
			// A new OConfig is built from the executable path instead of using oConfig, to locate
			// LogSej0.txt in the work folder.
			configuration.OConfig _gCnfCur = new configuration.OConfig(System.Windows.Forms.Application.ExecutablePath);

			if(bLogDispo || System.IO.File.Exists(_gCnfCur.sDirWks + @"\LogSej0.txt"))
			{
				Utilite.Util.Affiche(_gCnfCur.sDirWks + @"\LogSej0.txt");
			}
			else
			{
				MessageBox.Show(AGRAF.Properties.Resources._132);
			}
		}


		/// <summary>
		/// Stores period code, period label and year in the INI, refreshes the title and
		/// invalidates the UM step, since its files depend on the period.
		/// </summary>
		private void cboPeriode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			oGestInterface.EcritVariableIni(AGRAF.Properties.Resources._92,oGestInterface.RenvoiPer(cboPeriode));
			oGestInterface.EcritVariableIni(AGRAF.Properties.Resources._93,oGestInterface.RenvoiPerLib(cboPeriode));
			oGestInterface.EcritVariableIni(AGRAF.Properties.Resources._59,oGestInterface.RenvoiAnnee(cboAnnee));

			// titre fenetre+versionning
			this.Text = RecupParam();

			bResValid = false;
		}

		private void btnEffacerAtu_Click(object sender, System.EventArgs e)
		{
            txtAtu.Text = "";
            AtuInputFile = "";
		}

		private void btnOuvrirAtu_Click(object sender, System.EventArgs e)
		{
            string _ATUEnt = "";

            openFileDialog.Title = lblAtu.Text;
            openFileDialog.Filter = AGRAF.Properties.Resources._171;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                _ATUEnt = openFileDialog.FileName;
            }

            if (_ATUEnt != "")
            {
                txtAtu.Text = _ATUEnt;
                AtuInputFile = txtAtu.Text;

                // As for the UM file, a new ATU file invalidates the previous recording.
                this.bResValid = false;
            }
		}

		private void cboAnnee_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Rebuilds the period list for the newly selected year.
			oGestInterface.CreaPeriode(cboPeriode,cboAnnee);

		}

		private void btnOuvrirOrp_Click(object sender, System.EventArgs e)
		{
            string _ORPEnt = "";

            openFileDialog.Title = lblOrp.Text;
            openFileDialog.Filter = AGRAF.Properties.Resources._171;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                _ORPEnt = openFileDialog.FileName;
            }

            if (_ORPEnt != "")
            {
                txtOrp.Text = _ORPEnt;
                OrpInputFile = txtOrp.Text;

                // A new ORP file also invalidates the previous recording.
                this.bResValid = false;
            }
		}

		private void btnEffacerOrp_Click(object sender, System.EventArgs e)
		{
            txtOrp.Text = "";
            OrpInputFile = "";
		}

		private void mnuLogCs22_Click(object sender, System.EventArgs e)
		{
			configuration.OConfig _gCnfCur = new configuration.OConfig(System.Windows.Forms.Application.ExecutablePath);

			// bLogDispo skips the existence check; otherwise CS_2_2_LogOut.txt must exist in the
			// log folder.
			if(bLogDispo || System.IO.File.Exists(_gCnfCur.sDirLog + @"\CS_2_2_LogOut.txt"))
			{
				Utilite.Util.Affiche(_gCnfCur.sDirLog + @"\CS_2_2_LogOut.txt");
			}
			else
			{
				MessageBox.Show(AGRAF.Properties.Resources._132);
			}
		}

		private void mnuLogCs11_Click(object sender, System.EventArgs e)
		{
			configuration.OConfig _gCnfCur = new configuration.OConfig(System.Windows.Forms.Application.ExecutablePath);

			// Same rule as mnuLogCs22_Click, for CS_1_1_LogOut.txt.
			if(bLogDispo || System.IO.File.Exists(_gCnfCur.sDirLog + @"\CS_1_1_LogOut.txt"))
			{
				Utilite.Util.Affiche(_gCnfCur.sDirLog + @"\CS_1_1_LogOut.txt");
			}
			else
			{
				MessageBox.Show(AGRAF.Properties.Resources._132);
			}
		}

		private void mnuRecap_Click(object sender, System.EventArgs e)
		{
			configuration.OConfig _gCnfCur = new configuration.OConfig(System.Windows.Forms.Application.ExecutablePath);

			// The recap file lies in the format folder and is shown through oEtapTrait rather than
			// the general file viewer.
			if(bLogDispo || System.IO.File.Exists(_gCnfCur.sDirFmt + @"\gnAgrRcpENT.html"))
			{
				oEtapTrait.AfficheRecap( _gCnfCur.sDirFmt + @"\gnAgrRcpENT.html");
			}
			else
			{
				MessageBox.Show(AGRAF.Properties.Resources._132);
			}
		}

	}
}
