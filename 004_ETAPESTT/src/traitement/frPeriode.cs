/*
 * A modal dialog for choosing a period and a year. Both lists are filled through OGstCur, and the
 * values saved last time are shown. When OK is clicked, the choice is written back as ini
 * variables. OGstCur must be set before the form loads.
 */
using System;
using System.Windows.Forms;

namespace traitement
{
    public class frPeriode : Form
    {
        private Button cmdYes;
        private Button cmdNo;
        private ComboBox cboPeriode;
        private ComboBox cboAnnee;
        private configuration.OGestionInterface gestionInterface;
        private configuration.OConfig config;
        private System.ComponentModel.Container components;

        public frPeriode()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The components container is disposed only on an explicit Dispose, not during
        /// finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public configuration.OConfig OCnfCur
        {
            get
            {
                return config;
            }
            set
            {
                config = value;
            }
        }

        /// <summary>
        /// The OK handler also calls through this property without a null check.
        /// </summary>
        public configuration.OGestionInterface OGstCur
        {
            get
            {
                return gestionInterface;
            }
            set
            {
                gestionInterface = value;
            }
        }

        /// <summary>
        /// The buttons are the AcceptButton and CancelButton and carry DialogResult values. Enter
        /// therefore runs cmdYes_Click and closes with OK, while Escape closes with Cancel without
        /// writing anything. Both combo boxes keep the default DropDown style, so the user can type
        /// text that is not in the lists.
        /// </summary>
        private void InitializeComponent()
        {
            cmdYes = new Button();
            cmdNo = new Button();
            cboPeriode = new ComboBox();
            cboAnnee = new ComboBox();
            base.SuspendLayout();
            cmdYes.DialogResult = DialogResult.OK;
            cmdYes.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmdYes.Location = new System.Drawing.Point(64, 72);
            cmdYes.Name = "cmdYes";
            cmdYes.TabIndex = 2;
            cmdYes.Text = "OK";
            cmdYes.Click += new EventHandler(cmdYes_Click);
            cmdNo.DialogResult = DialogResult.Cancel;
            cmdNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmdNo.Location = new System.Drawing.Point(336, 72);
            cmdNo.Name = "cmdNo";
            cmdNo.TabIndex = 3;
            cmdNo.Text = "Annuler";
            cboPeriode.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cboPeriode.Location = new System.Drawing.Point(8, 24);
            cboPeriode.Name = "cboPeriode";
            cboPeriode.Size = new System.Drawing.Size(288, 28);
            cboPeriode.TabIndex = 0;
            cboAnnee.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cboAnnee.Location = new System.Drawing.Point(312, 24);
            cboAnnee.Name = "cboAnnee";
            cboAnnee.Size = new System.Drawing.Size(104, 28);
            cboAnnee.TabIndex = 1;
            base.AcceptButton = cmdYes;
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            base.CancelButton = cmdNo;
            base.ClientSize = new System.Drawing.Size(426, 104);
            base.Controls.Add(cboAnnee);
            base.Controls.Add(cboPeriode);
            base.Controls.Add(cmdNo);
            base.Controls.Add(cmdYes);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frDate";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Période de l\'extraction";
            base.Load += new EventHandler(frPeriode_Load);
            base.ResumeLayout(false);
        }


        /// <summary>
        /// This runs before the OK DialogResult closes the form, so the ini values are written
        /// before the caller reads the result. Cancel writes nothing.
        /// </summary>
        private void cmdYes_Click(object sender, EventArgs e)
        {
            // The period code and its label both come from the same cboPeriode selection, so the
            // two ini values stay paired.
            OGstCur.EcritVariableIni("Periode", OGstCur.RenvoiPer(cboPeriode));
            OGstCur.EcritVariableIni("LibelleTrimestre", OGstCur.RenvoiPerLib(cboPeriode));
            // The key carries an accent and must match exactly the key read back in
            // frPeriode_Load.
            OGstCur.EcritVariableIni("Année", OGstCur.RenvoiAnnee(cboAnnee));
        }

        /// <summary>
        /// This handler dereferences Owner and OGstCur, so the form must be shown with an owner and
        /// OGstCur must be set first. The year list is built before the period list because
        /// CreaPeriode receives cboAnnee. The saved values are applied only after both lists are
        /// populated.
        /// </summary>
        private void frPeriode_Load(object sender, EventArgs e)
        {
            this.BackColor = base.Owner.BackColor;
            base.Icon = base.Owner.Icon;
            OGstCur.CreaAnnee(cboAnnee);
            OGstCur.CreaPeriode(cboPeriode, cboAnnee);
            cboAnnee.Text = OGstCur.RenvoiVariableIni("Année");
            cboPeriode.Text = OGstCur.RenvoiVariableIni("Periode");
        }
    }
}
