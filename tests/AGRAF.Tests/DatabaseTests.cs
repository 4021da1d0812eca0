using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using commun;
using configuration;
using ControlFiness;
using ETAPESTT;
using QUATEVIA.API.PP.UTILS.BD;
using Quatevia.Cryptographie;
using Xunit;

namespace AGRAF.Tests
{
    /// <summary>
    /// The Agraf database as the program ships it (SysAgraf/Bd/agraf.mdb, made from agraf.sql), used
    /// through BDLib and through the code that calls it. Each test has a fresh working folder, so a
    /// fresh copy of the database.
    /// </summary>
    [Collection("FenetrePrincipale")]
    public class DatabaseTests
    {
        const string ColonnesUm = "um,finess,annee,periode,cmd,modeHospit,typAutorisation,datEffet,realise";

        readonly TraitUM trait;
        readonly BDLib bd;

        public DatabaseTests()
        {
            string rt = DemarrageTests.NouveauRepertoireTravail();
            Directory.CreateDirectory(rt + "SysAgraf/Fmt");
            string finess = Path.Combine(rt, "LISTEFINESS.csv");
            File.WriteAllText(finess, new RijndaelSimple().crypterChaine("<FILE_ENCRYPTION_KEY>", "310000001;310000001;310000002;;Oui;Non;Non;Non;1;1;2024\r\n"), Encoding.Default);
            trait = new TraitUM
            {
                OCnfCur = new OConfig(Application.ExecutablePath), sFiness = "310000001", sAnnee = "2024", sPeriode = "03",
                CtrlFiness = new CtrlFinessSrv(finess),
            };
            trait.Initialise();
            bd = new BDLib(trait.sDataConnexion);
        }

        /// <summary>What any2cvs leaves in the log folder for TraitUM: a CSV and umimport.ini describing it.</summary>
        void FichierUm(string colonnes, params string[] lignes)
        {
            string log = trait.OCnfCur.sDirLog;
            File.WriteAllLines(log + "um.csv", lignes, Encoding.Default);
            var description = new List<string> { "[um.csv]", "ColNameHeader=False", "Format=Delimited(;)", "CharacterSet=ANSI" };
            description.AddRange(colonnes.Split(',').Select((nom, i) => "Col" + (i + 1) + "=" + nom + " Char Width 20"));
            File.WriteAllLines(log + "umimport.ini", description, Encoding.Default);
        }

        // The program's OleDb classes (the stand-in compiled into it) have the names of System.Data's,
        // which this assembly sees too (CS0433): they are reached through the program's assembly.
        static DbConnection ConnexionOleDb(string chaine)
        {
            return (DbConnection)Activator.CreateInstance(typeof(TraitUM).Assembly.GetType("System.Data.OleDb.OleDbConnection"), chaine);
        }

