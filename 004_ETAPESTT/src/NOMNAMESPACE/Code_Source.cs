using System;
using System.Windows.Forms;


namespace NOMNAMESPACE
{
    public class NOMCLASSE
    {
    }
}



namespace Quatevia.Pmsi.Agraf
{
    public class Constants
    {
        public class Tables
        {
            public const string medPatExp = "MED_PAT_EXP";
            public const string pipPatExp = "PIP_PAT_EXP";
        }

        public class Champs
        {
            public const string dateDisp = "DATEDEB";
            public const string dateFin = "DATEFIN";
            public const string datePose = "DATEPOSE";
            public const string dateMedPatExp = "DATEDISP";
            public const string dateRsaAdm = "DATENT";
        }

        public class Bornes
        {
            public const string LowerLimit = "0101";
            /// <summary>
            /// This array is indexed by month number minus one through DateFinPeriode, so it must
            /// keep exactly 12 entries in month order.
            /// </summary>
            public static string[] datesFin =  {"3101",
                                                "2802",
                                                "3103",
                                                "3004",
                                                "3105",
                                                "3006",
                                                "3107",
                                                "3108",
                                                "3009",
                                                "3110",
                                                "3011",
                                                "3112"};
        }

        public class Positions
        {
            public const int noAdminSej = 11;
        }

        public class Tailles
        {
            public const int noAdminSej = 20;
        }

        public class Index
        {
            /// <summary>
            /// WITH IGNORE NULL leaves rows with a null CPTENR out of the index. The joins in
            /// Select match on CPTENR.
            /// </summary>
            public const string IdxMedPatCptEnr = "CREATE INDEX idx1 ON med_PAT(CPTENR) WITH IGNORE NULL";
            public const string IdxMedPatExpCptEnr = "CREATE INDEX idx2 ON med_PAT_EXP(CPTENR) WITH IGNORE NULL";
            public const string IdxPIPPatCptEnr = "CREATE INDEX idx13 ON PIP_PAT(CPTENR) WITH IGNORE NULL";
            public const string IdxPIPPatExpCptEnr = "CREATE INDEX idx14 ON PIP_PAT_EXP(CPTENR) WITH IGNORE NULL";
        }

        public class Select
        {
            public const string medSansDateAdministration = "SELECT * FROM MED_PAT WHERE CPTENR IN " +
                                                            "(SELECT med_PAT.CPTENR FROM med_PAT " +
                                                            "LEFT JOIN med_PAT_EXP ON med_PAT.CPTENR = med_PAT_EXP.CPTENR " +
                                                            "WHERE med_PAT_EXP.DATEDEB='01/05/1968')";
            public const string medCodesUCDnExistePas = "SELECT * FROM MED_PAT " +
                                                        "WHERE TRIM(MED_PAT.CODEUCD) NOT IN " +
                                                        "(SELECT LISTE_UCD.CODEUCD from LISTE_UCD)";
            /// <summary>
            /// The LEFT JOIN with IS NULL keeps only MED_PAT rows that have no matching CPTENR in
            /// MED_PAT_EXP.
            /// </summary>
            public const string medNonExportes = "SELECT * FROM med_PAT WHERE CPTENR IN " +
                                                 "(SELECT med_PAT.CPTENR FROM med_PAT " +
                                                 "LEFT JOIN med_PAT_EXP ON med_PAT.CPTENR = med_PAT_EXP.CPTENR " +
                                                 "WHERE med_PAT_EXP.CPTENR IS NULL)";
            /// <summary>
            /// This uses the same unmatched-row pattern as medNonExportes, ordered by stay and then
            /// by record counter.
            /// </summary>
            public const string PIPNonExportes = "SELECT * FROM PIP_PAT WHERE CPTENR IN" +
                                                 " (SELECT PIP_PAT.CPTENR FROM PIP_PAT LEFT JOIN PIP_PAT_EXP ON PIP_PAT.CPTENR = PIP_PAT_EXP.CPTENR WHERE PIP_PAT_EXP.CPTENR IS NULL)" +
                                                 " ORDER BY PIP_PAT.ADMNOSEJ,PIP_PAT.CPTENR";
        }
    }
}



namespace Quatevia.Pmsi.Agraf
{
    public class Utils
    {
        /// <summary>
        /// Parses periode as a month number from 0 to 12, where 0 is treated as 12. A non-numeric
        /// value throws FormatException, and a number outside 0 to 12 throws
        /// IndexOutOfRangeException. For example, periode "3" with annee "2015" gives "2015" +
        /// datesFin[2], which is "20153103".
        /// </summary>
        private static string DateFinPeriode(string periode, string annee)
        {
            int mois = Convert.ToInt32(periode);
            if (mois == 0)
            {
                mois = 12;
            }
            // The year goes first and the four characters from Bornes follow it, so annee must
            // already be formatted the way callers expect.
            return annee + Constants.Bornes.datesFin[mois - 1];
        }

        /// <summary>
        /// The end of the period as a Jet date literal's text: periode "3" with annee "2015" gives
        /// "2015-03-31".
        /// </summary>
        private static string DateFinPeriodeJet(string periode, string annee)
        {
            string dateFin = DateFinPeriode(periode, annee);
            return annee + "-" + dateFin.Substring(annee.Length + 2, 2) + "-" + dateFin.Substring(annee.Length, 2);
        }

