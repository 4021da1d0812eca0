/*
 * Imports a UM file into a Jet database over OLE DB, checks each imported row, lets the rows be
 * edited through grid tables, checks the edited set again and writes fixed-width export files, a
 * signature and an XML recap. Initialise sets up the shared state that every other step needs: the
 * BDLib connection, the work-file paths and the CtrlFinessSrv instance. The steps pass data to
 * each other through database tables rather than return values. IMPORT_TMP receives the file,
 * IMPORT_TMP_TAB_VALIDE keeps the rows that pass, GRID_ENERGT holds the grid rows and
 * GRID_ENERGT_MOD holds them with end dates. Rejections go to a log file and to message boxes.
 */
namespace ETAPESTT
{
    using QUATEVIA.API.PP.UTILS.BD;
    using Agraf.traitement.rapport;
    using commun;
    using configuration;
    using ControlFiness;
    using Ini;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// One instance carries the state of one run. OCnfCur, sFiness, sAnnee and sPeriode must be set
    /// before Initialise, because Initialise builds the work paths and the connection from them.
    /// </summary>
    public class TraitUM
    {
        /// <summary>
        /// champUm
        /// </summary>
        private const string CHAMPUM = "um";
        /// <summary>
        /// champFiness
        /// </summary>
        private const string CHAMPFINESS = "finess";
        /// <summary>
        /// champAnD
        /// </summary>
        private const string CHAMPAND = "annee";
        /// <summary>
        /// champPeriode
        /// </summary>
        private const string CHAMPPERIODE = "periode";
        /// <summary>
        /// champCmd
        /// </summary>
        private const string CHAMPCMD = "cmd";
        /// <summary>
        /// champModHosp
        /// </summary>
        private const string CHAMPMODHOSP = "modeHospit";
        /// <summary>
        /// champTypAut
        /// </summary>
        private const string CHAMPTYPAUT = "typAutorisation";
        /// <summary>
        /// champDatEff
        /// </summary>
        private const string CHAMPDATEFF = "datEffet";
        /// <summary>
        /// tblImportUM
        /// </summary>
        private const string TBLIMPORTUM = "IMPORT_TMP";
        /// <summary>
        /// tblModHosp: the modes list of the entry form, apart from the import table
        /// </summary>
        private const string TBLMODHOSP = "IMPORT_TMP_MODHOSP";
        /// <summary>
        /// tblImportTabValide
        /// </summary>
        private const string TBLIMPORTTABVALIDE = "IMPORT_TMP_TAB_VALIDE";
        /// <summary>
        /// tblGridEnergt
        /// </summary>
        private const string TBLGRIDENERGT = "GRID_ENERGT";
        /// <summary>
        /// tblGridEnergtMod
        /// </summary>
        private const string TBLGRIDENERGTMOD = "GRID_ENERGT_MOD";
        /// <summary>
        /// vueGridEnrgt
        /// </summary>
        private const string VUEGRIDENRGT = "VUEMAJUM";
        /// <summary>
        /// Work table read by RenseigneTableTAB_EFFRUM and CalcEffPercentRum. Its rows need the
        /// finess, modeHospit, annee, periode, um and typAutorisation columns, or the row indexers
        /// throw.
        /// </summary>
        private const string TABTEMPCR = "tabtempcr";
        /// <summary>
        /// valCreMaj
        /// </summary>
        private const string VALCREMAJ = "CRE";
        /// <summary>
        /// valModMaj
        /// </summary>
        private const string VALMODMAJ = "MAJ";
        /// <summary>
        /// tblUMReference
        /// </summary>
        private const string TBLUMREFERENCE = "UM_REF";
        /// <summary>
        /// vueTypImport
        /// </summary>
        private const string VUETYPIMPORT = "VIEW_IMPORT_TYP";
        /// <summary>
        /// Import type passed to every BDLib.ImporterFichier call, both for the converted UM file
        /// and for TABDEF.CSV.
        /// </summary>
        private int _type_import = 1;
        /// <summary>
        /// Null until Initialise runs. Every database method goes through it, so calling one of
        /// them before Initialise throws NullReferenceException.
        /// </summary>
        private BDLib _connexion;
        /// <summary>
        /// Gets or sets the value of CtrlFiness
        /// </summary>
        public CtrlFinessSrv CtrlFiness { get; set; }
        /// <summary>
        /// sDataConnexion
        /// </summary>
        public string sDataConnexion;
        /// <summary>
        /// UmIniFile
        /// </summary>
        public string UmIniFile;
        /// <summary>
        /// sFicRecapXml
        /// </summary>
        public string sFicRecapXml;
        /// <summary>
        /// oCnfCur
        /// </summary>
        private OConfig _oCnfCur;
        /// <summary>
        /// _finess
        /// </summary>
        private string _finess;
        /// <summary>
        /// _annee
        /// </summary>
        private string _annee;
        /// <summary>
        /// _periode
        /// </summary>
        private string _periode;
        /// <summary>
        /// _sFicSej
        /// </summary>
        private string _sFicSej;
        /// <summary>
        /// _sFicSejUtil
        /// </summary>
        private string _sFicSejUtil;
        /// <summary>
        /// _sFicUmEnt
        /// </summary>
        private string _sFicUmEnt;
        /// <summary>
        /// _sFicEntUMTtl
        /// </summary>
        private string _sFicEntUMTtl;
        /// <summary>
        /// _listeFinessGeoOut
        /// </summary>
        private List<string> _listeFinessGeoOut;

