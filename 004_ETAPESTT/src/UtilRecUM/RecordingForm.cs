/*
 * A Windows Forms dialog for keeping a table of units (UM) shown in a grid and bound through an
 * OLE DB data adapter that the TraitUM object supplies. The caller sets OCnfCur and OTraitCurr and
 * then must call Initialise, which builds the controls, wires the handlers, fills the grid and
 * loads the combo boxes. Each button handler reads the entry fields, validates them through
 * TraitUM, changes the bound DataTable and writes it back with SaveTable. SelectCurrentUm then
 * moves the grid selection to the row of the UM shown in the combo. One connection is shared by
 * every read and write; each user opens it when closed and closes it afterwards.
 */
namespace UtilRecUM
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Data.OleDb;
    using ControlFiness;
    using configuration;
    using ETAPESTT;
    /// <summary>
    /// Holds no copy of the records: the DataTable set as the grid's DataSource is the working set
    /// that every handler reads and changes.
    /// </summary>
    public class RecordingForm : Form
    {
        private ComboBox comboRefFiness;
        private Label labelUmFiness;
        private Button buttonExit;
        private DataGrid dataGrid;
        private Label labelUmFinale;
        private Label labelDateEntree;
        private Button buttonAnnuler;
        private TextBox textDateEntree;
        private Label labelDateExample;
        /// <summary>
        /// Stays false unless the Annuler path completes MajDefTab, so the caller can read it after
        /// the dialog closes to tell whether the table was handed on.
        /// </summary>
        public bool bResEnrgt;
        /// <summary>
        /// Passed to CreaDtGridEnrgt and compared in RecordingForm_Load against two exact literals,
        /// one of which ends with a space.
        /// </summary>
        private string sMode;
        private Button buttonAjouter;
        private Button buttonModifier;
        private Button buttonSupprimer;
        private Container components;
        private ComboBox comboUmPst;
        /// <summary>
        /// Built in Initialise from OTraitCurr.sDataConnexion and shared by the adapter, LoadTable,
        /// SaveTable and both queries in buttonAnnuler_Click.
        /// </summary>
        private OleDbConnection connection;
        /// <summary>
        /// The adapter made in InitializeComponent is replaced in InitGrid by the one from
        /// CreaOleDatagrid, which is the one Fill and Update use.
        /// </summary>
        private OleDbDataAdapter dataAdapter;
        private Label labelNbMemeCar;
        private TextBox textNbMemeCar;
        private TraitUM oTraitCurr;
        private AffichUM oAffichUM;
        private ComboBox comboModHosp;
        private Label labelModHosp;
        private Label labelEmpty;
        private ComboBox comboFinessEpmsi;
        private Label labelFinessEpmsi;
        private OConfig oCnfCur;
        private string sFinessEpmsi;

        /// <summary>
        /// Only stores the mode; the controls do not exist until Initialise runs
        /// InitializeComponent.
        /// </summary>
        public RecordingForm(string sMode)
        {
            this.bResEnrgt = false;
            this.sMode = sMode;
            this.oAffichUM = new AffichUM();
        }

        public OConfig OCnfCur {
            get {
                return this.oCnfCur;
            }
            set {
                this.oCnfCur = value;
            }
        }

        public TraitUM OTraitCurr {
            get {
                return this.oTraitCurr;
            }
            set {
                this.oTraitCurr = value;
            }
        }

        public string finessEpmsi {
            get {
                return this.sFinessEpmsi;
            }
            set {
                this.sFinessEpmsi = value;
            }
        }

        /// <summary>
        /// Order matters: OTraitCurr must already be set because the connection string is read from
        /// it. InitializeComponent must come before the handler wiring, because it creates the
        /// buttons and the grid.
        /// </summary>
        public void Initialise()
        {
            this.oAffichUM.OCnfCur = this.OCnfCur;
            this.oAffichUM.OTraitUM = this.OTraitCurr;
            this.connection = new OleDbConnection(this.OTraitCurr.sDataConnexion);
            this.InitializeComponent();
            this.buttonAjouter.Click += new EventHandler(this.buttonAjouter_Click);
            // Handlers run in the order they are added, so the grid selection is moved to the UM
            // row only after the button's own handler has changed the table.
            this.buttonAjouter.Click += new EventHandler(this.SelectCurrentUm);
            this.dataGrid.Click += new EventHandler(this.dataGrid_Click);
            // Both clicks and cell moves go to dataGrid_Click, so moving with the keyboard also
            // copies the row into the entry fields.
            this.dataGrid.CurrentCellChanged += new EventHandler(this.dataGrid_Click);
            this.buttonModifier.Click += new EventHandler(this.buttonModifier_Click);
            this.buttonModifier.Click += new EventHandler(this.SelectCurrentUm);
            this.buttonSupprimer.Click += new EventHandler(this.buttonSupprimer_Click);
            this.buttonSupprimer.Click += new EventHandler(this.SelectCurrentUm);
            // The grid is filled before the combos, so a failing combo load still leaves the
            // records visible.
            this.InitGrid(this.sMode);
            this.ChargeRefFiness();
            this.ChargeFinessEpmsi();
            // Binds the full list of modes; choosing a reference FINESS later rebinds the combo to
            // the allowed modes only.
            this.ChargeModHosp();
            this.ChargeUmPst();
        }

        /// <summary>
        /// Adds the "value" column of each row as a string item. Any failure, including a missing
        /// table, shows one message and leaves the items added so far.
        /// </summary>
        private void ChargeRefFiness()
        {
            try
            {
                this.comboRefFiness.ValueMember = "value";
                DataTable refTable = this.OTraitCurr.RenvoiTabRefDistinct();
                for (int i = 0; i < refTable.Rows.Count; i++)
                {
                    this.comboRefFiness.Items.Add(refTable.Rows[i]["value"].ToString());
                }
            }
            catch
            {
                MessageBox.Show("pas de table reference finess ou vide!", "IgnFinal", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Reads LISTEFINESS.csv from the configured reference directory and keeps the rows whose
        /// noFinessJur column matches OTraitCurr.sFiness. Errors are shown with their message and
        /// leave the combo partly filled.
        /// </summary>
        private void ChargeFinessEpmsi()
        {
            try
            {
                CtrlFinessSrv finessSrv = new CtrlFinessSrv(this.OCnfCur.sDirRef + @"\LISTEFINESS.csv");
                List<CtrlFiness> finessList = finessSrv.RechListFinessParCol(NomColonne.noFinessJur, this.OTraitCurr.sFiness);
                // Only entries whose Mco flag is "Oui" are offered, and Distinct keeps a facility
                // number that appears in several entries from being listed twice.
                IEnumerable<CtrlFiness> finessMco = finessList.Where(un => un.Mco == "Oui");
                foreach (string noFiness in finessMco.Select(un => un.NoFinessEta).Distinct())
                {
                    this.comboFinessEpmsi.Items.Add(noFiness);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("Problème lie à la table FINESS :" + Environment.NewLine + exception.Message, "IgnFinal", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Rebinds the mode combo to the modes allowed for the given three-character prefix, using
        /// the ValueMode column as both display and value, so SelectedValue comes from that column
        /// afterwards.
        /// </summary>
        private void ChargeModHospAutorises(string refFiness)
        {
            try
            {
                this.comboModHosp.DataSource = this.OTraitCurr.RenvoiModHospAutorises(refFiness);
                this.comboModHosp.DisplayMember = "ValueMode";
                this.comboModHosp.ValueMember = "ValueMode";
            }
            catch
            {
                MessageBox.Show("Probleme de lecture de la table des modes d'hospitalisations autorises :" + "pas de mod. hosp.", "IgnFinal", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Binds the mode combo to the full reference table, using the modeHospit column for
        /// display and value.
        /// </summary>
        private void ChargeModHosp()
        {
            try
            {
                this.comboModHosp.DataSource = this.OTraitCurr.RenvoiTabRefModHosp();
                this.comboModHosp.DisplayMember = "modeHospit";
                this.comboModHosp.ValueMember = "modeHospit";
            }
            catch
            {
                MessageBox.Show("Probleme de lecture de la table des modes d'hospitalisations autorises :" + "pas de mod. hosp.", "IgnFinal", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The UM combo is bound to RenvoiUMPst's "UM" column; committing a choice in it runs
        /// SelectCurrentUm.
        /// </summary>
        private void ChargeUmPst()
        {
            try
            {
                this.comboUmPst.DataSource = this.OTraitCurr.RenvoiUMPst();
                this.comboUmPst.DisplayMember = "UM";
                this.comboUmPst.ValueMember = "UM";
            }
            catch
            {
                MessageBox.Show("Probleme de lecture de la table des U.M.! l'IgnFinal ne sera pas operationnel!", "IgnFinal", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// CreaDtGridEnrgt runs first for the mode, then the adapter is built on the shared
        /// connection and LoadTable fills a table named DataSaveUM. The style is built from that
        /// table, so its MappingName matches the bound table.
        /// </summary>
        private void InitGrid(string mode)
        {
            this.OTraitCurr.CreaDtGridEnrgt(mode);
            this.dataAdapter = this.CreateAdapter();
            this.dataGrid.DataSource = this.LoadTable();
            this.dataGrid.TableStyles.Add(this.CreateTableStyle((DataTable) this.dataGrid.DataSource));
        }

        /// <summary>
        /// The DataGrid only applies a table style whose MappingName equals the bound table's name.
        /// One column style is added per column, in table order.
        /// </summary>
        private DataGridTableStyle CreateTableStyle(DataTable table)
        {
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = table.TableName;
            tableStyle.AllowSorting = false;
            tableStyle.SelectionBackColor = Color.Thistle;
            tableStyle.SelectionForeColor = Color.Indigo;
            foreach (DataColumn column in table.Columns)
            {
                tableStyle.GridColumnStyles.Add(this.CreateColumnStyle(column.ColumnName));
            }
            return tableStyle;
        }

        /// <summary>
        /// Every column is read-only. "finess" gets width 0, which hides it while dataGrid_Click
        /// can still read it. Columns not listed, such as ID, keep the default header and width.
        /// </summary>
        private DataGridColumnStyle CreateColumnStyle(string columnName)
        {
            DataGridTextBoxColumn columnStyle = new DataGridTextBoxColumn();
            columnStyle.MappingName = columnName;
            columnStyle.ReadOnly = true;
            switch (columnName)
            {
                case "finess":
                    columnStyle.HeaderText = columnName;
                    columnStyle.Width = 0;
                    return columnStyle;

                case "reffinessvalue":
                    columnStyle.HeaderText = columnName;
                    columnStyle.Width = 60;
                    return columnStyle;

                case "datEffet":
                    columnStyle.HeaderText = "Date";
                    columnStyle.Alignment = HorizontalAlignment.Center;
                    columnStyle.Width = 105;
                    return columnStyle;

                case "modeHospit":
                    columnStyle.HeaderText = "Mod.Hosp.";
                    columnStyle.Width = 155;
                    return columnStyle;

                case "realise":
                    columnStyle.HeaderText = "N.MemeCar";
                    columnStyle.Alignment = HorizontalAlignment.Center;
                    columnStyle.Width = 95;
                    return columnStyle;

                case "dtupdate":
                    columnStyle.HeaderText = "Saisi le";
                    columnStyle.Alignment = HorizontalAlignment.Center;
                    columnStyle.Width = 130;
                    return columnStyle;

                case "um":
                    columnStyle.HeaderText = "U.M.Final";
                    columnStyle.Alignment = HorizontalAlignment.Center;
                    columnStyle.Width = 140;
                    return columnStyle;
            }
            return columnStyle;
        }

        private OleDbDataAdapter CreateAdapter()
        {
            return this.OTraitCurr.CreaOleDatagrid(this.connection);
        }

        /// <summary>
        /// Disposes the designer container when disposing, then lets the base Form release the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires the Annuler, Exit, reference-combo, UM-combo
        /// and Load handlers; the other handlers are wired in Initialise. The date box takes eight
        /// characters (for example 28022001), the count box three and the FINESS combo nine.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboRefFiness = new ComboBox();
            this.labelUmFiness = new Label();
            this.buttonAnnuler = new Button();
            this.buttonExit = new Button();
            this.dataGrid = new DataGrid();
            this.labelUmFinale = new Label();
            this.labelDateEntree = new Label();
            this.textDateEntree = new TextBox();
            this.labelDateExample = new Label();
            this.buttonAjouter = new Button();
            this.buttonModifier = new Button();
            this.buttonSupprimer = new Button();
            this.comboUmPst = new ComboBox();
            this.dataAdapter = new OleDbDataAdapter();
            this.labelNbMemeCar = new Label();
            this.textNbMemeCar = new TextBox();
            this.comboModHosp = new ComboBox();
            this.labelModHosp = new Label();
            this.labelEmpty = new Label();
            this.comboFinessEpmsi = new ComboBox();
            this.labelFinessEpmsi = new Label();
            ((ISupportInitialize) this.dataGrid).BeginInit();
            base.SuspendLayout();
            this.comboRefFiness.Cursor = Cursors.Arrow;
            this.comboRefFiness.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboRefFiness.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.comboRefFiness.Location = new Point(139, 93);
            this.comboRefFiness.MaxDropDownItems = 20;
            this.comboRefFiness.Name = "comboBox1";
            this.comboRefFiness.Size = new Size(457, 24);
            this.comboRefFiness.TabIndex = 1;
            this.comboRefFiness.SelectedIndexChanged += new EventHandler(this.comboRefFiness_SelectedIndexChanged);
            this.labelUmFiness.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelUmFiness.Location = new Point(11, 10);
            this.labelUmFiness.Name = "label1";
            this.labelUmFiness.Size = new Size(120, 32);
            this.labelUmFiness.TabIndex = 9;
            this.labelUmFiness.Text = "U.M. Finess";
            this.buttonAnnuler.Font = new Font("Arial", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonAnnuler.Location = new Point(91, 508);
            this.buttonAnnuler.Name = "btAnnuler";
            this.buttonAnnuler.Size = new Size(88, 32);
            this.buttonAnnuler.TabIndex = 15;
            this.buttonAnnuler.Text = "Annuler";
            this.buttonAnnuler.Click += new EventHandler(this.buttonAnnuler_Click);
            this.buttonExit.Font = new Font("Arial", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonExit.Location = new Point(10, 508);
            this.buttonExit.Name = "button1";
            this.buttonExit.Size = new Size(75, 32);
            this.buttonExit.TabIndex = 14;
            this.buttonExit.Text = "Exit";
            this.buttonExit.Click += new EventHandler(this.buttonExit_Click);
            this.dataGrid.AllowSorting = false;
            this.dataGrid.Anchor = AnchorStyles.None;
            this.dataGrid.BackgroundColor = SystemColors.ActiveBorder;
            this.dataGrid.BorderStyle = BorderStyle.None;
            this.dataGrid.CaptionBackColor = SystemColors.Highlight;
            this.dataGrid.CaptionForeColor = SystemColors.InactiveCaptionText;
            this.dataGrid.CaptionVisible = false;
            this.dataGrid.DataMember = "";
            this.dataGrid.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.dataGrid.HeaderForeColor = SystemColors.ControlText;
            this.dataGrid.Location = new Point(7, 246);
            this.dataGrid.Name = "dataGrid1";
            this.dataGrid.PreferredColumnWidth = 105;
            this.dataGrid.ReadOnly = true;
            this.dataGrid.Size = new Size(711, 254);
            this.dataGrid.TabIndex = 8;
            this.labelUmFinale.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelUmFinale.Location = new Point(11, 85);
            this.labelUmFinale.Name = "label1";
            this.labelUmFinale.Size = new Size(104, 32);
            this.labelUmFinale.TabIndex = 10;
            this.labelUmFinale.Text = "U.M. FINALE";
            this.labelDateEntree.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelDateEntree.Location = new Point(11, 125);
            this.labelDateEntree.Name = "label2";
            this.labelDateEntree.Size = new Size(128, 32);
            this.labelDateEntree.TabIndex = 11;
            this.labelDateEntree.Text = "date d'entree";
            this.textDateEntree.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.textDateEntree.Location = new Point(139, 133);
            this.textDateEntree.MaxLength = 8;
            this.textDateEntree.Name = "textBox1";
            this.textDateEntree.Size = new Size(104, 22);
            this.textDateEntree.TabIndex = 2;
            this.labelDateExample.Font = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelDateExample.Location = new Point(243, 133);
            this.labelDateExample.Name = "label3";
            this.labelDateExample.Size = new Size(120, 16);
            this.labelDateExample.TabIndex = 13;
            this.labelDateExample.Text = "Ex: 28 02 2001";
            this.buttonAjouter.BackColor = Color.LightSkyBlue;
            this.buttonAjouter.Font = new Font("MS Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonAjouter.Location = new Point(11, 204);
            this.buttonAjouter.Name = "button2";
            this.buttonAjouter.Size = new Size(88, 32);
            this.buttonAjouter.TabIndex = 4;
            this.buttonAjouter.Text = "Ajouter";
            this.buttonAjouter.UseVisualStyleBackColor = false;
            this.buttonModifier.BackColor = Color.LightSkyBlue;
            this.buttonModifier.Font = new Font("MS Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonModifier.Location = new Point(123, 204);
            this.buttonModifier.Name = "button3";
            this.buttonModifier.Size = new Size(80, 32);
            this.buttonModifier.TabIndex = 5;
            this.buttonModifier.Text = "Modifier";
            this.buttonModifier.UseVisualStyleBackColor = false;
            this.buttonSupprimer.BackColor = Color.LightSkyBlue;
            this.buttonSupprimer.Font = new Font("MS Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonSupprimer.Location = new Point(235, 204);
            this.buttonSupprimer.Name = "button4";
            this.buttonSupprimer.Size = new Size(80, 32);
            this.buttonSupprimer.TabIndex = 6;
            this.buttonSupprimer.Text = "Supprimer";
            this.buttonSupprimer.UseVisualStyleBackColor = false;
            this.comboUmPst.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboUmPst.Font = new Font("MS Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.comboUmPst.ForeColor = SystemColors.HotTrack;
            this.comboUmPst.Location = new Point(139, 10);
            this.comboUmPst.Name = "comboBox2";
            this.comboUmPst.Size = new Size(104, 28);
            this.comboUmPst.TabIndex = 0;
            this.comboUmPst.SelectionChangeCommitted += new EventHandler(this.SelectCurrentUm);
            this.labelNbMemeCar.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelNbMemeCar.Location = new Point(11, 162);
            this.labelNbMemeCar.Name = "label4";
            this.labelNbMemeCar.Size = new Size(96, 32);
            this.labelNbMemeCar.TabIndex = 12;
            this.labelNbMemeCar.Text = "N.Mem.Car.";
            this.textNbMemeCar.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.textNbMemeCar.Location = new Point(139, 162);
            this.textNbMemeCar.MaxLength = 3;
            this.textNbMemeCar.Name = "textBox2";
            this.textNbMemeCar.Size = new Size(104, 22);
            this.textNbMemeCar.TabIndex = 3;
            this.comboModHosp.Cursor = Cursors.Arrow;
            this.comboModHosp.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboModHosp.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.comboModHosp.Items.AddRange(new object[] { "07", "08", "09" });
            this.comboModHosp.Location = new Point(469, 14);
            this.comboModHosp.MaxDropDownItems = 20;
            this.comboModHosp.Name = "comboBox3";
            this.comboModHosp.Size = new Size(127, 24);
            this.comboModHosp.TabIndex = 1;
            this.labelModHosp.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelModHosp.Location = new Point(315, 16);
            this.labelModHosp.Name = "label5";
            this.labelModHosp.Size = new Size(148, 21);
            this.labelModHosp.TabIndex = 10;
            this.labelModHosp.Text = "Mod Hosp. Fi.8";
            this.labelEmpty.Location = new Point(0, 0);
            this.labelEmpty.Name = "label5";
            this.labelEmpty.Size = new Size(100, 23);
            this.labelEmpty.TabIndex = 0;
            this.comboFinessEpmsi.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.comboFinessEpmsi.FormattingEnabled = true;
            this.comboFinessEpmsi.Location = new Point(139, 56);
            this.comboFinessEpmsi.MaxLength = 9;
            this.comboFinessEpmsi.Name = "comboBoxFinessEpmsi";
            this.comboFinessEpmsi.Size = new Size(207, 24);
            this.comboFinessEpmsi.TabIndex = 21;
            this.labelFinessEpmsi.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelFinessEpmsi.Location = new Point(12, 48);
            this.labelFinessEpmsi.Name = "label1";
            this.labelFinessEpmsi.Size = new Size(120, 32);
            this.labelFinessEpmsi.TabIndex = 22;
            this.labelFinessEpmsi.Text = "fi.8 epmsi";
            this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = Color.LightSkyBlue;
            this.ClientSize = new Size(755, 560);
            base.Controls.Add(this.labelFinessEpmsi);
            base.Controls.Add(this.comboFinessEpmsi);
            base.Controls.Add(this.textNbMemeCar);
            base.Controls.Add(this.labelNbMemeCar);
            base.Controls.Add(this.comboUmPst);
            base.Controls.Add(this.buttonSupprimer);
            base.Controls.Add(this.buttonModifier);
            base.Controls.Add(this.buttonAjouter);
            base.Controls.Add(this.labelDateExample);
            base.Controls.Add(this.textDateEntree);
            base.Controls.Add(this.labelModHosp);
            base.Controls.Add(this.labelUmFinale);
            base.Controls.Add(this.labelDateEntree);
            base.Controls.Add(this.dataGrid);
            base.Controls.Add(this.buttonExit);
            base.Controls.Add(this.buttonAnnuler);
            base.Controls.Add(this.labelUmFiness);
            base.Controls.Add(this.comboModHosp);
            base.Controls.Add(this.comboRefFiness);
            base.FormBorderStyle = FormBorderStyle.Fixed3D;
            base.Name = "ActionForm";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "U.M. saisie";
            base.Load += new EventHandler(this.RecordingForm_Load);
            ((ISupportInitialize) this.dataGrid).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Runs when the form is shown. With no bound table it warns for the two known modes and
        /// closes; other modes close without a message.
        /// </summary>
        private void RecordingForm_Load(object sender, EventArgs e)
        {
            DataTable table = new DataTable();
            table = (DataTable) this.dataGrid.DataSource;
            if (table == null)
            {
                // These are exact comparisons, so a mode differing in case or spacing, such as
                // "Rehab/SSR" without the trailing space, gets no message.
                if (this.sMode == "U.M. HORS AMI")
                {
                    MessageBox.Show("Il n'y a pas d'UM a traiter!", "Attention !", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                if (this.sMode == "Rehab/SSR ")
                {
                    MessageBox.Show("Il n'y a pas d'UM a traiter! la rehab  - SSR ne sera pas evaluee!", "Attention !", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                base.Close();
            }
            else
            {
                table.Dispose();
                this.Text = "U.M. Final/U.Geriatrique";
            }
        }

        /// <summary>
        /// Copies the selected grid row into the entry fields. A new TraitUM instance is used only
        /// for RenvoiDate8, which turns the stored date back into its eight-character entry form.
        /// </summary>
        private void dataGrid_Click(object sender, EventArgs e)
        {
            DataRow currentRow;
            TraitUM tum = new TraitUM();
            this.dataGrid.Refresh();
            int currentRowIndex = this.dataGrid.CurrentRowIndex;
            DataTable dataSource = (DataTable) this.dataGrid.DataSource;
            // An empty selection falls back to the first row; with no such row (an empty table)
            // the entry fields are left as they are.
            if (currentRowIndex < 0)
            {
                currentRowIndex = 0;
            }
            // The index is checked against the row count because the fallback to 0 can point past
            // an empty table.
            currentRow = currentRowIndex < dataSource.Rows.Count ? dataSource.Rows[currentRowIndex] : null;
            if (currentRow != null)
            {
                this.comboUmPst.Text = Convert.ToString(currentRow["um"]);
                this.comboFinessEpmsi.Text = Convert.ToString(currentRow["finess"]);
                // The grid (GRID_ENERGT) keeps no reference: the selection is cleared.
                try
                {
                    // When an item was selected, setting -1 raises SelectedIndexChanged, and that
                    // handler's Substring(0, 3) on the now empty text throws
                    // ArgumentOutOfRangeException; the empty catch absorbs it, so the mode list
                    // keeps its last binding.
                    this.comboRefFiness.SelectedIndex = -1;
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                this.textNbMemeCar.Text = Convert.ToString(currentRow["realise"]);
                // datEffet is trimmed before conversion, reversing the RenvoiDate10 form that the
                // save paths store.
                this.textDateEntree.Text = tum.RenvoiDate8(Convert.ToString(currentRow["datEffet"]).Trim());
                this.comboModHosp.SelectedValue = Convert.ToString(currentRow["modeHospit"]);
            }
        }

        /// <summary>
        /// Runs two read-only queries before releasing the table. The first row returned by either
        /// shows a warning and returns, leaving the form open. When neither returns rows and
        /// UmExhaustif is true, the form closes, the grid table goes to MajDefTab and bResEnrgt is
        /// set. Any exception, including the "Erreur 064" raised on a read failure, is shown in a
        /// message box.
        /// </summary>
        private void buttonAnnuler_Click(object sender, EventArgs e)
        {
            DataTable table = new DataTable();
            table = (DataTable) this.dataGrid.DataSource;
            try
            {
                // Joins DataSave, sejour and RefMedUM, keeping UMs whose code starts with G and
                // whose stay has at least one DataSave row with a G unit, ordered by entry date
                // then UM.
                string cmdText = "SELECT RefMedUM.umpst, DataSave.dtentree, RefMedUM.umpstLib " + "FROM DataSave INNER JOIN (RefMedUM INNER JOIN sejour ON (RefMedUM.umpst = sejour.umpst) AND (RefMedUM.nment = sejour.ntop8)) " + "ON (DataSave.nsej_num = sejour.nsej_num) " + "WHERE ((SELECT count(*) FROM DataSave ds WHERE ds.nsej_num = sejour.nsej_num AND ds.umpst Like 'G%') >0) AND ((RefMedUM.umpst) Like \"G*\") " + "ORDER BY DataSave.dtentree, RefMedUM.umpst;";
                OleDbCommand command = new OleDbCommand(cmdText, this.connection);
                if (this.connection.State == ConnectionState.Closed)
                {
                    this.connection.Open();
                }
                OleDbDataReader reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        MessageBox.Show(string.Format("Il y aura des erreurs 08022 : {0} n'evalue pas de soins Geriatriques car \"{1}\" recoit " + "au moins un sejour U.G!", reader["umpst"].ToString(), reader["umpstLib"].ToString()), "Attention !", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        // Returning inside the try still runs the finally, so the reader, command
                        // and connection are closed before the method leaves.
                        return;
                    }
                }
                catch
                {
                    throw new Exception("Erreur 064 : Probleme de lecture de sejour!");
                }
                finally
                {
                    reader.Close();
                    command.Dispose();
                    this.connection.Close();
                }
                // The second check joins projet_de_soins, sejour and RefMedUM for G-coded UMs; it
                // runs only when the first query returned nothing.
                cmdText = "SELECT RefMedUM.umpst, projet_de_soins.dtentree, RefMedUM.umpstLib FROM projet_de_soins INNER JOIN (RefMedUM INNER JOIN sejour ON (RefMedUM.nment = sejour.ntop8) AND (RefMedUM.umpst = sejour.umpst)) ON (projet_de_soins.npj_num = sejour.npj_num) WHERE \" \" & sejour.npj_num= \" \" & projet_de_soins.npj_num and RefMedUM.umpst Like \"G#\" ORDER BY projet_de_soins.dtentree, RefMedUM.umpst;";
                command = new OleDbCommand(cmdText, this.connection);
                if (this.connection.State == ConnectionState.Closed)
                {
                    this.connection.Open();
                }
                reader = command.ExecuteReader();
                try
                {
                    try
                    {
                        while (reader.Read())
                        {
                            MessageBox.Show(string.Format("Il y aura des erreurs 08068 : {0} n'evalue pas de soins Geriatriques car \"{1}\" recoit" + " au moins un sejour U.G!", reader["umpst"].ToString(), reader["umpstLib"].ToString()), "Attention !", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                    }
                    catch
                    {
                        throw new Exception("Erreur 064 : Probleme de lecture de sejour!");
                    }
                }
                finally
                {
                    reader.Close();
                    command.Dispose();
                    this.connection.Close();
                }
                // Close does not end the handler, so MajDefTab and the flag still run after the
                // form starts closing.
                if (this.OTraitCurr.UmExhaustif(this.connection, this.OTraitCurr))
                {
                    base.Close();
                    this.OTraitCurr.MajDefTab(table);
                    this.bResEnrgt = true;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Attention !", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                table.Dispose();
            }
        }

        /// <summary>
        /// Leaves bResEnrgt false and closes the shared connection if an earlier step left it open.
        /// </summary>
        private void buttonExit_Click(object sender, EventArgs e)
        {
            base.Close();
            if (this.connection.State == ConnectionState.Open)
            {
                this.connection.Close();
            }
        }

        /// <summary>
        /// Overwrites the selected grid row in place. Checks run in this order: a row is selected;
        /// IsFiness accepts the EPMSI FINESS (blank gives 0712, anything else 0713 and clears the
        /// field); a reference is chosen; the date is valid (otherwise it is cleared); a mode is
        /// chosen; the count is empty or numeric (otherwise it is cleared). Only then is a
        /// conflicting record looked for.
        /// </summary>
        private void buttonAjouter_Click(object sender, EventArgs e)
        {
            DataTable table = new DataTable();
            table = (DataTable) this.dataGrid.DataSource;
            try
            {
                int currentRowIndex = this.dataGrid.CurrentRowIndex;
                if (currentRowIndex < 0)
                {
                    MessageBox.Show("Erreur#0711 : l'element selectionne est inexistant", "IgnFinal", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (!this.OTraitCurr.IsFiness(this.comboFinessEpmsi.Text))
                {
                    if (this.comboFinessEpmsi.Text == "")
                    {
                        MessageBox.Show("Erreur#0712 : l'element Finess epmsi est inexistant");
                    }
                    else
                    {
                        MessageBox.Show("Erreur#0713 : l'element Finess epmsi doit etre sur 9 positions");
                    }
                    this.comboFinessEpmsi.Text = "";
                }
                else if (this.comboRefFiness.Text != "")
                {
                    if (this.OTraitCurr.ValidDate(this.textDateEntree.Text))
                    {
                        if (this.comboModHosp.Text != "")
                        {
                            if ((this.textNbMemeCar.Text == "") || this.OTraitCurr.ValidNumerique(this.textNbMemeCar.Text))
                            {
                                DataRow row = table.Rows[currentRowIndex];
                                // The same ten-character date is used both for the conflict count
                                // and for the stored value, so the two always agree.
                                string dateEntree = this.OTraitCurr.RenvoiDate10(this.textDateEntree.Text);
                                // The count is checked against the UM of the selected grid row, not
                                // against the combos, leaving that row itself out, so a zero is
                                // required before the selected row is overwritten in place.
                                if (this.OTraitCurr.RenvoiNbMemeCarDate(row["ID"].ToString(), row["um"].ToString(), dateEntree, "MAJ") == 0)
                                {
                                    // When the UM typed in the combo is not in the grid, there is
                                    // no row to overwrite, and the entry is handed to the add path
                                    // instead.
                                    if (this.FindUmRow(this.comboUmPst.Text) != -1)
                                    {
                                        if (this.comboFinessEpmsi.Text.Trim() == "")
                                        {
                                            row["finess"] = "_ _ _ _ _ _ _ _ _";
                                        }
                                        else
                                        {
                                            // PadLeft right-aligns shorter numbers: "1234567" is
                                            // stored as "  1234567", and nine characters pass
                                            // unchanged.
                                            row["finess"] = this.comboFinessEpmsi.Text.PadLeft(9, ' ');
                                        }
                                        row["datEffet"] = dateEntree;
                                        if (this.textNbMemeCar.Text.Trim() == "")
                                        {
                                            row["realise"] = this.textNbMemeCar.Text;
                                        }
                                        else
                                        {
                                            // The count is stored with three digits: "7" becomes
                                            // "007" and "42" becomes "042".
                                            row["realise"] = Convert.ToInt32(this.textNbMemeCar.Text).ToString("000");
                                        }
                                        row["modeHospit"] = this.comboModHosp.SelectedValue;
                                        this.SaveTable(table, this.dataAdapter);
                                    }
                                    else
                                    {
                                        // PerformClick runs both Modifier handlers, so the new row
                                        // is added and then the grid selection follows the UM.
                                        this.buttonModifier.PerformClick();
                                    }
                                }
                            }
                            else
                            {
                                this.textNbMemeCar.Text = "";
                            }
                        }
                        else
                        {
                            MessageBox.Show("Erreur#0811 : Precisez le mode d'hospitalisation!");
                        }
                    }
                    else
                    {
                        this.textDateEntree.Text = "";
                    }
                }
                else
                {
                    MessageBox.Show("Erreur#0731: Choisissez le finess!");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Attention !", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                table.Dispose();
            }
        }

        /// <summary>
        /// Builds a new row from the entry fields and adds it. Only the date, the reference choice
        /// and the count are checked here; the FINESS and mode are stored as they are.
        /// </summary>
        private void buttonModifier_Click(object sender, EventArgs e)
        {
            DataTable table = new DataTable();
            int index = -1;
            table = (DataTable) this.dataGrid.DataSource;
            if (this.OTraitCurr.ValidDate(this.textDateEntree.Text))
            {
                if (this.comboRefFiness.Text != "")
                {
                    if ((this.textNbMemeCar.Text == "") || this.OTraitCurr.ValidNumerique(this.textNbMemeCar.Text))
                    {
                        DataRow row = table.NewRow();
                        row["um"] = this.comboUmPst.Text;
                        if (this.comboFinessEpmsi.Text.Trim() == "")
                        {
                            row["finess"] = "_ _ _ _ _ _ _ _ _";
                        }
                        else
                        {
                            row["finess"] = this.comboFinessEpmsi.Text.PadLeft(9, ' ');
                        }
                        if (this.textNbMemeCar.Text.Trim() == "")
                        {
                            row["realise"] = this.textNbMemeCar.Text;
                        }
                        else
                        {
                            row["realise"] = Convert.ToInt32(this.textNbMemeCar.Text).ToString("000");
                        }
                        row["datEffet"] = this.OTraitCurr.RenvoiDate10(this.textDateEntree.Text);
                        row["modeHospit"] = this.comboModHosp.SelectedValue;
                        // An empty first argument is passed because a new row has no ID
                        // yet; the row is only added when the count for this UM and date
                        // comes back as zero.
                        if (this.OTraitCurr.RenvoiNbMemeCarDate("", row["um"].ToString(), row["datEffet"].ToString(), "Nouvelle ligne") == 0)
                        {
                            // A new row goes in front of the first existing row for the same UM,
                            // keeping a UM's rows together; a UM not yet in the grid is appended.
                            // Both FindUmRow calls return the same index because the table does
                            // not change between them.
                            index = this.FindUmRow(this.comboUmPst.Text);
                            if (index < 0)
                            {
                                table.Rows.Add(row);
                            }
                            else
                            {
                                table.Rows.InsertAt(row, this.FindUmRow(this.comboUmPst.Text));
                            }
                            this.SaveTable(table, this.dataAdapter);
                            // The table is reloaded after the save, so the grid shows the stored
                            // order and values such as the new row's ID.
                            this.dataGrid.DataSource = this.LoadTable();
                        }
                    }
                    else
                    {
                        this.textNbMemeCar.Text = "";
                    }
                }
                else
                {
                    MessageBox.Show("Erreur#0731: Choisissez le finess!");
                }
            }
            else
            {
                this.textDateEntree.Text = "";
            }
            table.Dispose();
        }

        /// <summary>
        /// Marks the selected row deleted and saves, which sends the delete through the adapter;
        /// AcceptChanges then removes it, and a failed update restores it. With no selection,
        /// SaveTable still runs with nothing pending.
        /// </summary>
        private void buttonSupprimer_Click(object sender, EventArgs e)
        {
            DataTable table = new DataTable();
            table = (DataTable) this.dataGrid.DataSource;
            int currentRowIndex = this.dataGrid.CurrentRowIndex;
            if (currentRowIndex < 0)
            {
                MessageBox.Show("Erreur#0771 : l'element selectionne est inexistant", "IgnFinal", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                DataRow row = table.Rows[currentRowIndex];
                row.Delete();
            }
            this.SaveTable(table, this.dataAdapter);
            table.Dispose();
        }

        /// <summary>
        /// Runs after each button handler and when a UM is committed in the combo. When moving the
        /// grid to the UM's row throws IndexOutOfRangeException, the fields are reset for a fresh
        /// entry for that UM and the grid is reloaded.
        /// </summary>
        private void SelectCurrentUm(object sender, EventArgs e)
        {
            DataTable table = new DataTable();
            table = (DataTable) this.dataGrid.DataSource;
            // The UM text is captured first so it can be written back when the other fields are
            // reset.
            string umpst = this.comboUmPst.Text;
            try
            {
                int rowIndex = this.FindUmRow(umpst);
                this.dataGrid.CurrentRowIndex = rowIndex;
                this.dataGrid.Select(rowIndex);
            }
            catch (IndexOutOfRangeException)
            {
                this.comboUmPst.Text = umpst;
                this.textDateEntree.Text = "";
                this.textNbMemeCar.Text = "";
                this.comboFinessEpmsi.Text = "";
                this.comboRefFiness.Text = "NON STRUCTUREE";
                this.comboModHosp.Text = "";
                this.dataGrid.DataSource = this.LoadTable();
            }
            table.Dispose();
        }

        /// <summary>
        /// Scans the rows from the first and returns the index of the first whose trimmed "um"
        /// equals umpst; the argument itself is not trimmed. For rows "A1 " and "B2", "A1" gives 0
        /// and "C3" gives -1. Reading past the end throws IndexOutOfRangeException, which becomes
        /// -1, as does an empty table.
        /// </summary>
        private int FindUmRow(string umpst)
        {
            DataTable table = new DataTable();
            table = (DataTable) this.dataGrid.DataSource;
            int index = 0;
            try
            {
                DataRow row = table.Rows[index];
                while (row["um"].ToString().Trim() != umpst)
                {
                    index++;
                    row = table.Rows[index];
                }
            }
            catch (IndexOutOfRangeException)
            {
                index = -1;
            }
            table.Dispose();
            return index;
        }

        /// <summary>
        /// Update sends the pending inserts, updates and deletes, and AcceptChanges marks the rows
        /// unchanged. On any error the message is shown and RejectChanges reverts every pending
        /// edit, so the grid returns to its last accepted state. The connection is closed either
        /// way.
        /// </summary>
        private void SaveTable(DataTable table, OleDbDataAdapter adapter)
        {
            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
            }
            try
            {
                adapter.Update(table);
                table.AcceptChanges();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                table.RejectChanges();
            }
            finally
            {
                this.connection.Close();
            }
        }

        /// <summary>
        /// Each call makes a new table named DataSaveUM, the name the table style maps to. The grid
        /// is detached before Fill, and callers must bind the returned table again.
        /// </summary>
        private DataTable LoadTable()
        {
            DataTable dataTable = new DataTable("DataSaveUM");
            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
            }
            this.dataGrid.DataSource = null;
            this.dataAdapter.Fill(dataTable);
            this.connection.Close();
            return dataTable;
        }

        /// <summary>
        /// Enables the count box and limits the mode combo to the modes allowed for the first three
        /// characters of the chosen reference; text shorter than three characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void comboRefFiness_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.textNbMemeCar.Enabled = true;
            this.ChargeModHospAutorises(this.comboRefFiness.Text.Substring(0, 3));
        }
    }
}