        public static string reqBorneBasseMed()
        {
            string requete = string.Empty;
            // Rows holding 1968-05-01 are left out of the minimum, so that date never becomes the
            // lower bound.
            requete = "SELECT min (DATEDISP) AS DATEDISP FROM med_PAT_EXP WHERE DATEDISP <> '1968-05-01'";
            return requete;
        }

        /// <summary>
        /// WHERE clause keeping the rows whose date champ is after the end of the period, rows
        /// dated 1968-05-01 left out as in the other bounds. For example, champ DATEDISP, periode
        /// "3" and annee "2015" give " WHERE (DATEDISP > #2015-03-31# AND DATEDISP <> #1968-05-01#)".
        /// </summary>
        public static string reqWhereBorneHaute(string champ, string periode, string annee)
        {
            return " WHERE (" + champ + " > #" + DateFinPeriodeJet(periode, annee) + "# AND " + champ + " <> #1968-05-01#)";
        }

        public static string reqDelExistenceCodesUCD()
        {
            string requete = string.Empty;
            // This removes every LISTE_UCD code that no MED_PAT row uses. It must run against a
            // filled MED_PAT, or the whole list is deleted.
            requete = " DELETE FROM LISTE_UCD WHERE CODEUCD NOT IN (SELECT CODEUCD FROM MED_PAT)";
            return requete;
        }

        /// <summary>
        /// table and champ are concatenated into the SQL unquoted, so they must be plain table and
        /// column names such as the Constants.Tables and Constants.Champs values. The string is
        /// assembled from fixed pieces in a set order, and reordering the parts array changes the
        /// query. For example, table MED_PAT_EXP, champ DATEDISP, periode "3" and annee "2015" give
        /// "SELECT * FROM MED_PAT_EXP WHERE (DATEDISP <= #2015-03-31# AND DATEDISP <> #1968-05-01#)
        ///   AND cpteNR in (select cpteNR from med_pat where ((DATEDEBSEJ <= #2015-03-31# AND
        /// DATEDEBSEJ >= #2015-01-01#)))": the rows up to the end of the period, of the stays begun
        /// in the year by then.
        /// </summary>
        public static string reqBorneHaute(string table, string champ, string periode, string annee)
        {
            string requete = string.Empty;
            string finPeriode = DateFinPeriodeJet(periode, annee);
            requete = "SELECT * FROM " + table;
            string clauseWhere;
            string[] morceaux = new string[7];
            morceaux[0] = " WHERE (";
            morceaux[1] = champ;
            morceaux[2] = " <= #";
            morceaux[3] = finPeriode;
            morceaux[4] = "# AND ";
            morceaux[5] = champ;
            morceaux[6] = " <> #1968-05-01#)";
            clauseWhere = String.Concat(morceaux);
            string debut = requete;
            string[] parties = new string[8];
            parties[0] = debut;
            parties[1] = clauseWhere;
            parties[2] = "  AND cpteNR in (select cpteNR from med_pat where ((DATEDEBSEJ <= #";
            parties[3] = finPeriode;
            parties[4] = "# AND DATEDEBSEJ >= #";
            parties[5] = annee;
            parties[6] = "-01-01#";
            parties[7] = ")))";
            requete = String.Concat(parties);
            return requete;
        }

        /// <summary>
        /// This builds the same outer query as reqBorneHaute and differs only in the inner clause,
        /// which compares champ minus DATEDEBSEJ against a day-of-year difference from Format "y".
        /// Rows dated 1968-05-01 are excluded, as in reqBorneBasseMed.
        /// </summary>
        public static string reqBorneBasse(string table, string champ, string periode, string annee)
        {
            string requete = string.Empty;
            string finPeriode = DateFinPeriodeJet(periode, annee);
            requete = "SELECT * FROM " + table;
            string clauseWhere;
            string[] morceaux = new string[7];
            morceaux[0] = " WHERE (";
            morceaux[1] = champ;
            morceaux[2] = "-DATEDEBSEJ <= (Val(Format(";
            morceaux[3] = champ;
            morceaux[4] = ", \"y\")) - Val(Format(DATEDEBSEJ,\"y\"))) AND ";
            morceaux[5] = champ;
            morceaux[6] = " <> #1968-05-01#)";
            clauseWhere = String.Concat(morceaux);
            string debut = requete;
            string[] parties = new string[8];
            parties[0] = debut;
            parties[1] = clauseWhere;
            parties[2] = "  AND cpteNR in (select cpteNR from med_pat where ((DATEDEBSEJ <= #";
            parties[3] = finPeriode;
            parties[4] = "# AND DATEDEBSEJ >= #";
            parties[5] = annee;
            parties[6] = "-01-01#";
            parties[7] = ")))";
            requete = String.Concat(parties);
            return requete;
        }
    }
}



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
            OGstCur.EcritVariableIni("Periode", OGstCur.RenvoiPer(cboPeriode));
            OGstCur.EcritVariableIni("LibelleTrimestre", OGstCur.RenvoiPerLib(cboPeriode));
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
