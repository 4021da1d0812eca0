/*
 * Lets the user view and save the program's working folder and save folder, along with a mail
 * client configuration on a second tab. The constructor checks the stored working folder. If it,
 * or its Ressources or Tables subfolder, is missing, it builds a default tree under the user's
 * Personal folder and fills it from folders shipped next to the executable. Load then reads the
 * mail configuration from file onto the screen. Ok saves the mail settings and each valid folder,
 * copies old folder content into changed ones, and exits the application when a folder changed.
 */
using System;
using System.Windows.Forms;

namespace traitement
{
	/// <summary>
	/// Settings dialog. The stored folder paths in the ParametrageRepertoire settings are only
	/// changed through SaveParamRepertoire calls, made in the constructor and in the Ok handler.
	/// </summary>
	public class FrmParam : System.Windows.Forms.Form
	{
		/// <summary>
		/// Folder holding the executable. It is the source for every copy of shipped folders
		/// (Ressources, Tables, SysAgraf, PDF, Transfert), and the fallback "previous" folder when
		/// no working or save folder is stored yet.
		/// </summary>
		private string CheminProgram;

		#region " Code généré par le Concepteur Windows Form "
		public FrmParam() : base()
		{

			//Cet appel est requis par le Concepteur Windows Form.
			InitializeComponent();
			// Only FormatException is caught below; any other exception, such as an I/O failure
			// while copying, leaves the constructor after the finally block restores the cursor.
			try{
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

				// The check box starts from the stored AfficheParam value, overriding the designer
				// default of checked.
				paramDemaCheckBox.Checked =  AGRAF.Properties.Settings.Default.AfficheParam;
				//initialisation

				System.IO.FileInfo progFileInfo = new System.IO.FileInfo(System.Windows.Forms.Application.ExecutablePath);

				this.CheminProgram = progFileInfo.DirectoryName;

				// The empty-string test short-circuits before the path concatenations. Any one
				// missing piece (folder, Ressources or Tables) triggers a full rebuild of the
				// default tree.
				if(Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail == string.Empty ||
					!System.IO.Directory.Exists(Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail) ||
					!System.IO.Directory.Exists(Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail + "\\Ressources") ||
					!System.IO.Directory.Exists(Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail + "\\Tables")){
					// The default working folder is AGRAF under the user's Personal folder.
					// CreateDirectory does nothing if it already exists.
					System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\AGRAF");

					this.TRANSIA2Textbox.Text = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\AGRAF";

					System.IO.Directory.CreateDirectory(this.TRANSIA2Textbox.Text + @"\Transfert");
					this.TRANSEDITextbox.Text = this.TRANSIA2Textbox.Text + @"\Transfert";
					// Both default paths are stored before copying, so the settings point at the
					// new tree even if a later copy fails.
					Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.SaveParamRepertoire(this.TRANSIA2Textbox.Text, this.TRANSEDITextbox.Text, "");
					System.IO.Directory.CreateDirectory(this.TRANSIA2Textbox.Text + @"\Ressources");
					Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(this.CheminProgram + @"\Ressources", this.TRANSIA2Textbox.Text + @"\Ressources");
					System.IO.Directory.CreateDirectory(this.TRANSIA2Textbox.Text + @"\Tables");
					Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(this.CheminProgram + @"\Tables", this.TRANSIA2Textbox.Text + @"\Tables");
					// Le dossier système (SysAgraf) livré à côté de l'exécutable est copié de la même façon.
					Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(this.CheminProgram + @"\SysAgraf", this.TRANSIA2Textbox.Text + @"\SysAgraf");
					// PDF is created explicitly, like Ressources and Tables, before its shipped
					// content is copied in.
					System.IO.Directory.CreateDirectory(this.TRANSIA2Textbox.Text + @"\PDF");
					Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(this.CheminProgram + @"\PDF", this.TRANSIA2Textbox.Text + @"\PDF");
					// The copy of the shipped Transfert files into the save folder only happens if
					// the user answers Yes.
					if (MessageBox.Show("Vous arrivez sur le premier lancement du programme.\nLe programme a créé un répertoire de travail ou sont positionnés des fichiers de tables et de ressources nécessaires aux fonctionnements du programme :\n" + this.CheminProgram +
						"\nLes fichiers vont être recopiés dans le répertoire suivant :\n" + this.TRANSEDITextbox.Text + @"\",
						"Premier lancement du programme", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes) {
						Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(this.CheminProgram + @"\Transfert", this.TRANSEDITextbox.Text);
					}
				}else{
					this.TRANSIA2Textbox.Text = Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail;
				}
				// In both branches, the save folder box ends up showing the stored
				// RepertoireSauvegarde, replacing the value set in the first-launch branch.
				this.TRANSEDITextbox.Text = Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireSauvegarde;
				if (AGRAF.Properties.Settings.Default.AfficheParam)
				{
					bool BesoinCopie = false;
					// Re-offers the Transfert copy when any shipped file is absent from the save
					// folder. For example, program Transfert holds a.txt and b.txt and the save
					// folder has only a.txt, so b.txt sets BesoinCopie. Only top-level files are
					// compared, by name alone.
					if (System.IO.Directory.Exists(this.TRANSEDITextbox.Text) && System.IO.Directory.Exists(this.CheminProgram + @"\Transfert")) {
						string[] FichiersPresent = System.IO.Directory.GetFiles(this.CheminProgram +@"\Transfert");
						foreach (string file in FichiersPresent) {
							if (!System.IO.File.Exists(System.IO.Path.Combine(this.TRANSEDITextbox.Text, System.IO.Path.GetFileName(file))))
								BesoinCopie = true;
						}
						if (BesoinCopie) {
							if (MessageBox.Show("Vous arrivez sur le premier lancement du programme.\nLe programme a créé un répertoire de travail ou sont positionnés des fichiers de tables et de ressources nécessaires aux fonctionnements du programme :\n" +
								this.CheminProgram + "\n" + "Les fichiers vont être recopiés dans le répertoire suivant :\n" + this.TRANSEDITextbox.Text + @"\",
								"Premier lancement du programme", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes) {
								Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(this.CheminProgram + @"\Transfert", this.TRANSEDITextbox.Text);
							}
						}
					}
				}

			}catch (System.FormatException Ex){ 
				System.Windows.Forms.MessageBox.Show(Ex.GetBaseException().GetType() + "\n" + Ex.GetBaseException().Message, "Erreur de format", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}finally{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}
		/// <summary>
		/// Wired to TRANSEDIBouton, the browse button beside the working folder box. A cancelled
		/// dialog leaves the box unchanged.
		/// </summary>
		private void TRANSIABouton_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			try {
				System.Windows.Forms.FolderBrowserDialog FDLG = new System.Windows.Forms.FolderBrowserDialog();
				FDLG.Description = "Répertoire d'échange des fichiers PMSI.";
				FDLG.RootFolder = System.Environment.SpecialFolder.Desktop;
				if (FDLG.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					string LeRepertoire = FDLG.SelectedPath + "\\";
					LeRepertoire = LeRepertoire.Substring(0, LeRepertoire.LastIndexOf("\\"));
					this.TRANSIA2Textbox.Text = LeRepertoire;
				}
			}catch (Exception Ex){
				// The exception message serves as both text and caption.
				System.Windows.Forms.MessageBox.Show(Ex.Message, Ex.Message, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Wired to TRANSIABouton, the browse button beside the save folder box.
		/// </summary>
		private void TRANSEDIBouton_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			try {
				System.Windows.Forms.FolderBrowserDialog FDLG = new System.Windows.Forms.FolderBrowserDialog();
				FDLG.Description = "Répertoire de sauvegarde des fichiers PMSI.";
				FDLG.RootFolder = System.Environment.SpecialFolder.Desktop;
				if (FDLG.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					string LeRepertoire = FDLG.SelectedPath + "\\";
					LeRepertoire = LeRepertoire.Substring(0, LeRepertoire.LastIndexOf("\\"));
					this.TRANSEDITextbox.Text = LeRepertoire;
				}
			}catch (Exception Ex){
				System.Windows.Forms.MessageBox.Show(Ex.Message, Ex.Message, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Closes the dialog only when both folders exist. A rejected folder leaves the form open
		/// with a warning.
		/// </summary>
		private void BOUTONok_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			try {
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

				string RepertoirePrecedentTravail = string.Empty;
				string RepertoireNouveauTravail = this.TRANSIA2Textbox.Text;
				// The mail configuration is pushed from the controls to its object and then
				// written to file; both this write and the check box save below happen before any
				// folder check, so they persist even when a folder is rejected.
				this.ePOPClientConfigurationInterface1.ConfigurationFromScreen();
				this.ePOPClientConfigurationInterface1.ConfigurationToFile();
				AGRAF.Properties.Settings.Default.AfficheParam = this.paramDemaCheckBox.Checked;
				AGRAF.Properties.Settings.Default.Save();

				if (RepertoireNouveauTravail == (string.Empty) || !System.IO.Directory.Exists(RepertoireNouveauTravail)) {
					MessageBox.Show("Il faut spécifier un répertoire correct pour les fichiers d'échanges.", "Il faut spécifier un répertoire correct pour les fichiers d'échanges.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}else{
					
					// An empty stored working folder means none was saved yet, so the program
					// folder is treated as the previous one to copy from.
					if (Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail != string.Empty) {
						RepertoirePrecedentTravail = Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail;
					}else{
						RepertoirePrecedentTravail = this.CheminProgram;
					}
					// The working folder is saved before the save folder is validated, so a
					// rejected save folder still leaves the new working folder stored and copied.
					Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.SaveParamRepertoire(this.TRANSIA2Textbox.Text, Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireSauvegarde, "");
					if (RepertoirePrecedentTravail != RepertoireNouveauTravail) {
						// The comparison is an exact string compare: C:\Data and c:\data count as
						// different, which triggers a copy.
						Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(RepertoirePrecedentTravail, RepertoireNouveauTravail);
					}

					string RepertoirePrecedentSauvegarde = string.Empty;
					string RepertoireNouveauSauvegarde = this.TRANSEDITextbox.Text;
					if (RepertoireNouveauSauvegarde == string.Empty || !System.IO.Directory.Exists(RepertoireNouveauSauvegarde)) {
						MessageBox.Show("Il faut spécifier un répertoire correct pour la sauvegarde.", "Il faut spécifier un répertoire correct pour la sauvegarde.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}else{
						if (Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireSauvegarde != string.Empty) {
							RepertoirePrecedentSauvegarde = Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireSauvegarde;
						}else{
							// With no stored save folder, the shipped Transfert folder next to the
							// executable is the source to copy from.
							RepertoirePrecedentSauvegarde = this.CheminProgram + "\\Transfert";
						}
						// The working folder is read back from the settings rather than from the
						// text box, so this call carries over the value stored just above.
						Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.SaveParamRepertoire(Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail, this.TRANSEDITextbox.Text, "");
						if (RepertoirePrecedentSauvegarde != RepertoireNouveauSauvegarde) {
							Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(RepertoirePrecedentSauvegarde, RepertoireNouveauSauvegarde);
						}

						// A change to either folder ends the application after two warnings.
						// Otherwise only this dialog closes.
						if (RepertoirePrecedentSauvegarde != RepertoireNouveauSauvegarde || RepertoirePrecedentTravail != RepertoireNouveauTravail) {
							MessageBox.Show("Les paramêtres ont été changés, le programme va s'arrêter", "Attention changement des paramêtre", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							MessageBox.Show("Ne pas oublier de changer le fichier de configuration de moniteurv71 ", "Attention moniteur v71", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            
							Application.Exit();
							this.Dispose();
						}else{
                            

							this.Dispose();
						}
					}
				}
			} catch (System.FormatException Ex){
				System.Windows.Forms.MessageBox.Show(Ex.GetBaseException().GetType() + "\n" + Ex.GetBaseException().Message, "Erreur de format", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}finally{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}

		}
		/// <summary>
		/// Cancel saves nothing, but it still refuses to close while the working folder box does
		/// not hold an existing folder.
		/// </summary>
		private void BOUTONAnnuler_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (this.TRANSIA2Textbox.Text == string.Empty || !System.IO.Directory.Exists(this.TRANSIA2Textbox.Text)) {
                MessageBox.Show("Il faut spécifier un répertoire correct pour les fichiers d'échanges.", "Il faut spécifier un répertoire correct pour les fichiers d'échanges.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}else{
				this.Dispose();
			}
		}
		private void FrmParam_Load(System.Object eventSender, System.EventArgs eventArgs)
		{
			// With AfficheParam set, the dialog opens on the mail configuration tab instead of the
			// folder tab.
			if (AGRAF.Properties.Settings.Default.AfficheParam) {
				BoiteOnglet.SelectedTab = Onglet3;
			}
			// The designer sets Configuration to null, so an object must exist before
			// ConfigurationFromFile fills it and ConfigurationToScreen displays it.
			if (this.ePOPClientConfigurationInterface1.Configuration == null){
				this.ePOPClientConfigurationInterface1.Configuration = new Quatevia.ePOP3.EPOPClientConfiguration();
			}

			this.ePOPClientConfigurationInterface1.ConfigurationFromFile();
			this.ePOPClientConfigurationInterface1.ConfigurationToScreen();
		}
		private void cmdRepMoniteur_Click(object sender, EventArgs e)
		{
			var fichierMoniteur = this.TRANSIA2Textbox.Text;

			// Util.Affiche opens the folder in the desktop's file manager (Mono's Process.Start of
			// a folder does not). An empty box does nothing.
			if (fichierMoniteur != string.Empty) {
				try	{
				Utilite.Util.Affiche(fichierMoniteur);
			   }
			   catch (Exception ex)
			  {
				string title = @"Impossible de démarrer le moniteur avec le fichier suivant";
				string mesErr = "Erreur :" + ex.Message;

				MessageBox.Show(mesErr, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			} 
			
		}
		/// <summary>
		/// Same as the handler above, for the save folder box; an empty box does nothing.
		/// </summary>
		private void cmdRepAnnexe_Click(object sender, EventArgs e)
		{
			var fichierAnnexe = this.TRANSEDITextbox.Text;

			if (fichierAnnexe != string.Empty)
			{
				try
				{
					Utilite.Util.Affiche(fichierAnnexe);
				}
				catch (Exception ex)
				{
					string title = @"Impossible de démarrer le moniteur avec le fichier suivant";
					string mesErr = "Erreur :" + ex.Message;

					MessageBox.Show(mesErr, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		#endregion

		#region " Code généré par le Concepteur Windows Form "

		//Form remplace la méthode Dispose pour nettoyer la liste des composants.
		protected override void Dispose(bool disposing)
		{
			// Components are released only on explicit disposal, not from a finalizer.
			if (disposing) {
				if ((components != null)) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//Requis par le Concepteur Windows Form
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Ok button, wired to BOUTONok_Click.
		/// </summary>
		private System.Windows.Forms.Button cmdSauvegarde;
		/// <summary>
		/// Cancel button, wired to BOUTONAnnuler_Click.
		/// </summary>
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Persists as AfficheParam. When set, the dialog opens on the mail tab and the constructor
		/// re-checks the Transfert files.
		/// </summary>
		private System.Windows.Forms.CheckBox paramDemaCheckBox;
		private System.Windows.Forms.TabControl BoiteOnglet;
		private System.Windows.Forms.TabPage Onglet1;
		/// <summary>
		/// Placed beside TRANSEDITextbox, at the same height.
		/// </summary>
		private System.Windows.Forms.Button TRANSIABouton;
		/// <summary>
		/// Placed beside TRANSIA2Textbox, at the same height.
		/// </summary>
		private System.Windows.Forms.Button TRANSEDIBouton;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label Label5;
		private System.Windows.Forms.TextBox TRANSEDIRESLOGTextbox;
		private System.Windows.Forms.TextBox ResultatAnnotationTextbox;
		/// <summary>
		/// Working folder path, read by Ok, Cancel and the explorer button.
		/// </summary>
		private System.Windows.Forms.TextBox TRANSIA2Textbox;
		private System.Windows.Forms.TextBox IRPPANTextbox;
		private System.Windows.Forms.TextBox IRPPROPTextbox;
		/// <summary>
		/// Save folder path, read by Ok and the explorer button.
		/// </summary>
		private System.Windows.Forms.TextBox TRANSEDITextbox;
		private System.Windows.Forms.TextBox ClassificationTextbox;
		private System.Windows.Forms.TextBox ClassificationeValidationTextbox;
		private System.Windows.Forms.TabPage Onglet3;
		/// <summary>
		/// Mail client settings editor on Onglet3. It is loaded in FrmParam_Load and saved in
		/// BOUTONok_Click.
		/// </summary>
		private Quatevia.ePOP3.Interface.Client.ConfigurationInterface ePOPClientConfigurationInterface1;
        /// <summary>
        /// Opens the working folder via cmdRepMoniteur_Click.
        /// </summary>
        private Button cmdExplorerLogs;
        /// <summary>
        /// Opens the save folder via cmdRepAnnexe_Click.
        /// </summary>
        private Button AGRAF_cmdExplorerAnnexe;
        // Remarque : la procédure suivante est requise par le Concepteur Windows Form
		// Elle peut être modifiée en utilisant le Concepteur Windows Form. 
		// Ne la modifiez pas en utilisant l'éditeur de code.
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmParam));
            this.cmdSauvegarde = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.paramDemaCheckBox = new System.Windows.Forms.CheckBox();
            this.BoiteOnglet = new System.Windows.Forms.TabControl();
            this.Onglet1 = new System.Windows.Forms.TabPage();
            this.TRANSIABouton = new System.Windows.Forms.Button();
            this.TRANSEDIBouton = new System.Windows.Forms.Button();
            this.Label3 = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.TRANSEDIRESLOGTextbox = new System.Windows.Forms.TextBox();
            this.ResultatAnnotationTextbox = new System.Windows.Forms.TextBox();
            this.TRANSIA2Textbox = new System.Windows.Forms.TextBox();
            this.IRPPANTextbox = new System.Windows.Forms.TextBox();
            this.IRPPROPTextbox = new System.Windows.Forms.TextBox();
            this.TRANSEDITextbox = new System.Windows.Forms.TextBox();
            this.ClassificationTextbox = new System.Windows.Forms.TextBox();
            this.ClassificationeValidationTextbox = new System.Windows.Forms.TextBox();
            this.Onglet3 = new System.Windows.Forms.TabPage();
            this.ePOPClientConfigurationInterface1 = new Quatevia.ePOP3.Interface.Client.ConfigurationInterface();
            this.cmdExplorerLogs = new System.Windows.Forms.Button();
            this.AGRAF_cmdExplorerAnnexe = new System.Windows.Forms.Button();
            this.BoiteOnglet.SuspendLayout();
            this.Onglet1.SuspendLayout();
            this.Onglet3.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdSauvegarde
            // 
            this.cmdSauvegarde.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.cmdSauvegarde.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.cmdSauvegarde.Location = new System.Drawing.Point(342, 297);
            this.cmdSauvegarde.Name = "cmdSauvegarde";
            this.cmdSauvegarde.Size = new System.Drawing.Size(75, 23);
            this.cmdSauvegarde.TabIndex = 6;
            this.cmdSauvegarde.Text = "Ok";
            this.cmdSauvegarde.UseVisualStyleBackColor = true;
            this.cmdSauvegarde.Click += new System.EventHandler(this.BOUTONok_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.cmdCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.cmdCancel.Location = new System.Drawing.Point(423, 297);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.BOUTONAnnuler_Click);
            // 
            // paramDemaCheckBox
            // 
            this.paramDemaCheckBox.AutoSize = true;
            this.paramDemaCheckBox.Checked = true;
            this.paramDemaCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.paramDemaCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.paramDemaCheckBox.Location = new System.Drawing.Point(38, 297);
            this.paramDemaCheckBox.Name = "paramDemaCheckBox";
            this.paramDemaCheckBox.Size = new System.Drawing.Size(167, 17);
            this.paramDemaCheckBox.TabIndex = 7;
            this.paramDemaCheckBox.Text = "Afficher au démarrage";
            this.paramDemaCheckBox.UseVisualStyleBackColor = true;
            // 
            // BoiteOnglet
            // 
            this.BoiteOnglet.Controls.Add(this.Onglet1);
            this.BoiteOnglet.Controls.Add(this.Onglet3);
            this.BoiteOnglet.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BoiteOnglet.Location = new System.Drawing.Point(-2, 0);
            this.BoiteOnglet.Name = "BoiteOnglet";
            this.BoiteOnglet.SelectedIndex = 0;
            this.BoiteOnglet.Size = new System.Drawing.Size(564, 278);
            this.BoiteOnglet.TabIndex = 10;
            this.BoiteOnglet.Tag = "$this.Onglet1";
            // 
            // Onglet1
            // 
            this.Onglet1.BackColor = System.Drawing.Color.LightSkyBlue;
            this.Onglet1.Controls.Add(this.AGRAF_cmdExplorerAnnexe);
            this.Onglet1.Controls.Add(this.cmdExplorerLogs);
            this.Onglet1.Controls.Add(this.TRANSIABouton);
            this.Onglet1.Controls.Add(this.TRANSEDIBouton);
            this.Onglet1.Controls.Add(this.Label3);
            this.Onglet1.Controls.Add(this.Label5);
            this.Onglet1.Controls.Add(this.TRANSEDITextbox);
            this.Onglet1.Controls.Add(this.ResultatAnnotationTextbox);
            this.Onglet1.Controls.Add(this.TRANSIA2Textbox);
            this.Onglet1.Controls.Add(this.IRPPANTextbox);
            this.Onglet1.Controls.Add(this.IRPPROPTextbox);
            this.Onglet1.Controls.Add(this.TRANSEDIRESLOGTextbox);
            this.Onglet1.Controls.Add(this.ClassificationTextbox);
            this.Onglet1.Controls.Add(this.ClassificationeValidationTextbox);
            this.Onglet1.Location = new System.Drawing.Point(4, 22);
            this.Onglet1.Name = "Onglet1";
            this.Onglet1.Padding = new System.Windows.Forms.Padding(3);
            this.Onglet1.Size = new System.Drawing.Size(556, 252);
            this.Onglet1.TabIndex = 0;
            this.Onglet1.Text = "$this.Onglet1";
            // 
            // TRANSIABouton
            // 
            this.TRANSIABouton.Image = ((System.Drawing.Image)(resources.GetObject("TRANSIABouton.Image")));
            this.TRANSIABouton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.TRANSIABouton.Location = new System.Drawing.Point(501, 153);
            this.TRANSIABouton.Name = "TRANSIABouton";
            this.TRANSIABouton.Size = new System.Drawing.Size(27, 23);
            this.TRANSIABouton.TabIndex = 30;
            this.TRANSIABouton.UseVisualStyleBackColor = true;
            this.TRANSIABouton.Click += new System.EventHandler(this.TRANSEDIBouton_Click);
            // 
            // TRANSEDIBouton
            // 
            this.TRANSEDIBouton.Image = ((System.Drawing.Image)(resources.GetObject("TRANSEDIBouton.Image")));
            this.TRANSEDIBouton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.TRANSEDIBouton.Location = new System.Drawing.Point(501, 57);
            this.TRANSEDIBouton.Name = "TRANSEDIBouton";
            this.TRANSEDIBouton.Size = new System.Drawing.Size(27, 23);
            this.TRANSEDIBouton.TabIndex = 26;
            this.TRANSEDIBouton.UseVisualStyleBackColor = true;
            this.TRANSEDIBouton.Click += new System.EventHandler(this.TRANSIABouton_Click);
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.Label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label3.Location = new System.Drawing.Point(18, 130);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(217, 20);
            this.Label3.TabIndex = 22;
            this.Label3.Text = "Répertoire de travail (logs) :";
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.Label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label5.Location = new System.Drawing.Point(18, 35);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(172, 20);
            this.Label5.TabIndex = 18;
            this.Label5.Text = "Répertoire de travail :";
            // 
            // TRANSEDIRESLOGTextbox
            // 
            this.TRANSEDIRESLOGTextbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.TRANSEDIRESLOGTextbox.Location = new System.Drawing.Point(22, 58);
            this.TRANSEDIRESLOGTextbox.Name = "TRANSEDIRESLOGTextbox";
            this.TRANSEDIRESLOGTextbox.Size = new System.Drawing.Size(447, 22);
            this.TRANSEDIRESLOGTextbox.TabIndex = 11;
            // 
            // ResultatAnnotationTextbox
            // 
            this.ResultatAnnotationTextbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.ResultatAnnotationTextbox.Location = new System.Drawing.Point(22, 153);
            this.ResultatAnnotationTextbox.Name = "ResultatAnnotationTextbox";
            this.ResultatAnnotationTextbox.Size = new System.Drawing.Size(447, 22);
            this.ResultatAnnotationTextbox.TabIndex = 14;
            // 
            // TRANSIA2Textbox
            // 
            this.TRANSIA2Textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.TRANSIA2Textbox.Location = new System.Drawing.Point(22, 58);
            this.TRANSIA2Textbox.Name = "TRANSIA2Textbox";
            this.TRANSIA2Textbox.Size = new System.Drawing.Size(473, 22);
            this.TRANSIA2Textbox.TabIndex = 10;
            // 
            // IRPPANTextbox
            // 
            this.IRPPANTextbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.IRPPANTextbox.Location = new System.Drawing.Point(22, 153);
            this.IRPPANTextbox.Name = "IRPPANTextbox";
            this.IRPPANTextbox.Size = new System.Drawing.Size(447, 22);
            this.IRPPANTextbox.TabIndex = 15;
            // 
            // IRPPROPTextbox
            // 
            this.IRPPROPTextbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.IRPPROPTextbox.Location = new System.Drawing.Point(22, 58);
            this.IRPPROPTextbox.Name = "IRPPROPTextbox";
            this.IRPPROPTextbox.Size = new System.Drawing.Size(447, 22);
            this.IRPPROPTextbox.TabIndex = 9;
            // 
            // TRANSEDITextbox
            // 
            this.TRANSEDITextbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.TRANSEDITextbox.Location = new System.Drawing.Point(22, 153);
            this.TRANSEDITextbox.Name = "TRANSEDITextbox";
            this.TRANSEDITextbox.Size = new System.Drawing.Size(473, 22);
            this.TRANSEDITextbox.TabIndex = 13;
            // 
            // ClassificationTextbox
            // 
            this.ClassificationTextbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.ClassificationTextbox.Location = new System.Drawing.Point(22, 153);
            this.ClassificationTextbox.Name = "ClassificationTextbox";
            this.ClassificationTextbox.Size = new System.Drawing.Size(447, 22);
            this.ClassificationTextbox.TabIndex = 16;
            // 
            // ClassificationeValidationTextbox
            // 
            this.ClassificationeValidationTextbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.ClassificationeValidationTextbox.Location = new System.Drawing.Point(22, 58);
            this.ClassificationeValidationTextbox.Name = "ClassificationeValidationTextbox";
            this.ClassificationeValidationTextbox.Size = new System.Drawing.Size(447, 22);
            this.ClassificationeValidationTextbox.TabIndex = 12;
            // 
            // Onglet3
            // 
            this.Onglet3.BackColor = System.Drawing.Color.LightSkyBlue;
            this.Onglet3.Controls.Add(this.ePOPClientConfigurationInterface1);
            this.Onglet3.Location = new System.Drawing.Point(4, 25);
            this.Onglet3.Name = "Onglet3";
            this.Onglet3.Padding = new System.Windows.Forms.Padding(3);
            this.Onglet3.Size = new System.Drawing.Size(556, 249);
            this.Onglet3.TabIndex = 1;
            this.Onglet3.Text = "$this.Onglet3";
            // 
            // ePOPClientConfigurationInterface1
            // 
            this.ePOPClientConfigurationInterface1.BackColor = System.Drawing.Color.Transparent;
            this.ePOPClientConfigurationInterface1.Configuration = null;
            this.ePOPClientConfigurationInterface1.Location = new System.Drawing.Point(64, 8);
            this.ePOPClientConfigurationInterface1.Name = "ePOPClientConfigurationInterface1";
            this.ePOPClientConfigurationInterface1.Size = new System.Drawing.Size(420, 237);
            this.ePOPClientConfigurationInterface1.TabIndex = 0;
            // 
            // cmdExplorerLogs
            // 
            this.cmdExplorerLogs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdExplorerLogs.Location = new System.Drawing.Point(22, 95);
            this.cmdExplorerLogs.Name = "cmdExplorerLogs";
            this.cmdExplorerLogs.Size = new System.Drawing.Size(281, 23);
            this.cmdExplorerLogs.TabIndex = 31;
            this.cmdExplorerLogs.Text = "Explorer...";
            this.cmdExplorerLogs.UseVisualStyleBackColor = true;
            this.cmdExplorerLogs.Click += new System.EventHandler(this.cmdRepMoniteur_Click);
            // 
            // AGRAF_cmdExplorerAnnexe
            // 
            this.AGRAF_cmdExplorerAnnexe.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AGRAF_cmdExplorerAnnexe.Location = new System.Drawing.Point(22, 190);
            this.AGRAF_cmdExplorerAnnexe.Name = "AGRAF_cmdExplorerAnnexe";
            this.AGRAF_cmdExplorerAnnexe.Size = new System.Drawing.Size(281, 23);
            this.AGRAF_cmdExplorerAnnexe.TabIndex = 32;
            this.AGRAF_cmdExplorerAnnexe.Text = "Explorer...";
            this.AGRAF_cmdExplorerAnnexe.UseVisualStyleBackColor = true;
            this.AGRAF_cmdExplorerAnnexe.Click += new System.EventHandler(this.cmdRepAnnexe_Click);
            // 
            // FrmParam
            // 
            this.BackColor = System.Drawing.Color.LightSkyBlue;
            this.ClientSize = new System.Drawing.Size(551, 326);
            this.Controls.Add(this.BoiteOnglet);
            this.Controls.Add(this.paramDemaCheckBox);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdSauvegarde);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(567, 364);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(567, 231);
            this.Name = "FrmParam";
            this.Text = "AGRAF Paramètrage Version 7.8";
            this.Load += new System.EventHandler(this.FrmParam_Load);
            this.BoiteOnglet.ResumeLayout(false);
            this.Onglet1.ResumeLayout(false);
            this.Onglet1.PerformLayout();
            this.Onglet3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