        /// <summary>
        /// Initializes a new instance of the TraitUM class.
        /// </summary>
        public TraitUM()
        {
            // Paths start as empty strings. File.Copy in the setters below throws
            // ArgumentException on an empty destination, so Initialise must fill the work paths
            // before those setters are used.
            this.sDataConnexion = string.Empty;
            this.UmIniFile = string.Empty;
            this.sFicRecapXml = string.Empty;
            this._finess = string.Empty;
            this._annee = string.Empty;
            this._periode = string.Empty;
            this._sFicEntUMTtl = string.Empty;
            this._sFicSej = string.Empty;
            this._sFicSejUtil = string.Empty;
            this._sFicUmEnt = string.Empty;
        }
        /// <summary>
        /// Gets or sets the value of OCnfCur
        /// </summary>
        public OConfig OCnfCur
        {
            get { return this._oCnfCur; }
            set { this._oCnfCur = value; }
        }
        /// <summary>
        /// Gets or sets the value of sFiness
        /// </summary>
        public string sFiness
        {
            get { return this._finess; }
            set { this._finess = value; }
        }
        /// <summary>
        /// Gets or sets the value of sAnnee
        /// </summary>
        public string sAnnee
        {
            get { return this._annee; }
            set { this._annee = value; }
        }
        /// <summary>
        /// Gets or sets the value of sPeriode
        /// </summary>
        public string sPeriode
        {
            get { return this._periode; }
            set { this._periode = value; }
        }
        /// <summary>
        /// Gets or sets the value of SejourFileEntry
        /// </summary>
        public string SejourFileEntry
        {
            // The getter returns the work copy path built by Initialise, not the value that was
            // assigned. The assigned source path is kept in _sFicEntUMTtl.
            get { return this._sFicSej; }
            set
            {
                // A missing source throws here, unlike the two other file setters, which silently
                // ignore a missing file.
                if (!File.Exists(value))
                {
                    throw new FileNotFoundException("fichier séjour introuvable" + Environment.NewLine);
                }
                this._sFicEntUMTtl = value;
                // Overwrites any earlier work copy. The destination name comes from Initialise.
                File.Copy(value, this._sFicSej, true);
            }
        }
        /// <summary>
        /// Gets or sets the value of SejourFileUtl
        /// </summary>
        public string SejourFileUtl
        {
            get { return this._sFicSejUtil; }
            set
            {
                // When the source is missing, nothing is raised and any previous work copy stays
                // in place.
                if (File.Exists(value))
                {
                    File.Copy(value, this._sFicSejUtil, true);
                }
            }
        }
        /// <summary>
        /// Gets or sets the value of UmFileEntry
        /// </summary>
        public string UmFileEntry
        {
            get { return this._sFicUmEnt; }
            set
            {
                // Same rule as SejourFileUtl: the file is copied only when the source exists,
                // overwriting the _um.csv work copy.
                if (File.Exists(value))
                {
                    File.Copy(value, this._sFicUmEnt, true);
                }
            }
        }
        /// <summary>
        /// Initialise
        /// </summary>
        public void Initialise()
        {
            this.UmIniFile = "umimport.ini";
            this.sFicRecapXml = this.OCnfCur.sDirFmt + "\\recapImport.xml";
            // sDirWks is joined with no separator added here, unlike the "\\" joins used
            // elsewhere. With finess 123456789, year 2023 and period 12, the three names are
            // sej_123456789.2023.12.csv, sej_123456789.2023.12_util.csv and
            // sej_123456789.2023.12_um.csv.
            this._sFicSej = this.OCnfCur.sDirWks + "sej_" + this.sFiness + "." + this.sAnnee + "." + this.sPeriode + ".csv";
            this._sFicSejUtil = this.OCnfCur.sDirWks + "sej_" + this.sFiness + "." + this.sAnnee + "." + this.sPeriode + "_util.csv";
            this._sFicUmEnt = this.OCnfCur.sDirWks + "sej_" + this.sFiness + "." + this.sAnnee + "." + this.sPeriode + "_um.csv";
            // The Jet OLE DB 4.0 provider opens the configured database file. BDLib receives this
            // string and is the connection that all table work goes through.
            this.sDataConnexion = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + this.OCnfCur.DatabaseFile;
            this._connexion = new BDLib(this.sDataConnexion);
            // A CtrlFinessSrv set by the caller is kept; otherwise one is loaded from
            // LISTEFINESS.csv under sDirRef. CreaFicExpUm relies on this instance being present.
            if (this.CtrlFiness == null)
            {
                this.CtrlFiness = new CtrlFinessSrv(this.OCnfCur.sDirRef + "\\LISTEFINESS.csv");
            }
        }
        /// <summary>
        /// AjoutConfigFmt
        /// </summary>
        public void AjoutConfigFmt()
        {
            IniFile oFicConfig = new IniFile(this.OCnfCur.IniFile);
            // Writes the format path that RenvoiFicUm reads back from the same section and key
            // when CreaFicCvs runs without a UM file.
            oFicConfig.IniWriteValue("UM_DEF_FIC", "importUM", this.OCnfCur.sDirFmt + "\\grid_def.csv");
        }
        /// <summary>
        /// TraitUmFic2Tab
        /// </summary>
        /// <param name="sNomFic">sNomFic</param>
        /// <param name="sNomFicUM">sNomFicUM</param>
        public bool TraitUmFic2Tab(string sNomFic, string sNomFicUM)
        {
            // The steps run in order and stop at the first failure: format directory check,
            // conversion by CreaFicCvs, then import and command marking by RenseigneTableUM_TYP.
            // RenseigneTableUM_TYP either returns true or throws, so its exceptions reach the
            // caller of this method instead of a false result.
            if (Directory.Exists(this.OCnfCur.sDirFmt) == false)
            {
                MessageBox.Show("Répertoire de format introuvable!!!! " + Environment.NewLine + "Vérifiez la configuration!!!!", "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (this.CreaFicCvs(sNomFic, sNomFicUM) == false)
            {
                return false;
            }

            if (this.RenseigneTableUM_TYP(sNomFicUM) == false)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// CreaFicCvs
        /// </summary>
        /// <param name="sNomFic">sNomFic</param>
        /// <param name="sNomFicUM">sNomFicUM</param>
        public bool CreaFicCvs(string sNomFic, string sNomFicUM)
        {
            any2cvs.AnyToCvs oFicUm = new any2cvs.AnyToCvs();
            EtapTrait oEtapTrait = new EtapTrait();
            try
            {
                // Removing the old file means RenseigneTableUM_TYP cannot import output left over
                // from an earlier run if the conversion writes nothing.
                if (File.Exists(this.OCnfCur.sDirLog + "\\" + this.UmIniFile))
                {
                    File.Delete(this.OCnfCur.sDirLog + "\\" + this.UmIniFile);
                }

                string sFicFmtCur;
                string sNomFicTrait;
                // An empty sNomFicUM selects the main file, with the format path stored in the ini
                // file. Otherwise the UM file is converted with sDirFmt\_UM.fmt.
                // RenseigneTableUM_TYP branches on the same emptiness test.
                if (sNomFicUM == string.Empty)
                {
                    sNomFicTrait = sNomFic;
                    sFicFmtCur = this.RenvoiFicUm(sNomFic);
                }
                else
                {
                    sNomFicTrait = sNomFicUM;
                    sFicFmtCur = this.RenvoiFicUmImport();
                }
                // An empty format path, such as an ini key that is missing or unreadable, returns
                // false without converting. Any exception, from the delete or from the conversion,
                // also gives false.
                if (sFicFmtCur != string.Empty)
                {
                    // lance_any2cvs receives the source file, the ini file name, the log directory
                    // and the format file. True is returned as soon as it comes back without
                    // throwing.
                    oFicUm.lance_any2cvs(sNomFicTrait, this.UmIniFile, this.OCnfCur.sDirLog, sFicFmtCur);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// RenseigneTableTAB_EFFRUM
        /// </summary>
        public void RenseigneTableTAB_EFFRUM()
        {

            // Reads the whole of tabtempcr into memory first. It then empties TAB_EFFRUM and the
            // LISTERUM table named by a three-part name, and inserts one escaped row per tabtempcr
            // row. A failure part way through leaves the rows already inserted.
            DataTable oDtGrid = new DataTable();

            oDtGrid = this._connexion.doREQ_SEL_DT("Select * from " + TABTEMPCR, "dtTabTempCr");
            this._connexion.doREQ_ACT("Delete from TAB_EFFRUM");
            this._connexion.doREQ_ACT("Delete from AgrafReferential.dbo.LISTERUM");
            for (int iParc = 0; iParc < oDtGrid.Rows.Count; iParc++)
            {
                this._connexion.doREQ_ACT("INSERT INTO AgrafReferential.dbo.LISTERUM (" +
                    "NUM_FINESS_GEO, " +
                    "MODE_HOSPIT, " +
                    "ANNEE_UM, " +
                    "PERIODE_UM, " +
                    "CODE_UM, " +
                    "LIBELLE_UM" +
                    ")" +
                    " VALUES ('"
                    + EscapeSql(oDtGrid.Rows[iParc]["finess"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["modeHospit"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["annee"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["periode"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["um"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["typAutorisation"].ToString())
                    + "')"
                    );
            }
            oDtGrid.Dispose();
        }

        /// <summary>
        /// Empties the six recap tables in order. Any failure returns false and leaves the tables
        /// already emptied as they are. RenseigneTableUM_TYP calls it when no UM file is given.
        /// </summary>
        public bool TraitListeUmActuelleSAE()
        {
            try
            {
                this._connexion.doREQ_ACT("DELETE from RECAP_NONSAISIE_UM");
                this._connexion.doREQ_ACT("DELETE from RECAP_NONSAISIE_UNITE");
                this._connexion.doREQ_ACT("DELETE from RECAP_MODIFIEE_UNITE");
                this._connexion.doREQ_ACT("DELETE from RECAP_MODIFIEE_UNITE_RUPTURES");
                this._connexion.doREQ_ACT("DELETE from RECAP_CREE_UNITE");
                this._connexion.doREQ_ACT("DELETE from RECAP_CREE_UNITE_RUPTURES");
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// RenseigneTableUM_TYP
        /// </summary>
        /// <param name="sNomFicUM">sNomFicUM</param>
        public bool RenseigneTableUM_TYP(string sNomFicUM)
        {
            // IMPORT_TMP is emptied before the try, so an error here propagates unchanged, and a
            // failed import leaves the table empty.
            this._connexion.doREQ_ACT("DELETE from IMPORT_TMP");
            try
            {
                DataTable oDatatable = new DataTable();
                // Called only for its side effect: RenvoiTabRef reseeds UM_REF when that table
                // does not hold its full set. The returned table is discarded.
                oDatatable = this.RenvoiTabRef();
                oDatatable.Dispose();
                try
                {
                    // Loads the file that CreaFicCvs produced under sDirLog into IMPORT_TMP.
                    this._connexion.ImporterFichier(this.OCnfCur.sDirLog + "\\" + this.UmIniFile, "IMPORT_TMP", this._type_import);
                    // Without a UM file, every imported row becomes a creation and the recap
                    // tables are emptied through TraitListeUmActuelleSAE.
                    if (sNomFicUM == string.Empty)
                    {
                        this._connexion.doREQ_ACT("UPDATE IMPORT_TMP SET " + CHAMPCMD + " = '" + VALCREMAJ + "'");
                        TraitListeUmActuelleSAE();
                    }

                    // Rows of this authorisation type lose their effect date, which lets the next
                    // update turn their MAJ into CRE. A datEffet that is still NULL does not match
                    // = '' here; NULLs become '' only later, and only in the UM-file branch.
                    this._connexion.doREQ_ACT("update IMPORT_TMP set datEffet = '' where " + CHAMPTYPAUT + " = '903000' ");
                    this._connexion.doREQ_ACT("update IMPORT_TMP set cmd = '" + VALCREMAJ + "' where " + CHAMPDATEFF + " = '' and cmd = '" + VALMODMAJ + "' ");

                    if (sNomFicUM != string.Empty)
                    {
                        // A CRE row becomes MAJ when its key already exists in UNITE. The key
                        // joins five columns with '-': finess 123456789, mode 1, UM 01CHAM, year
                        // 2023 and period 12 give 123456789-1-01CHAM-2023-12.
                        this._connexion.doREQ_ACT("update IMPORT_TMP set cmd = '" + VALMODMAJ + "' where " + CHAMPCMD + " = '" + VALCREMAJ + "' and "
        + CHAMPFINESS + " || '-' || " + CHAMPMODHOSP + " || '-' || " + CHAMPUM + " || '-' || " + CHAMPAND + " || '-' || " + CHAMPPERIODE + " IN (SELECT "
        + CHAMPFINESS + " || '-' || " + CHAMPMODHOSP + " || '-' || " + CHAMPUM + " || '-' || " + CHAMPAND + " || '-' || " + CHAMPPERIODE + " FROM UNITE) ");

                        // Appends one row per imported row, holding year, finess, mode, period and
                        // realise. IMPORT_TMP_PER is not cleared first.
                        this._connexion.doREQ_ACT(
                        "INSERT INTO IMPORT_TMP_PER " +
                        " select " +
                        " annee as ANNEE, " +
                        " finess as NUM_FINESS_GEO, " +
                        " modeHospit as MODE_HOSPIT, " +
                        " periode as PERIODE, " +
                        " realise as REALISE " +
                        " from IMPORT_TMP");

                        this._connexion.doREQ_ACT("DELETE from RECAP_NONSAISIE_UM");
                        this._connexion.doREQ_ACT("DELETE from RECAP_NONSAISIE_UNITE");
                        // Empty strings replace NULLs so that the later = '' and NOT IN
                        // comparisons and the string reads treat missing values alike.
                        this._connexion.doREQ_ACT("UPDATE IMPORT_TMP SET realise = '' WHERE realise IS NULL");
                        this._connexion.doREQ_ACT("UPDATE IMPORT_TMP SET datEffet = '' WHERE datEffet IS NULL");
                        this._connexion.doREQ_ACT("DELETE from RECAP_MODIFIEE_UNITE_RUPTURES");
                        this._connexion.doREQ_ACT("DELETE from RECAP_CREE_UNITE");
                        this._connexion.doREQ_ACT("UPDATE IMPORT_TMP SET modeHospit = '' WHERE modeHospit IS NULL");
                        this._connexion.doREQ_ACT("UPDATE IMPORT_TMP SET typAutorisation = '' WHERE typAutorisation IS NULL");
                    }
                    return true;
                }
                catch
                {
                    // Any failure in the import or in the updates is reported under this single
                    // message; the original exception is not attached.
                    throw new OException("probleme de détection UM");
                }
            }
            catch (Exception ex)
            {
                // Rethrows, so the method never returns false: callers get either true or an
                // exception.
                throw ex;
            }
        }

        /// <summary>
        /// CreaTableInter
        /// </summary>
        public void CreaTableInter()
        {
            // Only delegates to CalcEffPercentRum.
            this.CalcEffPercentRum();
        }

        /// <summary>
        /// CalcEffPercentRum
        /// </summary>
        public void CalcEffPercentRum()
        {
            // Same steps as RenseigneTableTAB_EFFRUM, but the rows go to the LISTERUM table of the
            // FCT_SERVICES database: snapshot tabtempcr, empty both tables, then one escaped
            // INSERT per row.
            DataTable oDtGrid = new DataTable();

            oDtGrid = this._connexion.doREQ_SEL_DT("Select * from " + TABTEMPCR, "dtTabTempCr");
            this._connexion.doREQ_ACT("Delete from TAB_EFFRUM");
            this._connexion.doREQ_ACT("Delete from FCT_SERVICES.dbo.LISTERUM");

            for (int iParc = 0; iParc < oDtGrid.Rows.Count; iParc++)
            {
                this._connexion.doREQ_ACT("INSERT INTO FCT_SERVICES.dbo.LISTERUM (" +
                    "NUM_FINESS_GEO, " +
                    "MODE_HOSPIT, " +
                    "ANNEE_UM, " +
                    "PERIODE_UM, " +
                    "CODE_UM, " +
                    "LIBELLE_UM" +
                    ")" +
                    " VALUES ('"
                    + EscapeSql(oDtGrid.Rows[iParc]["finess"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["modeHospit"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["annee"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["periode"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["um"].ToString())
                    + "','"
                    + EscapeSql(oDtGrid.Rows[iParc]["typAutorisation"].ToString())
                    + "')"
                    );
            }
            oDtGrid.Dispose();
        }

        /// <summary>
        /// RenvoiDateInversee
        /// </summary>
        /// <param name="sDate">sDate</param>
        /// <returns>string</returns>
        private string RenvoiDateInversee(string sDate)
        {
            // Turns yyyymmdd into ddmmyyyy, so 20230305 gives 05032023. Input shorter than eight
            // characters makes Substring throw ArgumentOutOfRangeException.
            return sDate.Substring(6, 2) + sDate.Substring(4, 2) + sDate.Substring(0, 4);
        }
        /// <summary>
        /// VerifTabValid
        /// </summary>
        /// <param name="sNomTab">sNomTab</param>
        /// <param name="nbOK">nbOK</param>
        public bool VerifTabValid(string sNomTab, ref int nbOK)
        {
            // nbOK receives the row count whatever the result, so the recap reports how many rows
            // are left in the given table.
            DataTable oDtGrid = this._connexion.doREQ_SEL_DT("Select * from " + sNomTab, "dtTabValide");
            nbOK = oDtGrid.Rows.Count;
            if (oDtGrid.Rows.Count > 0)
            {
                oDtGrid.Dispose();
                return true;
            }
            oDtGrid.Dispose();
            return false;
        }

        /// <summary>
        /// TraitImportUm
        /// </summary>
        /// <param name="sDirLog">sDirLog</param>
        /// <param name="sNomTtLog">sNomTtLog</param>
        public bool TraitImportUm(string sDirLog, string sNomTtLog)
        {
            // nbKO is passed by reference to all five checks and adds up their rejections, so a
            // row rejected by two checks counts twice.
            int nbOK = 0;
            int nbKO = 0;

            bool bRetour = true;

            string sFicLogImport = sDirLog + "\\" + sNomTtLog + ".log";
            // Each later check except VerifTypImport reloads IMPORT_TMP_TAB_VALIDE from IMPORT_TMP
            // before it works. The rows counted at the end are therefore those left by VerifDoub
            // and by the delete that follows.
            this.IniTableWks("INSERT INTO IMPORT_TMP_TAB_VALIDE " +
                "SELECT * FROM IMPORT_TMP");

            // sNomTtLog must split on '.' into at least two parts, with a numeric second part.
            // VerifNbLitsImport and VerifDateImport convert it with Convert.ToInt32 and throw
            // otherwise. For 123456789.2023.12 the limit year is 2023.
            this.VerifTypImport(sFicLogImport, ref nbKO);
            this.VerifModHosp(sFicLogImport, ref nbKO);
            this.VerifNbLitsImport(sFicLogImport, sNomTtLog, ref nbKO);
            this.VerifDateImport(sFicLogImport, sNomTtLog, ref nbKO);
            this.VerifDoub(sFicLogImport, ref nbKO);
            // Drops from the valid table the rows of type 933000 whose finess and year-period also
            // appear on CRE rows of IMPORT_TMP. The year-period is compared as annee and periode
            // joined, for example 202312.
            this._connexion.doREQ_ACT("DELETE FROM IMPORT_TMP_TAB_VALIDE WHERE finess in (SELECT distinct finess FROM IMPORT_TMP WHERE annee||periode = (SELECT DISTINCT annee||periode FROM IMPORT_TMP WHERE cmd = 'CRE'))  and annee||periode in (SELECT DISTINCT annee||periode FROM IMPORT_TMP WHERE cmd = 'CRE') and typAutorisation = 933000");
            this._connexion.doREQ_ACT("insert into IMPORT_TMP_PER select annee , finess , modeHospit , periode , realise from IMPORT_TMP");

            // The import counts as successful when at least one row is still valid. The recap file
            // is written either way.
            bRetour = this.VerifTabValid(TBLIMPORTTABVALIDE, ref nbOK);
            this.EcritRecapImport(nbOK, nbKO);
            return bRetour;
        }

        /// <summary>
        /// EcritRecapImport
        /// </summary>
        /// <param name="nbOK">nbOK</param>
        /// <param name="nbKO">nbKO</param>
        private void EcritRecapImport(int nbOK, int nbKO)
        {
            // Overwrites recapImport.txt under sDirWks on every run. The ###,##0 format groups
            // thousands with the current culture's separator, so 12345 prints as 12,345 or as 12
            // 345.
            StreamWriter oFicRecap = new StreamWriter(this.OCnfCur.sDirWks + "\\recapImport.txt", false, Encoding.Default);
            oFicRecap.WriteLine("------------------------------------------------------------");
            oFicRecap.WriteLine("     Recap UM     ");
            oFicRecap.WriteLine("------------------------------------------------------------");
            oFicRecap.WriteLine();
            oFicRecap.WriteLine("Nombre Enregistrement conformes : {0}", nbOK.ToString("###,##0"));
            oFicRecap.WriteLine("Nombre Enregistrement non conformes : {0}", nbKO.ToString("###,##0"));
            oFicRecap.WriteLine("------------------------------------------------------------");
            oFicRecap.Close();
        }

        /// <summary>
        /// IniTableWks
        /// </summary>
        /// <param name="sReqInsert">sReqInsert</param>
        public void IniTableWks(string sReqInsert)
        {
            // Every caller passes the same INSERT from IMPORT_TMP, so each call resets the valid
            // table to a full copy of the import.
            this._connexion.doREQ_ACT(@"DELETE FROM IMPORT_TMP_TAB_VALIDE");
            this._connexion.doREQ_ACT(sReqInsert);
        }

        /// <summary>
        /// InitLogImportUm
        /// </summary>
        /// <param name="sDirLog">sDirLog</param>
        /// <param name="sNomTtLog">sNomTtLog</param>
        public void InitLogImportUm(string sDirLog, string sNomTtLog)
        {
            // Overwrites <sNomTtLog>.log with a copy of main_AGRAF.log. The Verif methods open the
            // same file in append mode, so their sections follow this copy when this method runs
            // first.
            StreamWriter oFicLogImport = new StreamWriter(sDirLog + "\\" + sNomTtLog + ".log", false, Encoding.Default);
            StreamReader oFicLogImportOrigine = new StreamReader(sDirLog + "\\" + @"main_AGRAF.log", Encoding.Default);
            string sLigneLu = string.Empty;
            while ((sLigneLu = oFicLogImportOrigine.ReadLine()) != null)
            {
                oFicLogImport.WriteLine("{0}", sLigneLu);
            }
            oFicLogImport.Close();
            oFicLogImportOrigine.Close();
        }
        /// <summary>
        /// VerifTypImport
        /// </summary>
        /// <param name="sFicLogImport">sFicLogImport</param>
        /// <param name="nbKO">nbKO</param>
        public void VerifTypImport(string sFicLogImport, ref int nbKO)
        {
            // Appends a section listing the rows whose typAutorisation is not a REF_TYP_UM key.
            // The four keys excluded in the subquery count as unknown, so rows carrying them are
            // listed as well. Each listed row is logged with code 0291 and counted, but nothing is
            // deleted from the valid table here.
            StreamWriter oFicLogImport = new StreamWriter(sFicLogImport, true, Encoding.Default);
            oFicLogImport.WriteLine("------------------------------------------------------------");
            oFicLogImport.WriteLine("** Contrôle des types autorisation");
            oFicLogImport.WriteLine("------------------------------------------------------------");
            oFicLogImport.WriteLine("Liste des enregistrements rejetés :");
            oFicLogImport.WriteLine();

            DataTable oDtRefTyp = new DataTable();
            oDtRefTyp = this.RenvoiTabRef();
            DataTable oDataGrd = this._connexion.doREQ_SEL_DT(" SELECT * FROM IMPORT_TMP_TAB_VALIDE " +
                " WHERE typAutorisation NOT IN (SELECT DISTINCT cle FROM REF_TYP_UM WHERE cle<>'903000' AND cle<>'906300' AND cle<>'933000' AND cle<>'934000') " +
                 " ORDER BY UM, finess, datEffet", VUETYPIMPORT);

            foreach (DataRow oDataRow in oDataGrd.Rows)
            {
                oFicLogImport.WriteLine("UM : {0} Finess : {1} Type autorisation : {2} Date effet : {3} Réalisé : {4} Cmd : {5} - CodeErreur 0291", oDataRow[CHAMPUM].ToString(), oDataRow[CHAMPFINESS].ToString(), oDataRow[CHAMPTYPAUT].ToString(), oDataRow[CHAMPDATEFF].ToString(), oDataRow["realise"].ToString(), oDataRow[CHAMPCMD].ToString());
                nbKO = nbKO + 1;
            }
            oDataGrd.Dispose();
            oFicLogImport.WriteLine();
            oFicLogImport.WriteLine();
            oFicLogImport.Close();
        }
        /// <summary>
        /// VerifModHosp
        /// </summary>
        /// <param name="sFicLogImport">sFicLogImport</param>
        /// <param name="nbKO">nbKO</param>
        public void VerifModHosp(string sFicLogImport, ref int nbKO)
        {
            // The accepted modes are the six literals 1, 3, 4, 5, J and P. The valid table is
            // reloaded and the other modes are deleted from it. The rejected rows are then read
            // from IMPORT_TMP, so the log shows every import row with such a mode.
            StreamWriter oFicLogImport = new StreamWriter(sFicLogImport, true, Encoding.Default);
            this.IniTableWks("INSERT INTO IMPORT_TMP_TAB_VALIDE " +
                "SELECT * FROM IMPORT_TMP");
            // A NULL modeHospit makes NOT IN unknown, so that row is neither deleted nor logged.
            // RenseigneTableUM_TYP turns NULLs into '' only when a UM file is given.
            this._connexion.doREQ_ACT(" DELETE FROM IMPORT_TMP_TAB_VALIDE " +
                " WHERE " +
                " modeHospit NOT IN ('1','3','4','5','J','P')");
            DataTable oDataGrd = this._connexion.doREQ_SEL_DT(" SELECT * FROM IMPORT_TMP " +
                " WHERE modeHospit NOT IN ('1','3','4','5','J','P')" +
                " ORDER BY annee, periode,  UM, finess", VUETYPIMPORT);

            foreach (DataRow oDataRow in oDataGrd.Rows)
            {
                oFicLogImport.WriteLine("UM : {0} Finess : {1} Type autorisation : {2} Date effet : {3} Réalisé : {4} Cmd : {5} - Enregistrement non conforme", oDataRow[CHAMPUM].ToString(), oDataRow[CHAMPFINESS].ToString(), oDataRow[CHAMPTYPAUT].ToString(), oDataRow[CHAMPDATEFF].ToString(), oDataRow["realise"].ToString(), oDataRow[CHAMPCMD].ToString());
                nbKO = nbKO + 1;
            }
            oDataGrd.Dispose();
            oFicLogImport.Close();
        }
        /// <summary>
        /// VerifNbLitsImport
        /// </summary>
        /// <param name="sFicLogImport">sFicLogImport</param>
        /// <param name="sParam">sParam</param>
        /// <param name="nbKO">nbKO</param>
        public void VerifNbLitsImport(string sFicLogImport, string sParam, ref int nbKO)
        {
            StreamWriter oFicLogImport = new StreamWriter(sFicLogImport, true, Encoding.Default);
            // The second dot-separated part of sParam is converted here; a missing or non-numeric
            // part throws before any row is read.
            string[] sTbDateFichierUM = sParam.Split('.');
            int iDateFichierUM = Convert.ToInt32(sTbDateFichierUM[1]);
            this.IniTableWks("INSERT INTO IMPORT_TMP_TAB_VALIDE " +
                "SELECT * FROM IMPORT_TMP");
            // The loop walks a snapshot, so deletes made inside it do not change which rows are
            // visited.
            DataTable oDataGrd = this._connexion.doREQ_SEL_DT(" SELECT * FROM IMPORT_TMP_TAB_VALIDE" +
                " ORDER BY annee, periode,  UM, finess", VUETYPIMPORT);
            for (int iCtrLit = 0; iCtrLit < oDataGrd.Rows.Count; iCtrLit++)
            {
                DataRow oDataRow = oDataGrd.Rows[iCtrLit];
                // realise passes when it is blank or a whole number above zero. '' and ' 12 '
                // pass; '0', '-3' and '1.5' fail, because IsNumericValid goes through
                // Convert.ToInt32.
                if (!(oDataRow["realise"].ToString().Trim() == string.Empty || this.IsNumericValid(oDataRow["realise"].ToString().Trim())))
                {
                    oFicLogImport.WriteLine("UM : {0} Finess : {1} Type autorisation : {2} Date effet : {3} Réalisé : {4} Cmd : {5} - Enregistrement non conforme", oDataRow[CHAMPUM].ToString(), oDataRow[CHAMPFINESS].ToString(), oDataRow[CHAMPTYPAUT].ToString(), oDataRow[CHAMPDATEFF].ToString(), oDataRow["realise"].ToString(), oDataRow[CHAMPCMD].ToString());
                    nbKO = nbKO + 1;
                    // The delete matches on UM, realise, type and effect date, so every row
                    // sharing those four values leaves the valid table, not only the row that was
                    // logged.
                    this._connexion.doREQ_ACT("DELETE FROM IMPORT_TMP_TAB_VALIDE " +
                        " WHERE " +
                        "UM = '" + EscapeSql(oDataRow[CHAMPUM].ToString()) +
                        "' and realise = '" + EscapeSql(oDataRow["realise"].ToString()) +
                        "' and typAutorisation = '" + EscapeSql(oDataRow[CHAMPTYPAUT].ToString()) +
                        "' and datEffet = '" + EscapeSql(oDataRow[CHAMPDATEFF].ToString()) +
                        "'");
                }
            }
            oDataGrd.Dispose();
            oFicLogImport.Close();
        }

        /// <summary>
        /// VerifDateImport
        /// </summary>
        /// <param name="sFicLogImport">sFicLogImport</param>
        /// <param name="sParam">sParam</param>
        /// <param name="nbKO">nbKO</param>
        public void VerifDateImport(string sFicLogImport, string sParam, ref int nbKO)
        {
            StreamWriter oFicLogImport = new StreamWriter(sFicLogImport, true, Encoding.Default);
            string[] sTbDateFichierUM = sParam.Split('.');
            int iDateFichierUM = Convert.ToInt32(sTbDateFichierUM[1]);
            this.IniTableWks("INSERT INTO IMPORT_TMP_TAB_VALIDE " +
                "SELECT * FROM IMPORT_TMP");
            // Rows whose effect date is not listed in REF_DATEFFET for type 902000 are removed
            // first, with no log line and no KO count. Only the remaining rows are date-checked
            // below.
            this._connexion.doREQ_ACT(" DELETE FROM IMPORT_TMP_TAB_VALIDE " +
                " WHERE " +
                " datEffet NOT IN (SELECT datEffet FROM REF_DATEFFET WHERE typAutorisation = '902000')");
            DataTable oDataGrd = this._connexion.doREQ_SEL_DT(" SELECT * FROM IMPORT_TMP_TAB_VALIDE" +
                " ORDER BY annee, periode,  UM, finess", VUETYPIMPORT);
            for (int iCtrDat = 0; iCtrDat < oDataGrd.Rows.Count; iCtrDat++)
            {
                DataRow oDataRow = oDataGrd.Rows[iCtrDat];
                // The || short-circuits, so Substring(4, 4) runs only on an eight-character value
                // that IsDateCorrect accepted. With file year 2023, 01012024 is rejected, 31122023
                // is kept and 31022023 fails IsDateCorrect.
                if (this.IsDateCorrect(oDataRow[CHAMPDATEFF].ToString()) == false || Convert.ToInt32(oDataRow[CHAMPDATEFF].ToString().Substring(4, 4)) > iDateFichierUM)
                {
                    oFicLogImport.WriteLine("UM : {0} Finess : {1} Type autorisation : {2} Date effet : {3} Réalisé : {4} Cmd : {5} - Enregistrement non conforme", oDataRow[CHAMPUM].ToString(), oDataRow[CHAMPFINESS].ToString(), oDataRow[CHAMPTYPAUT].ToString(), oDataRow[CHAMPDATEFF].ToString(), oDataRow["realise"].ToString(), oDataRow[CHAMPCMD].ToString());
                    nbKO = nbKO + 1;
                    this._connexion.doREQ_ACT("DELETE FROM IMPORT_TMP_TAB_VALIDE " +
                                          " WHERE " +
                                          "UM = '" + EscapeSql(oDataRow[CHAMPUM].ToString()) +
                                          "' and realise = '" + EscapeSql(oDataRow["realise"].ToString()) +
                                          "' and typAutorisation = '" + EscapeSql(oDataRow[CHAMPTYPAUT].ToString()) +
                                          "' and datEffet = '" + EscapeSql(oDataRow[CHAMPDATEFF].ToString()) +
                                          "'");
                }
            }
            oDataGrd.Dispose();
            oFicLogImport.Close();
        }
        /// <summary>
        /// VerifDoub
        /// </summary>
        /// <param name="sFicLogImport">sFicLogImport</param>
        /// <param name="nbKO">nbKO</param>
        public void VerifDoub(string sFicLogImport, ref int nbKO)
        {
            StreamWriter oFicLogImport = new StreamWriter(sFicLogImport, true, Encoding.Default);
            // Duplicates are judged on UM, year and effect date against the live valid table,
            // while the outer loop walks a snapshot taken once.
            this.IniTableWks("INSERT INTO IMPORT_TMP_TAB_VALIDE " +
                "SELECT * FROM IMPORT_TMP");
            DataTable oDtGrid = this._connexion.doREQ_SEL_DT("SELECT  *  FROM IMPORT_TMP_TAB_VALIDE" +
                " ORDER BY " + CHAMPAND + ", " + CHAMPPERIODE + ",  " + CHAMPUM + "," + CHAMPFINESS + "," + CHAMPDATEFF, VUETYPIMPORT);
            for (int iCpt = 0; iCpt < oDtGrid.Rows.Count; iCpt++)
            {
                DataRow oDataRow = oDtGrid.Rows[iCpt];
                DataTable oDtDoublon = this._connexion.doREQ_SEL_DT("SELECT  *  FROM IMPORT_TMP_TAB_VALIDE" +
                " WHERE um = '" + EscapeSql(oDataRow[CHAMPUM].ToString()) +
                "' and annee = '" + EscapeSql(oDataRow["annee"].ToString()) +
                "' and datEffet = '" + EscapeSql(oDataRow[CHAMPDATEFF].ToString()) +
                "'", VUETYPIMPORT);
                // The row itself is one of the matches: more than one is a duplicate.
                if (oDtDoublon.Rows.Count > 1)
                {
                    oFicLogImport.WriteLine("UM : {0} Finess : {1} Type autorisation : {2} Date effet : {3} Réalisé : {4} Cmd : {5} - Enregistrement non conforme", oDataRow[CHAMPUM].ToString(), oDataRow[CHAMPFINESS].ToString(), oDataRow[CHAMPTYPAUT].ToString(), oDataRow[CHAMPDATEFF].ToString(), oDataRow["realise"].ToString(), oDataRow[CHAMPCMD].ToString());
                    nbKO = nbKO + 1;
                    // This delete keys on UM, type and effect date rather than on the match key,
                    // which changes what later iterations see. Take rows A and B sharing UM, year
                    // and date. Visiting A finds 2 matches, logs A and deletes it; B is deleted
                    // too if it has A's type. Otherwise B later finds 1 match and stays. Either
                    // way only A is logged and counted.
                    this._connexion.doREQ_ACT("DELETE FROM IMPORT_TMP_TAB_VALIDE " +
                                          " WHERE " +
                                          "UM = '" + EscapeSql(oDataRow[CHAMPUM].ToString()) +
                                          "' and typAutorisation = '" + EscapeSql(oDataRow[CHAMPTYPAUT].ToString()) +
                                          "' and datEffet = '" + EscapeSql(oDataRow[CHAMPDATEFF].ToString()) +
                                          "'");
                }
                oDtDoublon.Dispose();
            }
            oDtGrid.Dispose();
            oFicLogImport.Close();
        }
        /// <summary>
        /// CreaTabDef
        /// </summary>
        /// <param name="sTableIni">sTableIni</param>
        public void CreaTabDef(string sTableIni)
        {
            // TBLIMPORTUM names IMPORT_TMP, so both deletes empty the same table. It is then
            // refilled from the valid table with the rows of the current finess whose UM appears
            // in sTableIni. That table name is inserted unquoted and must name a table with a um
            // column.
            this._connexion.doREQ_ACT(@"DELETE FROM IMPORT_TMP ");
            this._connexion.doREQ_ACT(@"DELETE FROM " + TBLIMPORTUM);
            this._connexion.doREQ_ACT(string.Format("INSERT INTO " + TBLIMPORTUM + " Select * from " + TBLIMPORTTABVALIDE + " where " + CHAMPFINESS + " in ('{0}') and " + CHAMPUM + " in (Select " + CHAMPUM + " from {1})", EscapeSql(this._finess), sTableIni));
        }
        /// <summary>
        /// CreaDtGridEnrgt
        /// </summary>
        /// <param name="sMode">sMode</param>
        public void CreaDtGridEnrgt(string sMode)
        {
            // CRE loads IMPORT_TMP through RecupDtGridEnrgtMOD. MAJ loads UM_REF rows plus one
            // blank row per reference UM through RecupDtGridEnrgtMAJ. Both pass through
            // ModifTabDateMod, which turns ddmmyyyy into dd/mm/yyyy before the insert.
            DataTable oDtGridEnrgtCur = new DataTable();
            try
            {
                // The grid tables are emptied first. Any other sMode value, or any failure
                // swallowed by the empty catch, therefore leaves them empty with nothing inserted.
                this.VideTablesGrid();
                switch (sMode)
                {
                    case VALCREMAJ:
                        {
                            oDtGridEnrgtCur = this.ModifTabDateMod(this.RecupDtGridEnrgtMOD());
                            break;
                        }
                    case VALMODMAJ:
                        {
                            oDtGridEnrgtCur = this.ModifTabDateMod(this.RecupDtGridEnrgtMAJ());
                            break;
                        }
                }
            }
            catch
            {
            }

            try
            {
                // A NullReferenceException from the insert is ignored. The finally disposes the
                // table in every case.
                this.InsereLignesGrid(oDtGridEnrgtCur);
            }
            catch (System.NullReferenceException)
            {
            }
            finally
            {
                oDtGridEnrgtCur.Dispose();
            }
        }

        /// <summary>
        /// VideTablesGrid
        /// </summary>
        private void VideTablesGrid()
        {
            this._connexion.doREQ_ACT("DELETE FROM " + TBLGRIDENERGT);
            this._connexion.doREQ_ACT("DELETE FROM " + TBLGRIDENERGTMOD);
        }

        /// <summary>
        /// InsereLignesGrid
        /// </summary>
        /// <param name="oDtGridEnrgtCur">oDtGridEnrgtCur</param>
        private void InsereLignesGrid(DataTable oDtGridEnrgtCur)
        {
            // One INSERT per row, with each value quoted by EscapeSql. The source table must have
            // um, modeHospit, realise, datEffet, finess and cmd columns, or the indexer throws.
            for (int iCtrCreGrd = 0; iCtrCreGrd < oDtGridEnrgtCur.Rows.Count; iCtrCreGrd++)
            {
                this._connexion.doREQ_ACT(" INSERT INTO " + TBLGRIDENERGT +
                    " (" + CHAMPUM + ", " + CHAMPMODHOSP + ", realise, " + CHAMPDATEFF + ", " + CHAMPFINESS + ", " + CHAMPCMD +
                    ")" +
                    " VALUES ('" + EscapeSql(oDtGridEnrgtCur.Rows[iCtrCreGrd][CHAMPUM].ToString()) +
                    "' , '" + EscapeSql(oDtGridEnrgtCur.Rows[iCtrCreGrd][CHAMPMODHOSP].ToString()) +
                    "' , '" + EscapeSql(oDtGridEnrgtCur.Rows[iCtrCreGrd]["realise"].ToString()) +
                    "' , '" + EscapeSql(oDtGridEnrgtCur.Rows[iCtrCreGrd][CHAMPDATEFF].ToString()) +
                    "' , '" + EscapeSql(oDtGridEnrgtCur.Rows[iCtrCreGrd][CHAMPFINESS].ToString()) +
                    "' , '" + EscapeSql(oDtGridEnrgtCur.Rows[iCtrCreGrd][CHAMPCMD].ToString()) +
                    "')");
            }
        }

        /// <summary>
        /// RecupDtGridEnrgtFIC
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RecupDtGridEnrgtFIC()
        {
            DataTable oDtGrid;

            // RecupTabFinFic gives null when its select throws. This wrapper turns that into an
            // empty table so callers can loop over it without a null test.
            oDtGrid = this.RecupTabFinFic();
            if (oDtGrid == null)
            {
                return new DataTable();
            }
            return oDtGrid;
        }

        /// <summary>
        /// RecupTabFinFic
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RecupTabFinFic()
        {
            // Reads IMPORT_TMP through TBLIMPORTUM. A failing query gives null rather than an
            // exception.
            DataTable oDtRecup = new DataTable();
            try
            {
                oDtRecup = this._connexion.doREQ_SEL_DT("Select * from " + TBLIMPORTUM, "dtTblImportUM");
            }
            catch
            {
                oDtRecup.Dispose();
                return null;
            }
            return oDtRecup;
        }
        /// <summary>
        /// RecupTabFin
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RecupTabFin()
        {

            // Same query and null-on-failure rule as RecupTabFinFic. RecupDtGridEnrgtMOD returns
            // its result, and RecupDtGridEnrgtMAJ uses it as a readability test before calling
            // CreaTabDef.
            DataTable oDtRecup = new DataTable();
            try
            {
                oDtRecup = this._connexion.doREQ_SEL_DT("Select * from " + TBLIMPORTUM, "dtTblImportUM");
            }
            catch
            {
                oDtRecup.Dispose();
                return null;
            }
            return oDtRecup;
        }

        /// <summary>
        /// RecupDtGridEnrgtMAJ
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RecupDtGridEnrgtMAJ()
        {
            DataTable oDtGridEnrgt = new DataTable();

            DataTable oDtGridImport = new DataTable();
            // RenvoiTabImport reads UM_REF, not IMPORT_TMP, and gives null when that select
            // throws. The else branch runs only in that case: if IMPORT_TMP is readable, it
            // rebuilds IMPORT_TMP through CreaTabDef and then reads UM_REF again.
            oDtGridImport = this.RenvoiTabImport();
            if (oDtGridImport != null)
            {
                oDtGridEnrgt = oDtGridImport;
                oDtGridImport.Dispose();
            }
            else if (this.RecupTabFin() != null)
            {
                this.CreaTabDef(TBLUMREFERENCE);
                if (this.RenvoiTabImport() != null)
                {
                    oDtGridEnrgt = this.RenvoiTabImport();
                }
            }

            DataTable oDtGridUM = new DataTable();
            oDtGridUM = this._connexion.doREQ_SEL_DT("Select " + CHAMPUM + " from " + TBLUMREFERENCE, "dtGridUM");
            // Appends one blank row per UM_REF code, with datEffet set to 0101 followed by sAnnee.
            // Year 2023 gives 01012023, which ModifTabDateMod then shows as 01/01/2023. The target
            // table must hold finess, modeHospit, realise, datEffet and cmd columns; otherwise the
            // assignment throws and the catch in CreaDtGridEnrgt absorbs it.
            for (int iGridUM = 0; iGridUM < oDtGridUM.Rows.Count; iGridUM++)
            {
                DataRow oRowGrid = oDtGridEnrgt.NewRow();
                oRowGrid[CHAMPUM] = oDtGridUM.Rows[iGridUM][CHAMPUM].ToString();
                oRowGrid[CHAMPFINESS] = string.Empty;
                oRowGrid[CHAMPMODHOSP] = string.Empty;
                oRowGrid["realise"] = string.Empty;
                oRowGrid[CHAMPDATEFF] = "0101" + this.sAnnee;
                oRowGrid[CHAMPCMD] = string.Empty;
                oDtGridEnrgt.Rows.Add(oRowGrid);
            }
            oDtGridUM.Dispose();
            return oDtGridEnrgt;
        }

        /// <summary>
        /// RecupDtGridEnrgtMOD
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RecupDtGridEnrgtMOD()
        {
            // CRE mode shows the imported rows as they stand in IMPORT_TMP, or null when the read
            // fails.
            return this.RecupTabFin();
        }

        /// <summary>
        /// ModifTabDateMod
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        /// <returns>DataTable</returns>
        public DataTable ModifTabDateMod(DataTable dtEntree)
        {
            // Rewrites datEffet in place: 05032023 becomes 05/03/2023 and a blank value becomes
            // empty. A value that RenvoiDate10 cannot read, such as 31022023 or 5032023, also
            // becomes empty. The same table object is returned.
            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                DataRow cCurrDtRow = dtEntree.Rows[i];
                if (cCurrDtRow[CHAMPDATEFF].ToString().Trim() != string.Empty)
                {
                    cCurrDtRow[CHAMPDATEFF] = RenvoiDate10(cCurrDtRow[CHAMPDATEFF].ToString().Trim());
                }
                else
                {
                    cCurrDtRow[CHAMPDATEFF] = string.Empty;
                }
            }
            return dtEntree;
        }
        /// <summary>
        /// IsDateCorrect
        /// </summary>
        /// <param name="sDateDonnee">sDateDonnee</param>
        /// <returns>bool</returns>
        public bool IsDateCorrect(string sDateDonnee)
        {
            // Only ddmmyyyy of exactly eight characters forming a real calendar date is accepted.
            // 29022024 is true; 29022023 is false because the DateTime constructor throws; 5032023
            // is false on length. A null string throws on Length inside the try and gives false.
            try
            {
                if (sDateDonnee.Length == 8)
                {
                    DateTime dtDateCurr = new DateTime(Convert.ToInt32(sDateDonnee.Substring(4, 4)), Convert.ToInt32(sDateDonnee.Substring(2, 2)), Convert.ToInt32(sDateDonnee.Substring(0, 2)));
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Converts ddmmyyyy to dd/mm/yyyy through a DateTime, so only real dates pass: 05032023
        /// gives 05/03/2023. A wrong length or an impossible date gives an empty string, never an
        /// exception.
        /// </summary>
        public string RenvoiDate10(string sDateDonnee)
        {
            string sDate10;
            try
            {
                if (sDateDonnee.Length == 8)
                {
                    DateTime dtDateCurr = new DateTime(Convert.ToInt32(sDateDonnee.Substring(4, 4)), Convert.ToInt32(sDateDonnee.Substring(2, 2)), Convert.ToInt32(sDateDonnee.Substring(0, 2)));
                    sDate10 = dtDateCurr.Day.ToString("00") + "/" + dtDateCurr.Month.ToString("00") + "/" + dtDateCurr.Year.ToString("0000");
                }
                else
                {
                    sDate10 = string.Empty;
                }
            }
            catch
            {
                sDate10 = string.Empty;
            }
            return sDate10;
        }
        /// <summary>
        /// Parses ddmmyyyy into a DateTime, so 05032023 gives 5 March 2023. A wrong length or an
        /// impossible date returns default(DateTime), 1 January 0001, which RenvoiVeilleDate cannot
        /// move back a day.
        /// </summary>
        public DateTime RenvoiDateTime(string sDateDonnee8)
        {
            try
            {
                if (sDateDonnee8.Length == 8)
                {
                    string[] sTbDateSej = new string[3];
                    sTbDateSej[0] = sDateDonnee8.Substring(0, 2);
                    sTbDateSej[1] = sDateDonnee8.Substring(2, 2);
                    sTbDateSej[2] = sDateDonnee8.Substring(4, 4);
                    return new DateTime(Convert.ToInt32(sTbDateSej[2]), Convert.ToInt32(sTbDateSej[1]), Convert.ToInt32(sTbDateSej[0]));
                }
                else
                {
                    return new DateTime();
                }
            }
            catch
            {
                return new DateTime();
            }
        }


        /// <summary>
        /// Accepts a ddmmyyyy date whose year does not exceed the year part of GetTtFileName. With
        /// 2023 there, 31122023 passes and 01012024 is refused with a message box. A year part that
        /// is not a number makes Convert.ToInt32 throw before any check.
        /// </summary>
        public bool ValidDate(string sDate)
        {
            EtapTrait o_etapTra = new EtapTrait();
            string sNomTtFic = this.GetTtFileName();
            string[] sTtDec;
            sTtDec = sNomTtFic.Split('.');
            int iDateFichierUM = Convert.ToInt32(sTtDec[1]);
            if (this.IsDateCorrect(sDate) == true && Convert.ToInt32(sDate.Substring(4, 4)) <= iDateFichierUM)
            {
                return true;
            }
            else
            {
                MessageBox.Show("La date saisie n'est pas conforme." + Environment.NewLine + "Veuillez remplir une date de format correct" + Environment.NewLine + "maximum 12 / 31/ année fichier", "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
        }
        /// <summary>
        /// IsNumeriqueNaturel
        /// </summary>
        /// <param name="sEntier">sEntier</param>
        /// <returns>bool</returns>
        public bool IsNumeriqueNaturel(string sEntier)
        {
            // Convert.ToInt32 accepts surrounding spaces and a sign. ' 7 ' and '0' are true, '-1'
            // is false, and 'abc' or values beyond Int32 are false through the catch. A null
            // string converts to 0 and is therefore true.
            try
            {
                Int32 iEntier = Convert.ToInt32(sEntier);
                if (iEntier >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the &gt; 0 rule: '0' and null are false, '5' is true. The second conversion runs
        /// only after the first test passed, so it cannot throw.
        /// </summary>
        public bool IsNumericValid(string sEntier)
        {
            if ((this.IsNumeriqueNaturel(sEntier) == true) && Convert.ToInt32(sEntier) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// ValidNumerique
        /// </summary>
        /// <param name="sValeur">sValeur</param>
        /// <returns>bool</returns>
        public bool ValidNumerique(string sValeur)
        {
            // The message box is the only report of a rejected value; callers see only false.
            if (this.IsNumericValid(sValeur) == false)
            {
                MessageBox.Show("La valeur saisie n'est pas conforme." + Environment.NewLine + "Veuillez remplir une valeur numérique > 0." + Environment.NewLine + "", "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// RenvoiTabRef
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RenvoiTabRef()
        {
            // Every call may rewrite UM_REF. Callers use the result for the um-to-typAutorisation
            // lookup in ModifTabDefLib, and RenseigneTableUM_TYP calls it before the import so
            // that UM_REF is complete.
            DataTable oDtRecup = new DataTable();
            oDtRecup = this._connexion.doREQ_SEL_DT("Select * from " + TBLUMREFERENCE, "dtTblUMRef");
            // UM_REF is cleared and reseeded whenever its row count is not the 50 rows written
            // below.
            if (oDtRecup.Rows.Count != 50)
            {
                this._connexion.doREQ_ACT("DELETE FROM " + TBLUMREFERENCE);
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01CHAM', 'Chambre particulière', '928000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01CLCH', 'Adolescents', '980000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01CLSU', '< 10ans', '971000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01DMJC', 'Aide au retour à domicile des chirurgicaux', '914000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01EATL', 'Enfants en besoin lourd ATL', '908000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01FARE', 'Adaptation d''amorçage ou Retour au domicile', '913000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01FHPT', 'Hospitalisation à domicile Pédiatrique', '932000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01GHJC', 'Autres activités acceptées en Hôpital de Jour', '916000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01GHJD', 'Pédopsychiatrie en Hôpital de Jour', '927000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01GHSR', 'Mixte bébé réactif-nourrissons surveillance respiratoire', '926000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01INFF', 'Neurologique', '919000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01INFM', 'Médicaux', '906100')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01INFN', 'Réanimation néonatale et néonatalogie', '909100')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01INFP', 'Phisique', '907100')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01INFS', 'psychique', '906200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01LDSP', 'Surveillance continue pour les sorties précoces', '909200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01LOFT', 'Adolescents Psychotiques', '921200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01LOPT', '< 12ans Psychotiques ', '922000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01LORS', ' < 6ans Risque Suicidaire', '921000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01LOSC', 'Critères compromettant sécurité autrui', '920100')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01LOSM', 'Critères compromettant sécurité autrui < 12ans', '920300')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01MEC', 'Médecine de réanimation', '907200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01MND', 'Moyen non dissocié siège', '903000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01MTDXX', 'Moyen dissocié siège', '903200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01NDA3', 'Sommeil difficile et pleurs', '919400')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01NDAI', 'Développement des âge > 1an', '924200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01NDC', 'Développement des enfants atteints de cancer', '924400')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01NIRCM', 'Objectif - ciblées surveiller des troubles du sommeil et du comportement', '919100')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01OSDGK', 'Ostéogénèse imparfaite', '901000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01PDEK', 'Prématurés en développement < 18 M corrigé', '924100')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01PPSU', 'Poste parking troubles comportement alimentaire', '912200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01RAHT', 'Service d''aide au retour à domicile après séjour hospitalier en orthopédie', '933000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01RHAH', 'Réhabilitation fonctionnelle des affections neurologiques et orthopédiques', '934000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01RHMS', 'Réhabilitation des pathologies motrices et sensorielles', '934100')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01RPNOK', 'Réhabilitation des pathologies poly handicapantes', '934200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SIFFR', 'Soignant instruit de pathologie et appareillage', '929200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SIPWVT', 'Aide amorçage retour à domicile oncologie pédiatrique', '913600')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SPO1', 'Education en lien avec parents spécifique patients APPARFT', '929000')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SPO4', 'Education spécifique patients VHC', '929400')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SPO5', 'Education spécifique patients VHB', '929500')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SPO6', 'Education spécifique patients VIH', '929600')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SPO7', 'Femmes enceintes VIH', '929700')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SPO8', 'Femmes enceintes VHC', '929800')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SPO9', 'Femmes enceintes VHB', '929900')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SRRM', 'Surveillance médicale', '918400')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SRX', 'Surveillance respiratoire', '918100')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SVAF', 'Mixte bébé réactif-nourrissons surveillance cardio-respiratoire', '927200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SVGC', 'Mixte bébé réactif-nourrissons surveillance cardio-respiratoire', '927200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SVMP', 'Surveillance prolongée pour enfants avec cardio ou respiratoire', '918200')");
                this._connexion.doREQ_ACT("REPLACE INTO " + TBLUMREFERENCE + " (um, libelle, typAutorisation ) VALUES ('01SVWD', 'Surveillance respiratoire cardio oxy dépendants', '918500')");
            }
            // The returned table is read after any reseed and sorted by typAutorisation.
            return this._connexion.doREQ_SEL_DT("SELECT * FROM " + TBLUMREFERENCE + " ORDER BY typAutorisation", "tmpUMRefDef");
        }
        /// <summary>
        /// RenvoiTabRefDistinct
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RenvoiTabRefDistinct()
        {
            // Distinct TAB_PARAM values whose meaning starts with UM, sorted. LIKE 'UM%' is a
            // prefix match.
            return this._connexion.doREQ_SEL_DT("SELECT DISTINCT value FROM TAB_PARAM  WHERE meaning like 'UM%'  ORDER BY value"
                , "tmpDist");
        }

        /// <summary>
        /// RenvoiTabRefModHosp
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RenvoiTabRefModHosp()
        {
            // IMPORT_TMP_MODHOSP is rebuilt on every call: dropped if present, then recreated with
            // Char widths 60, 3, 20 and 6. It is filled from TAB_UMHAB_IMPORT_AGRPRI joined to
            // TAB_PARAM on rubrique, leaving out value 901000.
            if (this._connexion.TableExists(TBLMODHOSP))
            {
                this._connexion.doREQ_ACT("DROP TABLE " + TBLMODHOSP);
            }
            this._connexion.doREQ_ACT("CREATE TABLE " + TBLMODHOSP + " (libelleUM Char(60), " + CHAMPMODHOSP + " Char(3),Libelle Char(20)," + CHAMPTYPAUT + " Char(6) ) ");
            // Column mapping: TAB_PARAM.meaning goes to libelleUM, TAB_PARAM.value to Libelle, and
            // typErreur to the typAutorisation column.
            this._connexion.doREQ_ACT("INSERT INTO " + TBLMODHOSP + " (libelleUM, " + CHAMPMODHOSP + ", Libelle, " + CHAMPTYPAUT + ") SELECT TAB_PARAM.meaning," + CHAMPMODHOSP + ", TAB_PARAM.value, typErreur FROM TAB_UMHAB_IMPORT_AGRPRI,TAB_PARAM WHERE TAB_UMHAB_IMPORT_AGRPRI.rubrique = TAB_PARAM.rubrique and value<>'901000' ORDER BY " + CHAMPTYPAUT + "," + CHAMPMODHOSP);
            // Rows of type 000000 get the label 'No defini', and rows without a meaning are
            // removed before the sorted read.
            this._connexion.doREQ_ACT("UPDATE " + TBLMODHOSP + " set Libelle ='No defini'  WHERE " + CHAMPTYPAUT + " = '000000'");
            this._connexion.doREQ_ACT("DELETE FROM " + TBLMODHOSP + " WHERE libelleUM IS NULL");
            return this._connexion.doREQ_SEL_DT(" select * from " + TBLMODHOSP + " order by " + CHAMPTYPAUT + "," + CHAMPMODHOSP, "dtTypeAUt");
        }
        /// <summary>
        /// RenvoiModHospAutorises
        /// </summary>
        /// <param name="_typeUM"> type autorisation (type d'UM) </param>
        /// <returns>DataTable</returns>
        public DataTable RenvoiModHospAutorises(string _typeUM)
        {
            // _typeUM is matched anywhere inside meaning, so a short value can select several
            // types. EscapeSql doubles quotes, but % and _ in the value still act as LIKE
            // wildcards.
            return this._connexion.doREQ_SEL_DT("SELECT MeaningMode, ValueMode, " + CHAMPTYPAUT + ", LibMode " +
                " FROM TAB_PARAM, TAB_UMHAB_IMPORT_AGRPRI WHERE TAB_PARAM.rubrique = TAB_UMHAB_IMPORT_AGRPRI.rubrique  AND meaning like '%" + EscapeSql(_typeUM.Trim()) + "%'  order by MeaningMode", "dtTypeUMModeHosp");
        }

        /// <summary>
        /// RenvoiTabImport
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RenvoiTabImport()
        {
            // Despite the dtTblImportUM table name, the query reads UM_REF. Null is returned when
            // the select throws.
            DataTable oDtRecup = new DataTable("dtTblImportUM");
            try
            {
                oDtRecup = this._connexion.doREQ_SEL_DT("Select * from " + TBLUMREFERENCE, "dtTblImportUM");
            }
            catch
            {
                oDtRecup.Dispose();
                return null;
            }
            return oDtRecup;
        }

        /// <summary>
        /// RenvoiUMPst
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable RenvoiUMPst()
        {
            // LIKE '%' matches every non-null UM, so this returns all UM rows that hold a value.
            return this._connexion.doREQ_SEL_DT("SELECT UM from UM Where UM LIKE '%' "
                , "dtUmPst");
        }

        /// <summary>
        /// RenvoiFicUm
        /// </summary>
        /// <param name="sNomFic">sNomFic</param>
        public string RenvoiFicUm(string sNomFic)
        {
            // Reads the format path written by AjoutConfigFmt. A read failure yields an empty
            // string, which makes CreaFicCvs return false.
            IniFile oFicConfig = new IniFile(this.OCnfCur.IniFile);
            try
            {
                return oFicConfig.IniReadValue("UM_DEF_FIC", "importUM");
            }
            catch { }
            return string.Empty;
        }
        /// <summary>
        /// RenvoiFicUmImport
        /// </summary>
        public string RenvoiFicUmImport()
        {
            // Fixed format for the UM-file conversion: sDirFmt followed by \_UM.fmt.
            return this.OCnfCur.sDirFmt + "\\_" + "UM.fmt";
        }
        /// <summary>
        /// RenvoiDate8
        /// </summary>
        /// <param name="sDateDonnee10">sDateDonnee10</param>
        /// <returns>string</returns>
        public string RenvoiDate8(string sDateDonnee10)
        {
            // Converts dd/mm/yyyy to ddmmyyyy through a DateTime: 05/03/2023 gives 05032023. Only
            // ten-character input is tried, so 5/3/2023 returns empty. 05-03-2023 splits into one
            // part, and the missing index is caught, which also gives empty.
            string[] args;
            string sSepDum = @"/";
            char[] sSep = sSepDum.ToCharArray();
            try
            {
                if (sDateDonnee10.Length == 10)
                {
                    args = sDateDonnee10.Split(sSep);
                    DateTime dtDateCurr = new DateTime(Convert.ToInt32(args[2]), Convert.ToInt32(args[1]), Convert.ToInt32(args[0]));
                    return dtDateCurr.Day.ToString("00") + dtDateCurr.Month.ToString("00") + dtDateCurr.Year.ToString("0000");
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// CreaOleDatagrid
        /// </summary>
        /// <param name="OConnCurr">OConnCurr</param>
        /// <returns>OleDbDataAdapter</returns>
        public OleDbDataAdapter CreaOleDatagrid(OleDbConnection OConnCurr)
        {
            // The connection is opened only while the commands are built and is closed again
            // before returning. DbDataAdapter opens and closes a closed connection by itself
            // during Fill and Update.
            if (OConnCurr.State == ConnectionState.Closed)
            {
                OConnCurr.Open();
            }
            OleDbDataAdapter oOdbAdapter = new OleDbDataAdapter("Select * from " + TBLGRIDENERGT, OConnCurr);

            // OLE DB binds ? placeholders by position, so the Parameters.Add order must follow the
            // column order of each statement. The sizes 4, 200, 3, 10, 9 and 1 match the widths
            // TABDEF.FMT declares for the same columns.
            OleDbCommand oOdbInsCmd = new OleDbCommand(@"INSERT INTO " + TBLGRIDENERGT + @" ( " + CHAMPUM + ", " + CHAMPMODHOSP + ", realise, " + CHAMPDATEFF + ", " + CHAMPFINESS + ", " + CHAMPCMD + @")
                                                           VALUES (?, ?, ?, ?, ?, ?)", OConnCurr);
            oOdbInsCmd.Parameters.Add("@um", OleDbType.Char, 4, CHAMPUM);
            oOdbInsCmd.Parameters.Add("@modehosp", OleDbType.Char, 200, CHAMPMODHOSP);
            oOdbInsCmd.Parameters.Add("@realise", OleDbType.Char, 3, "realise");
            oOdbInsCmd.Parameters.Add("@dateff", OleDbType.Char, 10, CHAMPDATEFF);
            oOdbInsCmd.Parameters.Add("@finess", OleDbType.Char, 9, CHAMPFINESS);
            oOdbInsCmd.Parameters.Add("@cmd", OleDbType.Char, 1, CHAMPCMD);


            OleDbCommand oOdbDelCmd = new OleDbCommand(@"DELETE FROM " + TBLGRIDENERGT + @" WHERE ID = ?", OConnCurr);
            // Delete and update find the row through the ID column of GRID_ENERGT. The source
            // column name binds the parameter to the ID value of the DataRow.
            oOdbDelCmd.Parameters.Add("@ID", OleDbType.BigInt, 5, "ID");

            OleDbCommand oOdbUpdCmd = new OleDbCommand(@"UPDATE " + TBLGRIDENERGT + @" SET " + CHAMPUM + @" = ?, " + CHAMPMODHOSP + @" = ?, realise = ?, " + CHAMPDATEFF + @" = ?, " + CHAMPFINESS + @" = ?, " + CHAMPCMD + @" = ?
                                                WHERE ID = ?", OConnCurr);
            oOdbUpdCmd.Parameters.Add("@um", OleDbType.Char, 4, CHAMPUM);
            oOdbUpdCmd.Parameters.Add("@modehosp", OleDbType.Char, 200, CHAMPMODHOSP);
            oOdbUpdCmd.Parameters.Add("@realise", OleDbType.Char, 3, "realise");
            oOdbUpdCmd.Parameters.Add("@dateff", OleDbType.Char, 10, CHAMPDATEFF);
            oOdbUpdCmd.Parameters.Add("@finess", OleDbType.Char, 9, CHAMPFINESS);
            oOdbUpdCmd.Parameters.Add("@cmd", OleDbType.Char, 1, CHAMPCMD);
            oOdbUpdCmd.Parameters.Add("@ID", OleDbType.BigInt, 5, "ID");

            oOdbAdapter.DeleteCommand = oOdbDelCmd;
            oOdbAdapter.InsertCommand = oOdbInsCmd;
            oOdbAdapter.UpdateCommand = oOdbUpdCmd;

            OConnCurr.Close();
            return oOdbAdapter;
        }
        /// <summary>
        /// RenvoiNbMemeCarDate
        /// </summary>
        /// <param name="sID">sID</param>
        /// <param name="sUMCurr">sUMCurr</param>
        /// <param name="sDatEffetCurr">sDatEffetCurr</param>
        /// <param name="sParam">sParam</param>
        /// <returns>int</returns>
        public int RenvoiNbMemeCarDate(string sID, string sUMCurr, string sDatEffetCurr, string sParam)
        {
            DataTable oDtDoublon = new DataTable();
            int iNbdoublon = 0;
            // In MAJ mode the row being edited is excluded by its ID, so saving it unchanged is
            // not a duplicate. A non-numeric sID parses to 0 and excludes only ID 0. A UM already
            // present once with the same effect date under another ID returns 1 and shows the
            // message.
            if (sParam == VALMODMAJ)
            {
                int iId = 0;
                int.TryParse(sID, out iId);
                oDtDoublon = this._connexion.doREQ_SEL_DT("SELECT  * FROM " + VUEGRIDENRGT +
                    " WHERE um = '" + EscapeSql(sUMCurr) + "' and datEffet = '" + EscapeSql(sDatEffetCurr) + "' and ID <> " + iId, "dtGridUM");
            }
            else
            {
                oDtDoublon = this._connexion.doREQ_SEL_DT("SELECT  * FROM " + VUEGRIDENRGT +
                    " WHERE um = '" + EscapeSql(sUMCurr) + "' and datEffet = '" + EscapeSql(sDatEffetCurr) + "'", "dtGridUM");
            }
            iNbdoublon = oDtDoublon.Rows.Count;
            if (iNbdoublon != 0)
            {
                MessageBox.Show("Enregistrement impossible" + Environment.NewLine + "Cette UM est déjà accompagnée d'une date d'effet identique", "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            oDtDoublon.Dispose();
            return iNbdoublon;
        }
        /// <summary>
        /// UmExhaustif
        /// </summary>
        /// <param name="oldbcCurr">oldbcCurr</param>
        /// <param name="OTrait">OTrait</param>
        /// <returns>bool</returns>
        public bool UmExhaustif(OleDbConnection oldbcCurr, TraitUM OTrait)
        {
            // Runs the grid checks in a fixed order and stops at the first failure with a message
            // box. The checks are: missing effect dates among UM_REF codes, finess format, blank
            // modes outside the TAB_PARAM list, types outside TAB_UMHAB_IMPORT_AGRPRI, and finess
            // existence in LISTEFINESS.csv. Only when every check passes are GRID_ENERGT_MOD, the
            // XML recap and the recap window produced.
            DataTable oDtVueGrid = new DataTable();
            int iNbEnregistrementsSansDate = 0;
            int iNbEnregistrements = 0;
            int iNbEnregistrementsSansModeHosp = 0;
            int iNbEnregistrementsTypes = 0;

            // Both LIKE '%' tests match every non-null code, so this reads the view rows whose um
            // exists in UM_REF.
            oDtVueGrid = this._connexion.doREQ_SEL_DT("select * from " + VUEGRIDENRGT +
                " where " + CHAMPUM + " IN (select " + CHAMPUM + " from  " + TBLUMREFERENCE + " where (" + CHAMPUM + " LIKE '%' or " + CHAMPUM + " LIKE '%' ) )"
                , "dgGridEnrgtfic");


            for (int iCtrUM = 0; iCtrUM < oDtVueGrid.Rows.Count; iCtrUM++)
            {
                DataRow oDataRowBdd = oDtVueGrid.Rows[iCtrUM];
                // Only an exactly empty datEffet counts; a value made of spaces does not.
                if (oDataRowBdd[CHAMPDATEFF].ToString() == string.Empty)
                {
                    iNbEnregistrementsSansDate++;
                }
            }
            if (iNbEnregistrementsSansDate > 0)
            {
                MessageBox.Show("Pour la liste des UM suivante" + '\n' + "Il existe " + iNbEnregistrementsSansDate + " Pas de date effet", "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                oDtVueGrid.Dispose();
                oDtVueGrid = null;
                return false;
            }
            oDtVueGrid.Dispose();
            oDtVueGrid = null;
            oDtVueGrid = this._connexion.doREQ_SEL_DT("select * from " + VUEGRIDENRGT, "dgGridEnrgtfic");
            List<string> listeFinessOut = new List<string>();
            for (int iCtrUM = 0; iCtrUM < oDtVueGrid.Rows.Count; iCtrUM++)
            {
                DataRow oDataRowBdd = oDtVueGrid.Rows[iCtrUM];
                // IsFiness tests the nine-position pattern only. Whether the finess exists is
                // checked last, through CtrlFinessSrv.
                if (!this.IsFiness(oDataRowBdd[CHAMPFINESS].ToString()))
                {
                    listeFinessOut.Add(oDataRowBdd[CHAMPFINESS].ToString());
                }
            }

            if (listeFinessOut.Count > 0)
            {
                string sMsgUmInc = string.Empty;
                sMsgUmInc = "Pour la liste des modifications suivante" + '\n' +
                    "Il existe " + listeFinessOut.Count + " Finess non Valides :" + '\n';

                foreach (string sCplMsg in listeFinessOut)
                {
                    sMsgUmInc = sMsgUmInc + sCplMsg + Environment.NewLine;
                }
                MessageBox.Show(sMsgUmInc, "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                oDtVueGrid.Dispose();
                oDtVueGrid = null;
                return false;
            }

            oDtVueGrid.Dispose();
            oDtVueGrid = null;
            // Among rows whose mode is not a TAB_PARAM MODEHOSP value, only those with an empty
            // mode are counted.
            oDtVueGrid = this._connexion.doREQ_SEL_DT("select * from " + VUEGRIDENRGT + " where " + CHAMPMODHOSP + " NOT IN (select DISTINCT ValueMode from TAB_PARAM Where rubrique LIKE 'MODEHOSP%') ", "dgGridEnrgtfic");

            {
                for (int iCtrUM = 0; iCtrUM < oDtVueGrid.Rows.Count; iCtrUM++)
                {
                    DataRow oDataRowBdd = oDtVueGrid.Rows[iCtrUM];
                    if (oDataRowBdd[CHAMPMODHOSP].ToString() == string.Empty)
                    {
                        iNbEnregistrementsSansModeHosp++;
                    }
                }
                if (iNbEnregistrementsSansModeHosp > 0)
                {
                    MessageBox.Show("Pour la liste des modifications suivante" + '\n' + "Il existe " + iNbEnregistrementsSansModeHosp + " Mode d'hospi non valide", "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    oDtVueGrid.Dispose();
                    oDtVueGrid = null;
                    return false;
                }
            }


            oDtVueGrid.Dispose();
            oDtVueGrid = null;
            // Every returned row counts, so the loop amounts to taking the row count.
            oDtVueGrid = this._connexion.doREQ_SEL_DT("select * from " + VUEGRIDENRGT + " where " + CHAMPTYPAUT + " NOT IN (SELECT DISTINCT ValueErreur FROM TAB_UMHAB_IMPORT_AGRPRI)"
                , "dgGridEnrgtfic");
            {
                for (int iCtrUM = 0; iCtrUM < oDtVueGrid.Rows.Count; iCtrUM++)
                {
                    iNbEnregistrementsTypes++;
                }
                if (iNbEnregistrementsTypes > 0)
                {
                    MessageBox.Show("Pour la liste des modifications suivante" + '\n' + "Il existe " + iNbEnregistrementsTypes + " Type d'erreur non valide", "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    oDtVueGrid.Dispose();
                    oDtVueGrid = null;
                    return false;
                }
            }

            oDtVueGrid.Dispose();
            oDtVueGrid = null;

            // The total is taken before RemplitGridEnrgt runs, and it decides the empty-grid
            // outcome further down.
            oDtVueGrid = this._connexion.doREQ_SEL_DT("Select * from " + VUEGRIDENRGT, "dtGridUM");
            iNbEnregistrements = oDtVueGrid.Rows.Count;

            oDtVueGrid = this._connexion.doREQ_SEL_DT("select * from " + VUEGRIDENRGT, "dgGridEnrgtfic");

            // A fresh CtrlFinessSrv is loaded from LISTEFINESS.csv here instead of using the
            // CtrlFiness property. Each row's finess is checked as a geographic value against
            // sFiness.
            CtrlFinessSrv ocontrolFiness = new CtrlFinessSrv(this.OCnfCur.sDirRef + "\\LISTEFINESS.csv");

            List<UmFinessPair<string, string>> listUM = new List<UmFinessPair<string, string>>() { new UmFinessPair<string, string>("", "") };

            {
                listUM.Clear();
                for (int i = 0; i < oDtVueGrid.Rows.Count; i++)
                {
                    DataRow oDataRowBdd = oDtVueGrid.Rows[i];
                    if (!ocontrolFiness.ExistFiness(sFiness, oDataRowBdd[CHAMPFINESS].ToString(), Champ.GEOGRAPHIQUE))
                    {
                        listUM.Add(new UmFinessPair<string, string>(oDataRowBdd[CHAMPUM].ToString(), oDataRowBdd[CHAMPFINESS].ToString()));
                    }
                }
                // _listeFinessGeoOut is recreated each time control reaches this point and is
                // filled with the failing values that ModifTabDefFinessGeoenErreur later rewrites.
                // Before the first pass it is null.
                _listeFinessGeoOut = new List<string>();

                if (listUM.Count > 0)
                {
                    string sMsgFinessGeo = string.Empty;
                    sMsgFinessGeo = "Pour la liste des modifications suivante" + '\n' +
                    "Il existe " + listUM.Count + " FINESS Géographiques non Valides";
                    sMsgFinessGeo = sMsgFinessGeo + " Attention certains codes sortie UMERMAP pour les scellements et les décès n'ont pas d'équivalents dans UM" +
                " Pour connaître les correspondances : FINESS GEO -> FINESS JURIDIQUE :" + Environment.NewLine +
                " (26 Prélevement à base cérébral -> 750035062) (27 thrombolyse -> 750018636) (29 scellement -> 35-191)" + Environment.NewLine;
                    // Distinct relies on UmFinessPair equality to drop repeated pairs from the
                    // message and from the list.
                    foreach (UmFinessPair<string, string> sCplMsg in listUM.Distinct())
                    {
                        sMsgFinessGeo = sMsgFinessGeo + sCplMsg.um + " Finess Géo : " + sCplMsg.fgeo + Environment.NewLine;
                        _listeFinessGeoOut.Add(sCplMsg.fgeo);
                    }
                    MessageBox.Show(sMsgFinessGeo, "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    oDtVueGrid.Dispose();
                    return false;
                }

                // The order matters: RemplitGridEnrgt rebuilds the year-period table that
                // EcritRecapXml reads through RenvoiDsPeriode.
                RemplitGridEnrgt(oldbcCurr);
                EcritRecapXml(OTrait, oDtVueGrid, oldbcCurr);

                // An empty view (no UM entered) makes the method return false after showing the
                // recap.
                if (iNbEnregistrements == 0)
                {
                    MessageBox.Show("Pour la liste des modifications suivante" + '\n' + "Il existe " + iNbEnregistrements + " Possibles", "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.AfficheRecap();
                    oDtVueGrid.Dispose();
                    return false;
                }
                this.AfficheRecap();
                oDtVueGrid.Dispose();
                oDtVueGrid = null;
                return true;
            }
        }

        /// <summary>
        /// RemplitGridEnrgt
        /// </summary>
        /// <param name="oConnCurr">oConnCurr</param>
        private void RemplitGridEnrgt(OleDbConnection oConnCurr)
        {
            // Writes each view row to GRID_ENERGT_MOD with an end date. Rows are read ordered by
            // finess, UM and effect date. The first row of a UM run ends on 31/12 of the file
            // year, and each later row ends the day before the previous row's effect date. With
            // file year 2023 and rows 01/03/2023 then 01/07/2023 for one UM, the first gets
            // 31/12/2023 and the second 28/02/2023.
            EtapTrait o_etapTra = new EtapTrait();
            string s_um = "";
            string sUmCur = "";
            string s_datEffet = "";
            string sDatEffetCur = "";
            string sNomTtFic = this.GetTtFileName();
            string[] sTtDec;
            sTtDec = sNomTtFic.Split('.');
            // The year comes from GetTtFileName, for example 2023 from F.2023.12. A non-numeric
            // part throws before any table work is done.
            int iDateFichierUM = Convert.ToInt32(sTtDec[1]);

            // The table name is built from the constants as anneeperiodeAGRAF. It receives the
            // distinct year and period pairs of IMPORT_TMP for the XML recap.
            this._connexion.doREQ_ACT("DELETE FROM " + CHAMPAND + CHAMPPERIODE + "AGRAF");
            this._connexion.doREQ_ACT("INSERT INTO " + CHAMPAND + CHAMPPERIODE + "AGRAF SELECT DISTINCT " + CHAMPAND + ", " + CHAMPPERIODE + " FROM IMPORT_TMP");

            string sCoSel = "SELECT * FROM " + VUEGRIDENRGT + " ORDER BY " + CHAMPFINESS + " , " + CHAMPUM + ", " + CHAMPDATEFF;
            OleDbCommand OdbCmdSel = new OleDbCommand(sCoSel, oConnCurr);
            if (oConnCurr.State == ConnectionState.Closed)
            {
                oConnCurr.Open();
            }
            CtrlFinessSrv ControlFiness = new CtrlFinessSrv(this.OCnfCur.sDirRef + "\\LISTEFINESS.csv");
            // The rows with their end dates go to GRID_ENERGT_MOD: the view read here is over
            // GRID_ENERGT, which keeps each entered row once.
            bool bFinessValide = false;
            // The reader stays open on oConnCurr across the whole loop, while the inserts go
            // through BDLib.
            OleDbDataReader dr = OdbCmdSel.ExecuteReader();
            try
            {
                while (dr.Read())
                {
                    sUmCur = dr[CHAMPUM].ToString();
                    sDatEffetCur = dr[CHAMPDATEFF].ToString();
                    // finessValide stores O or N from this check; the row is written either way.
                    bFinessValide = ControlFiness.ExistFiness(sFiness, dr[CHAMPFINESS].ToString(), Champ.GEOGRAPHIQUE);
                    if (sUmCur != s_um)
                    {
                        // A change of UM takes the file year end as datFin. The first row does
                        // too, because s_um starts empty.
                        this._connexion.doREQ_ACT("INSERT INTO " + TBLGRIDENERGTMOD
                            + " ( " + CHAMPUM + "," + CHAMPMODHOSP + ",realise," + CHAMPDATEFF + ",datFin," + CHAMPFINESS + ",finessValide," + CHAMPCMD + ") "
                            + "VALUES ('" + EscapeSql(sUmCur) + "','" + EscapeSql(dr[CHAMPMODHOSP].ToString())
                            + "' , '" + EscapeSql(dr["realise"].ToString()) + "','" + EscapeSql(sDatEffetCur)
                            + "','31/12/" + iDateFichierUM
                            + "' , '" + EscapeSql(dr[CHAMPFINESS].ToString()) + "','" + (bFinessValide ? "O" : "N")
                            + "','" + EscapeSql(dr[CHAMPCMD].ToString()) + "')");
                    }
                    else
                    {
                        // Same UM as the row before: datFin is the day before that row's effect
                        // date, computed by RenvoiVeilleDate.
                        this._connexion.doREQ_ACT("INSERT INTO " + TBLGRIDENERGTMOD
                            + " ( " + CHAMPUM + "," + CHAMPMODHOSP + ",realise," + CHAMPDATEFF + ",datFin," + CHAMPFINESS + ",finessValide," + CHAMPCMD + ") "
                            + "VALUES ('" + EscapeSql(sUmCur) + "','" + EscapeSql(dr[CHAMPMODHOSP].ToString())
                            + "' , '" + EscapeSql(dr["realise"].ToString()) + "','" + EscapeSql(sDatEffetCur)
                            + "','" + EscapeSql(this.RenvoiVeilleDate(s_datEffet))
                            + "','" + EscapeSql(dr[CHAMPFINESS].ToString()) + "','" + (bFinessValide ? "O" : "N")
                            + "','" + EscapeSql(dr[CHAMPCMD].ToString()) + "')");
                    }
                    s_um = sUmCur;
                    s_datEffet = sDatEffetCur;
                }
            }
            catch
            {
                // Any failure in the loop, including a date that RenvoiVeilleDate cannot move
                // back, surfaces as this generic exception. The finally still closes the reader,
                // the command and the connection.
                throw new System.Exception("DataTable or DataSet not Valide");
            }
            finally
            {
                dr.Close();
                OdbCmdSel.Dispose();
                oConnCurr.Close();
            }
        }

        /// <summary>
        /// EcritRecapXml
        /// </summary>
        /// <param name="oTrait">oTrait</param>
        /// <param name="oDtGrid">oDtGrid</param>
        /// <param name="oConnCurr">oConnCurr</param>
        private void EcritRecapXml(TraitUM oTrait, DataTable oDtGrid, OleDbConnection oConnCurr)
        {
            // The recap is a single file: an XML declaration and a stylesheet link to layout.css,
            // then, inside <Recap>, the year-period DataSet XML followed by the XML of the DataSet
            // that holds oDtGrid.
            FileInfo oFcnRecap = new FileInfo(oTrait.sFicRecapXml);
            StreamWriter objStWrite = new StreamWriter(oFcnRecap.FullName, false, Encoding.Default);
            objStWrite.WriteLine("<" + "?" + "xml version=" + '"' + "1.0" + '"' + " encoding=" + '"' + "iso-8859-1" + '"' + " ?" + ">");
            objStWrite.WriteLine(@"<?xml-stylesheet href=" + '"' + "layout.css" + '"' + " type=" + '"' + "text/css" + '"' + "?>");
            objStWrite.Write("<Recap>");
            // The select text is used only as the name of the filled DataTable; the data comes
            // from anneeperiodeAGRAF.
            objStWrite.Write(this.RenvoiDsPeriode(oConnCurr, "SELECT * from " + VUEGRIDENRGT).GetXml());
            objStWrite.Write(oDtGrid.DataSet.GetXml());
            objStWrite.Write("</Recap>");
            objStWrite.Close();
        }
        /// <summary>
        /// RenvoiDsPeriode
        /// </summary>
        /// <param name="oConnCurr">oConnCurr</param>
        /// <param name="sNomTable">sNomTable</param>
        /// <returns>DataSet</returns>
        private DataSet RenvoiDsPeriode(OleDbConnection oConnCurr, string sNomTable)
        {
            // Fill opens and closes the connection by itself when it is closed. The adapter is
            // disposed in every case, and the DataSet goes back to the caller.
            OleDbDataAdapter oAdapter = new OleDbDataAdapter("select * from " + CHAMPAND + CHAMPPERIODE + "AGRAF", oConnCurr);
            DataSet oDsRetour = new DataSet("AGRAF");
            try
            {
                oAdapter.Fill(oDsRetour, sNomTable);
                return oDsRetour;
            }
            finally
            {
                oAdapter.Dispose();
            }
        }
        /// <summary>
        /// AfficheRecap
        /// </summary>
        public void AfficheRecap()
        {
            // Nothing is shown when the recap file does not exist. If the viewer fails, the window
            // is closed and AfficheLog is called with the log directory instead.
            FileInfo oFcnRecap = new FileInfo(this.sFicRecapXml);
            if (oFcnRecap.Exists)
            {
                OFrmLog oFrmLog = new OFrmLog("Affichage Recap Import UM vs MAP");
                try
                { oFrmLog.ViewLog(this.sFicRecapXml); oFrmLog.ShowDialog(); oFrmLog.Close(); }
                catch
                {
                    oFrmLog.Close();
                    oFrmLog.AfficheLog(this.OCnfCur.sDirLog);
                }
            }
        }

        /// <summary>
        /// RenvoiVeilleDate
        /// </summary>
        /// <param name="s_datEffetCurr">s_datEffetCurr</param>
        /// <returns>string</returns>
        private string RenvoiVeilleDate(string s_datEffetCurr)
        {
            // Converts dd/mm/yyyy to the previous day in the same format: 01/03/2023 gives
            // 28/02/2023 and 01/01/2024 gives 31/12/2023. An unreadable input becomes 1 January
            // 0001, and AddDays(-1) then throws ArgumentOutOfRangeException.
            DateTime dateEffet = RenvoiDateTime(RenvoiDate8(s_datEffetCurr));
            dateEffet = dateEffet.AddDays(-1);
            return dateEffet.Day.ToString("00") + "/" + dateEffet.Month.ToString("00") + "/" + dateEffet.Year.ToString("0000");
        }
        /// <summary>
        /// CompUmNonSaisies
        /// </summary>
        /// <param name="dtDataGrid">dtDataGrid</param>
        /// <returns>DataTable</returns>
        public DataTable CompUmNonSaisies(DataTable dtDataGrid)
        {
            // Adds to dtDataGrid one empty row per UM_REF code, dated 1 January of the file year.
            // With GetTtFileName F.2023.12, each row gets 01012023. The passed table itself is
            // changed and returned.
            DataTable odtCurr = new DataTable();
            string sNomTtFic = this.GetTtFileName();
            odtCurr = this._connexion.doREQ_SEL_DT("Select " + CHAMPUM + " from " + TBLUMREFERENCE, "dtGridUM");
            for (int iGridUM = 0; iGridUM < odtCurr.Rows.Count; iGridUM++)
            {
                DataRow oDataRow = dtDataGrid.NewRow();
                oDataRow[CHAMPUM] = odtCurr.Rows[iGridUM][CHAMPUM].ToString();
                oDataRow[CHAMPMODHOSP] = string.Empty;
                oDataRow["realise"] = string.Empty;
                oDataRow[CHAMPDATEFF] = "0101" + sNomTtFic.Split('.').GetValue(1).ToString();
                oDataRow[CHAMPCMD] = string.Empty;
                oDataRow[CHAMPFINESS] = string.Empty;
                dtDataGrid.Rows.Add(oDataRow);
            }
            odtCurr.Dispose();
            return dtDataGrid;
        }
        /// <summary>
        /// AjoutIni
        /// </summary>
        /// <param name="sSection">sSection</param>
        /// <param name="sFicUM">sFicUM</param>
        public void AjoutIni(string sSection, string sFicUM)
        {
            IniFile oFicConfig = new IniFile(this.OCnfCur.IniFile);
            // Writes under the UMDEF section. CreaFicExpUm uses it to store the CREAT.csv path
            // under the key UMSAIS.
            oFicConfig.IniWriteValue("UMDEF", sSection, sFicUM);
        }
        /// <summary>
        /// CreaFicExpUm
        /// </summary>
        public void CreaFicExpUm()
        {
            // Writes the view as fixed-width lines to CREAT.csv and REFDAT.csv in sDirWks. Each
            // line holds um 4, finess 9, mode 3, effect date 8, realise 3 and cmd 1: 28 positions
            // that EcritFicDialyse reads back by offset. PadRight and PadLeft never truncate, so a
            // longer value shifts every field after it.
            DataTable odtCurr = new DataTable();
            string sContenu = string.Empty;
            string sSCreat = this.OCnfCur.sDirWks + "\\CREAT.csv";
            string sRefdat = this.OCnfCur.sDirWks + "\\REFDAT.csv";
            StreamWriter ostwcreat = new StreamWriter(sSCreat, false, System.Text.Encoding.Default);
            StreamWriter ostwrefdat = new StreamWriter(sRefdat, false, System.Text.Encoding.Default);
            this.AjoutIni("UMSAIS", sSCreat);
            // ModifTabDefDatagrid replaces mode values that match a UM_REF code with that code's
            // type, and turns datEffet and datMod into ddmmyyyy. Values not in dd/mm/yyyy become
            // empty.
            odtCurr = this.ModifTabDefDatagrid(this._connexion.doREQ_SEL_DT("SELECT * from " + VUEGRIDENRGT, "dtUmPst"));

            string sFinessGeo = string.Empty;
            string sFinessOrig = string.Empty;
            for (int i = 0; i < odtCurr.Rows.Count; i++)
            {
                try
                {
                    sContenu = odtCurr.Rows[i][CHAMPUM].ToString().PadRight(4, ' ');

                    sFinessGeo = odtCurr.Rows[i][CHAMPFINESS].ToString().PadRight(9, ' ');
                    sFinessOrig = sFinessGeo;
                    // Needs the CtrlFiness instance set up by Initialise. When the finess is not
                    // known as geographic, its third character is replaced by 0, in CREAT.csv
                    // only: 13B000123 becomes 130000123.
                    if (!CtrlFiness.ExistFiness(this.sFiness, sFinessGeo, Champ.GEOGRAPHIQUE))
                    {
                        sFinessGeo = sFinessGeo.Remove(2, 1);
                        sFinessGeo = sFinessGeo.Insert(2, "0");
                    }
                    sContenu = sContenu + sFinessGeo;

                    // Modes starting with AS are written as three blanks.
                    if (!odtCurr.Rows[i][CHAMPMODHOSP].ToString().StartsWith("AS"))
                    {
                        sContenu = sContenu + odtCurr.Rows[i][CHAMPMODHOSP].ToString().PadRight(3, ' ');
                    }
                    else
                    {
                        sContenu = sContenu + string.Empty.PadRight(3, ' ');
                    }
                    if (odtCurr.Rows[i][CHAMPDATEFF].ToString().Trim() != string.Empty)
                    {
                        sContenu = sContenu + odtCurr.Rows[i][CHAMPDATEFF].ToString().PadLeft(8, ' ');
                    }
                    else
                    {
                        sContenu = sContenu + string.Empty.PadRight(8, ' ');
                    }
                    if (odtCurr.Rows[i]["realise"].ToString().Trim() != string.Empty)
                    {
                        // realise is zero-padded on the left, so 7 gives 007. A blank realise
                        // gives three spaces.
                        sContenu = sContenu + odtCurr.Rows[i]["realise"].ToString().PadLeft(3, '0');
                    }
                    else
                    {
                        sContenu = sContenu + string.Empty.PadRight(3, ' ');
                    }
                    sContenu = sContenu + odtCurr.Rows[i][CHAMPCMD].ToString().PadLeft(1, ' ');
                    ostwcreat.WriteLine(sContenu);
                    // REFDAT.csv gets the same line, with the finess as read (before the 0
                    // substitution) put back at positions 4 to 12. This holds only when the UM
                    // filled exactly four positions.
                    ostwrefdat.WriteLine(sContenu.Remove(4, 9).Insert(4, sFinessOrig));
                }
                catch (System.Exception ot)
                {
                    // A failing row shows its message and is skipped, and the loop goes on with
                    // the next row.
                    MessageBox.Show(ot.Message);
                }
            }
            odtCurr.Dispose();
            ostwcreat.Close();
            ostwrefdat.Close();
        }
        /// <summary>
        /// ModifTabDefDatagrid
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        /// <returns>DataTable</returns>
        public DataTable ModifTabDefDatagrid(DataTable dtEntree)
        {
            DataTable dtCurr = new DataTable();
            // Labels are applied to the mode column first, then the two date columns are
            // converted. The view must expose a datMod column, or the last step throws.
            dtCurr = this.ModifTabDefLib(dtEntree, CHAMPMODHOSP);
            dtCurr = this.ModifTabDefDate(dtCurr, CHAMPDATEFF);
            return this.ModifTabDefDate(dtCurr, "datMod");
        }

        /// <summary>
        /// CreaSignFicUm
        /// </summary>
        public void CreaSignFicUm()
        {
            string sNomFicSIgn = this.OCnfCur.sDirWks + "\\mf.sgn";
            string sNomFicCreat = this.OCnfCur.sDirWks + "\\CREAT.csv";
            // Works as a pair with VerifSignFicUm: both use CREAT.csv and mf.sgn under sDirWks.
            // CREAT.csv must therefore exist, written by CreaFicExpUm, before the signature is
            // made.
            EtapTrait.CreaSignManif(sNomFicCreat, sNomFicSIgn);
        }
        /// <summary>
        /// VerifSignFicUm
        /// </summary>
        public bool VerifSignFicUm()
        {
            string sNomFicSIgn = this.OCnfCur.sDirWks + "\\mf.sgn";
            string sNomFicCreat = this.OCnfCur.sDirWks + "\\CREAT.csv";
            return EtapTrait.VerifSignManif(sNomFicCreat, sNomFicSIgn);
        }

        /// <summary>
        /// SupprTabTemp
        /// </summary>
        public void SupprTabTemp()
        {
            // Empties the working tables of a run, including the year-period table and
            // sortie_import. UM_REF and IMPORT_TMP_PER are left as they are.
            this._connexion.doREQ_ACT("Delete from IMPORT_TMP_TAB_VALIDE");
            this._connexion.doREQ_ACT("Delete from GRID_ENERGT");
            this._connexion.doREQ_ACT("Delete from GRID_ENERGT_MOD");
            this._connexion.doREQ_ACT("Delete from IMPORT_TMP");
            this._connexion.doREQ_ACT("Delete from sortie_import");
            this._connexion.doREQ_ACT("Delete from " + CHAMPAND + CHAMPPERIODE + "AGRAF");
        }
        /// <summary>
        /// VerifDonneeUmRempli
        /// </summary>
        /// <param name="dtTable">dtTable</param>
        /// <returns>bool</returns>
        public bool VerifDonneeUmRempli(DataTable dtTable)
        {
            // LignesNonRemplies counts the rows lacking a UM or an effect date. Any such row
            // refuses the whole table with one message.
            int iNbNonRempli = this.LignesNonRemplies(dtTable);
            if (iNbNonRempli != 0)
            {
                MessageBox.Show("Pour la liste des modifications suivante" + '\n' + "Il existe " + iNbNonRempli + " Positions non valides", "Anomalies", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
        /// <summary>
        /// MajDefTab
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        public void MajDefTab(DataTable dtEntree)
        {
            DataTable oDtTransfert = new DataTable();
            // DataTable.Copy leaves the caller's table untouched. Only the copy is rewritten and
            // imported into IMPORT_TMP_TAB_VALIDE.
            oDtTransfert = dtEntree.Copy();
            oDtTransfert = this.ModifTabDef(oDtTransfert);
            this.ImportTabDef(oDtTransfert);
            oDtTransfert.Dispose();
        }
        /// <summary>
        /// ModifTabDef
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        /// <returns>DataTable</returns>
        public DataTable ModifTabDef(DataTable dtEntree)
        {
            DataTable dtCurr = new DataTable();
            // The um column is rewritten to the UM_REF type for known codes, so 01CHAM becomes
            // 928000. datEffet then goes from dd/mm/yyyy to ddmmyyyy.
            dtCurr = this.ModifTabDefLib(dtEntree, CHAMPUM);
            return this.ModifTabDefDate(dtCurr, CHAMPDATEFF);
        }
        /// <summary>
        /// ModifTabDefDate
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        /// <param name="sNomChampDate">sNomChampDate</param>
        /// <returns>DataTable</returns>
        public DataTable ModifTabDefDate(DataTable dtEntree, string sNomChampDate)
        {
            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                DataRow cCurrDtRow = dtEntree.Rows[i];
                // Every value is rewritten: 05/03/2023 becomes 05032023, and blank or malformed
                // values become empty.
                cCurrDtRow[sNomChampDate] = this.RenvoiDate8(cCurrDtRow[sNomChampDate].ToString().Trim());
            }
            return dtEntree;
        }
        /// <summary>
        /// ModifTabDefLib
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        /// <param name="sNomChampTypAutorisation">sNomChampTypAutorisation</param>
        /// <returns>DataTable</returns>
        public DataTable ModifTabDefLib(DataTable dtEntree, string sNomChampTypAutorisation)
        {
            DataTable dtLib = new DataTable();
            // RenvoiTabRef may reseed UM_REF first. Each row is compared on trimmed text with
            // every reference row. A value matching no code is left as it was, and when codes
            // repeat, the last match wins.
            dtLib = this.RenvoiTabRef();
            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                DataRow cCurrDtRow = dtEntree.Rows[i];
                for (int j = 0; j < dtLib.Rows.Count; j++)
                {
                    DataRow cCurrDtRowLib = dtLib.Rows[j];
                    if (cCurrDtRow[sNomChampTypAutorisation].ToString().Trim() == cCurrDtRowLib[CHAMPUM].ToString().Trim())
                    {
                        cCurrDtRow[sNomChampTypAutorisation] = cCurrDtRowLib[CHAMPTYPAUT].ToString().Trim();
                    }
                }
            }
            dtLib.Dispose();
            return dtEntree;
        }
        /// <summary>
        /// ModifTabDefFinessGeoenErreur
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        /// <returns>DataTable</returns>
        public DataTable ModifTabDefFinessGeoenErreur(DataTable dtEntree)
        {
            // Needs an earlier UmExhaustif call that reached the geographic finess check, since
            // _listeFinessGeoOut is null before that. A matching finess keeps its first two
            // characters, then a backslash, then characters 3 to 8: 13B000123 becomes 13\000123.
            // Values shorter than nine characters make Substring throw.
            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                DataRow cCurrDtRow = dtEntree.Rows[i];
                for (int j = 0; j < this._listeFinessGeoOut.Count; j++)
                {
                    string sFinessEnErreur = this._listeFinessGeoOut[j];
                    if (cCurrDtRow[CHAMPFINESS].ToString().Trim() == sFinessEnErreur.Trim())
                    {
                        cCurrDtRow[CHAMPFINESS] = string.Format("{0}\\{1}", sFinessEnErreur.Substring(0, 2), sFinessEnErreur.Substring(3, 6));
                    }
                }
            }
            return dtEntree;
        }
        /// <summary>
        /// LignesNonRemplies
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        /// <returns>int</returns>
        public int LignesNonRemplies(DataTable dtEntree)
        {
            int iCptLignes = 0;
            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                // The test trims first, so a row holding only spaces in um or datEffet counts as
                // unfilled.
                if (dtEntree.Rows[i][CHAMPDATEFF].ToString().Trim() == string.Empty || dtEntree.Rows[i][CHAMPUM].ToString().Trim() == string.Empty)
                {
                    iCptLignes++;
                }
            }
            return iCptLignes;
        }
        /// <summary>
        /// ImportTabDef
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        public void ImportTabDef(DataTable dtEntree)
        {
            // Writes TABDEF.CSV and its TABDEF.FMT schema in sDirLog, imports the CSV into
            // IMPORT_TMP_TAB_VALIDE, then deletes the CSV. The schema file stays.
            string sFicFmt = this.OCnfCur.sDirLog + "\\TABDEF.CSV";
            FileInfo oFicCourant = new FileInfo(sFicFmt);
            this.CreaFicCvsDef(dtEntree, sFicFmt);
            this._connexion.ImporterFichier(oFicCourant.FullName, "IMPORT_TMP_TAB_VALIDE", this._type_import);
            oFicCourant.Delete();
        }
        /// <summary>
        /// CreaFicCvsDef
        /// </summary>
        /// <param name="dtEntree">dtEntree</param>
        /// <param name="sFicEntree">sFicEntree</param>
        public void CreaFicCvsDef(DataTable dtEntree, string sFicEntree)
        {
            StreamWriter SEcrFic = new StreamWriter(sFicEntree, false, System.Text.Encoding.Default);
            FileInfo oFichierCourant = new FileInfo(sFicEntree);
            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                DataRow cCurrDtRow = dtEntree.Rows[i];
                // The field order um, modeHospit, datEffet, realise, finess, cmd must match Col1
                // to Col6 of the schema. '&' is the delimiter, so a value containing & would be
                // read as two fields.
                SEcrFic.WriteLine(cCurrDtRow[CHAMPUM].ToString() + "&" + cCurrDtRow[CHAMPMODHOSP].ToString() + "&" + cCurrDtRow[CHAMPDATEFF].ToString() + "&" + cCurrDtRow["realise"].ToString() + "&" + cCurrDtRow[CHAMPFINESS].ToString() + "&" + cCurrDtRow[CHAMPCMD].ToString());
            }
            // The section header is the CSV file name in brackets, [TABDEF.CSV], which ties the
            // schema entry to the file that the import reads.
            this.CreaFicUmDefSchema("[" + oFichierCourant.Name + "]");
            SEcrFic.Close();
        }
        /// <summary>
        /// CreaFicUmDefSchema
        /// </summary>
        /// <param name="sNomFicSchema">sNomFicSchema</param>
        public void CreaFicUmDefSchema(string sNomFicSchema)
        {
            // Opened in append mode, so sections written by earlier calls stay in TABDEF.FMT ahead
            // of the new one.
            StreamWriter SEcrFic = new StreamWriter(this.OCnfCur.sDirLog + "\\TABDEF.FMT", true, System.Text.Encoding.Default);
            SEcrFic.WriteLine(sNomFicSchema);
            SEcrFic.WriteLine(@"ColNameHeader=False");
            SEcrFic.WriteLine(@"Format=Delimited(&)");
            SEcrFic.WriteLine(@"MaxScanRows=0");
            SEcrFic.WriteLine(@"CharacterSet=ANSI");
            SEcrFic.WriteLine(@"Col1=um Char Width 4");
            SEcrFic.WriteLine(@"Col2=modeHospit Char Width 200");
            SEcrFic.WriteLine(@"Col3=datEffet Char Width 10");
            SEcrFic.WriteLine(@"Col4=realise Char Width 3");
            SEcrFic.WriteLine(@"Col5=finess Char Width 9");
            SEcrFic.WriteLine(@"Col6=cmd Char Width 1");
            SEcrFic.Close();
        }
        /// <summary>
        /// TraitFicComp
        /// </summary>
        /// <param name="sFicUm">sFicUm</param>
        /// <param name="sParam">sParam</param>
        /// <param name="bDialyse">bDialyse</param>
        public void TraitFicComp(string sFicUm, string sParam, bool bDialyse)
        {
            // sParam is finess.year.period, for example 123456789.2023.12; fewer than three parts
            // throws IndexOutOfRangeException. The output path comes from [UMDEF] fichierUMComp,
            // with TMP appended when bDialyse is set.
            string[] sTabTT = sParam.Split('.');
            IniFile oFicConfig = new IniFile(this.OCnfCur.IniFile);

            if (bDialyse)
            {
                this.EcritFicDialyse(sFicUm, oFicConfig.IniReadValue("UMDEF", "fichierUMComp") + "TMP", sTabTT[0], sTabTT[1], sTabTT[2]);
            }
            else
            {
                this.EcritFicDialyse(sFicUm, oFicConfig.IniReadValue("UMDEF", "fichierUMComp"), sTabTT[0], sTabTT[1], sTabTT[2]);
            }
        }
        /// <summary>
        /// EcritFicDialyse
        /// </summary>
        /// <param name="sFicEntree">sFicEntree</param>
        /// <param name="sFicSortie">sFicSortie</param>
        /// <param name="sFinessTt">sFinessTt</param>
        /// <param name="sAnneeTt">sAnneeTt</param>
        /// <param name="sPeriodeTt">sPeriodeTt</param>
        private void EcritFicDialyse(string sFicEntree, string sFicSortie, string sFinessTt, string sAnneeTt, string sPeriodeTt)
        {
            string sLigne = string.Empty;
            StreamReader oReader = new StreamReader(sFicEntree, System.Text.Encoding.Default);
            StreamWriter oWrite = new StreamWriter(sFicSortie, false, System.Text.Encoding.Default);
            try
            {
                while ((sLigne = oReader.ReadLine()) != null)
                {

                    // Each input line follows the 28-position layout of CreaFicExpUm. The output
                    // line starts with the run's finess (9), year (4, zero-padded) and period (2,
                    // zero-padded, so 3 gives 03). The fields follow reordered as finess, um,
                    // mode, cmd, date and realise, 43 positions in all. A line shorter than 28
                    // characters makes Substring throw, which is reported as OException.
                    oWrite.WriteLine("" + sFinessTt.PadLeft(9, ' ') + sAnneeTt.PadLeft(4, '0') + sPeriodeTt.PadLeft(2, '0') + sLigne.Substring(4, 9).PadLeft(9, ' ') + sLigne.Substring(0, 4).PadLeft(4, ' ') + sLigne.Substring(13, 3).PadLeft(3, ' ') + sLigne.Substring(27, 1).PadLeft(1, ' ') + sLigne.Substring(16, 8).PadLeft(8, ' ') + sLigne.Substring(24, 3).PadLeft(3, ' '));
                }

            }
            catch
            {
                throw new OException("Erreur Fichier Dialyse");
            }
            finally
            {

                // Both files are closed in every case, so a failure part way leaves a partly
                // written output file.
                oReader.Close();
                oWrite.Close();
            }
        }
        /// <summary>
        /// IsFiness
        /// </summary>
        /// <param name="sFinessTeste">sFinessTeste</param>
        /// <returns>bool</returns>
        public bool IsFiness(string sFinessTeste)
        {
            // A FINESS has 9 positions: digits, the second one A or B in Corsica (2A, 2B).
            return Regex.IsMatch(sFinessTeste, @"^[0-9][0-9AB][0-9]{7}$");
        }
        /// <summary>
        /// GetTtFileName
        /// </summary>
        /// <returns>string</returns>
        public string GetTtFileName()
        {
            // Builds name.year.month from the [fileMra] section. ValidDate, RemplitGridEnrgt and
            // CompUmNonSaisies split the result on '.' and take element 1, which is the year only
            // when the fileMra value itself holds no dot.
            IniFile oFicConfig = new IniFile(this.OCnfCur.IniFile);
            string sFileMra = oFicConfig.IniReadValue("fileMra", "fileMra");
            string sMois = oFicConfig.IniReadValue("fileMra", "mois");
            string sAnneeMra = oFicConfig.IniReadValue("fileMra", "annee");
            return sFileMra + "." + sAnneeMra + "." + sMois;
        }
        /// <summary>
        /// EscapeSql
        /// </summary>
        /// <param name="sValeur">sValeur</param>
        /// <returns>string</returns>
        private static string EscapeSql(string sValeur)
        {
            // Doubles single quotes for SQL literals, so d'effet becomes d''effet, and turns null
            // into an empty string. Callers add the surrounding quotes themselves.
            return sValeur == null ? string.Empty : sValeur.Replace("'", "''");
        }
    }
}