        string[] Lignes(string requete)
        {
            return bd.doREQ_SEL_DT(requete, "t").Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        [Fact]
        public void LeFichierUmEstImporteEtSesCommandesFixees()
        {
            bd.doREQ_ACT("INSERT INTO UNITE (finess, modeHospit, um, annee, periode) VALUES ('310000002', '1', '01CHAM', '2024', '03')");
            FichierUm(ColonnesUm, "01CHAM;310000002;2024;03;CRE;1;928000;01012024;5", "01MND;310000002;2024;03;MAJ;3;903000;01022024;",
                "01FARE;310000003;2024;03;CRE;J;913000;01032024;2");

            Assert.True(trait.RenseigneTableUM_TYP("um"));

            // A CRE unit known in UNITE becomes MAJ; type 903000 loses its date and so becomes CRE;
            // an empty field is Null, then ''.
            Assert.Equal(new[] { "01CHAM|MAJ|01012024|5", "01FARE|CRE|01032024|2", "01MND|CRE||" },
                Lignes("SELECT um, cmd, datEffet, realise FROM IMPORT_TMP ORDER BY um"));
            Assert.Equal(3, (int)bd.doREQ_SEL("SELECT COUNT(*) FROM IMPORT_TMP_PER"));
            Assert.Equal(50, bd.doREQ_SEL_DT("SELECT * FROM UM_REF", "t").Rows.Count);
        }

        [Fact]
        public void LaGrilleDeSaisieEnregistreAjoutModificationEtSuppression()
        {
            FichierUm(ColonnesUm, "01CHAM;310000002;2024;03;CRE;1;928000;01012024;5");
            trait.RenseigneTableUM_TYP("um");
            trait.CreaDtGridEnrgt("CRE");
            using (DbConnection connexion = ConnexionOleDb(trait.sDataConnexion))
            {
                var adaptateur = (DbDataAdapter)typeof(TraitUM).GetMethod("CreaOleDatagrid").Invoke(trait, new object[] { connexion });
                var grille = new DataTable("DataSaveUM");
                adaptateur.Fill(grille);
                Assert.Equal("01/01/2024", grille.Rows[0]["datEffet"]);

                grille.Rows[0]["realise"] = "6";
                grille.Rows.Add(null, "02AB", "3", "1", "01/02/2024", null, "310000003", null, "C");
                adaptateur.Update(grille);
                grille.AcceptChanges();
                Assert.Equal(new[] { "01/01/2024|6", "01/02/2024|1" }, Lignes("SELECT datEffet, realise FROM GRID_ENERGT ORDER BY ID"));

                // The view over the grid finds a unit entered twice with the same date, except the
                // row being changed.
                string id = bd.doREQ_SEL("SELECT ID FROM GRID_ENERGT WHERE um = '02AB'").ToString();
                Assert.Equal(0, trait.RenvoiNbMemeCarDate(id, "02AB", "01/02/2024", "MAJ"));
                int doublons = 0;
                var messages = Fenetres.Executer(() => doublons = trait.RenvoiNbMemeCarDate(id, "02AB", "01/02/2024", "CRE"));
                Assert.Equal(1, doublons);
                Assert.Contains(messages, m => m.Contains("date d'effet identique"));

                grille.Rows[0].Delete();
                adaptateur.Update(grille);
                Assert.Equal(new[] { "02AB" }, Lignes("SELECT um FROM GRID_ENERGT"));
            }
        }

        [Fact]
        public void LaGrilleValideeVaDansLaTableValideParTabdef()
        {
            var grille = new DataTable();
            foreach (string colonne in new[] { "um", "modeHospit", "datEffet", "realise", "finess", "cmd" })
            {
                grille.Columns.Add(colonne);
            }
            grille.Rows.Add("01CHAM", "1", "01/01/2024", "5", "310000002", "C");
            grille.Rows.Add("02AB", "J", "15/03/2024", "", "310000003", "M");

            trait.MajDefTab(grille);

            // The UM code becomes its authorisation type (UM_REF) and the date ddMMyyyy.
            Assert.Equal(new[] { "928000|1|01012024|5|310000002|C", "02AB|J|15032024||310000003|M" },
                Lignes("SELECT um, modeHospit, datEffet, realise, finess, cmd FROM IMPORT_TMP_TAB_VALIDE ORDER BY finess"));
            Assert.False(File.Exists(trait.OCnfCur.sDirLog + "TABDEF.CSV"));

            // Validated again: the table takes the new rows only (TABDEF.FMT, appended to, now has
            // two sections).
            grille.Rows.RemoveAt(0);
            trait.MajDefTab(grille);
            Assert.Equal(new[] { "02AB" }, Lignes("SELECT um FROM IMPORT_TMP_TAB_VALIDE"));
        }

        [Fact]
        public void LesUnitesDesSejoursVontDansLaListeDesServices()
        {
            bd.doREQ_ACT("INSERT INTO tabtempcr (finess, modeHospit, annee, periode, um, typAutorisation) VALUES ('310000002', '1', '2024', '03', '01CHAM', '928000')");

            trait.CreaTableInter();

            Assert.Equal(new[] { "310000002|1|2024|03|01CHAM|928000" }, Lignes("SELECT * FROM FCT_SERVICES.dbo.LISTERUM"));
        }

        [Fact]
        public void UneInstructionEnEchecLeveUneException()
        {
            Assert.True(trait.TraitListeUmActuelleSAE());
            bd.doREQ_ACT("DROP TABLE RECAP_CREE_UNITE");
            Assert.False(trait.TraitListeUmActuelleSAE());
            Assert.Equal("OleDbException", Assert.ThrowsAny<DbException>(() => bd.doREQ_ACT("DELETE FROM RECAP_CREE_UNITE")).GetType().Name);
            Assert.False(bd.TableExists("RECAP_CREE_UNITE"));

            // An import that cannot go into IMPORT_TMP ends in the step's own message.
            FichierUm("um,inconnue", "01CHAM;x");
            Assert.Equal("probleme de détection UM", Assert.Throws<OException>(() => trait.RenseigneTableUM_TYP("um")).Message);
        }

        [Fact]
        public void UnFichierEstLuCommeSaDescriptionLeDit()
        {
            string wks = trait.OCnfCur.sDirWks;
            File.WriteAllLines(wks + "schema.ini", new[] { "[ucd.csv]", "ColNameHeader=True", "Format=CSVDelimited", "col1=\"Code UCD\" Char Width 7", "col2=Prix Double" });
            File.WriteAllText(wks + "ucd.csv", "Code UCD,Prix\r\n\"A,1\",12.5\r\n B ,x\r\n");

            Assert.True(new AccesBD(trait.sDataConnexion).ImporterFichier(wks + "ucd.csv", "UCD", 1));

            Assert.Equal(new[] { "A,1|25", "B|" }, Lignes("SELECT [Code UCD], Prix * 2 FROM UCD ORDER BY 1"));
        }

        [Fact]
        public void UnFichierSansDescriptionNEstPasImporte()
        {
            string wks = trait.OCnfCur.sDirWks;
            File.WriteAllText(wks + "seul.txt", "a;b\r\n");

            Assert.False(bd.ImporterFichier(wks + "seul.txt", "SEUL", 1));
            Assert.False(bd.ImporterFichier(wks + "absent.txt", "SEUL", 1));
            Assert.False(bd.TableExists("SEUL"));
        }

        [Fact]
        public void LaChargeEnSoinsRattacheSesLignesAuxSejours()
        {
            // The stays (RSA_ADM, made by no visible code) and the table of an earlier run, which
            // the job drops first.
            bd.doREQ_ACT("CREATE TABLE RSA_ADM (NORSA LONG, NORSS TEXT(20), ADMNOSEJ TEXT(20), DATENT TEXT(10), DATSOR TEXT(10))");
            bd.doREQ_ACT("INSERT INTO RSA_ADM VALUES (11, 'RSS1', 'ADM1', '01/03/2024', '08/03/2024')");
            bd.doREQ_ACT("INSERT INTO RSA_ADM VALUES (12, 'RSS2', 'ADM2', '01/03/2024', '08/03/2024')");
            bd.doREQ_ACT("CREATE TABLE SIIPS_EXP (IDSIIPS COUNTER)");
            string siips = Directory.CreateDirectory(trait.OCnfCur.sDirApp + "siips").FullName;
            File.WriteAllLines(Path.Combine(siips, "a.txt"), new[]
            {
                "310000001;US1;RSS1;;01/03/2024;04/03/2024;10;5;2;0;1;;;;;;;;;;",
                "310000001;US2;;ADM2;02/03/2024;09/03/2024;3;3;3;;;;;;;;;;;;",   // exit after the stay's
            }, Encoding.Default);
            File.WriteAllLines(Path.Combine(siips, "b.txt"), new[] { "999999999;US3;RSS1;;01/03/2024;02/03/2024;1;1;1;;;;;;;;;;;;" }, Encoding.Default);

            new Chargeensoins { appconfig = trait.OCnfCur, sDataConnexion = trait.sDataConnexion }.TraitChargeEnSoins("310000001.2024.03", siips, "");

            // Linked by NUMRSS, by NUMADM, and not at all (another FINESS, file 2).
            Assert.Equal(new[] { "1|1|11|0|", "1|2|12|0|1", "2|1||" + "|" },
                Lignes("SELECT IDFICHIER, NUMLIGNE, NUMRSA, ERR_RATTACHMENTIMPOS, ERR_DATESORSTRICTSUPPMSI FROM SIIPS_EXP ORDER BY IDSIIPS"));
            Assert.Equal(new[] { "310000001;03;2024;0000000011;US1;3;10;5;2;0;1;;;;;;;;;;" },
                File.ReadAllLines(trait.OCnfCur.sDirWks + "siips_exp.txt"));
        }

        [Fact]
        public void LAncienneChargeEnSoinsSurUnRepertoireVideNeLitPasDeTableSiips()
        {
            // No SIIPS_EXP in the fresh database: nothing rebuilds it, so nothing may read it.
            string siips = Directory.CreateDirectory(trait.OCnfCur.sDirApp + "siips").FullName;

            new Chargeensoinsold { appconfig = trait.OCnfCur, sDataConnexion = trait.sDataConnexion }.TraitChargeEnSoins("310000001.2024.03", siips, "");

            Assert.False(File.Exists(trait.OCnfCur.sDirWks + "siipscorresp_err.txt"));
        }
    }
}
