using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using configuration;
using ETAPESTT;
using QUATEVIA.API.PP.UTILS.BD;
using Xunit;

namespace AGRAF.Tests
{
    /// <summary>
    /// "Traitement UM": import and checks of the UM file, the UM entry form, CREAT.csv and its
    /// signature mf.sgn. The establishment 999000001 has the geographic sites 999000002 and
    /// 999000003 in the shipped LISTEFINESS.csv.
    /// </summary>
    [Collection("FenetrePrincipale")]
    public class TraitUMTests
    {
        const string Finess = "999000001";
        const string NomTraitement = Finess + ".2016.3";

        /// <summary>
        /// A TraitUM on a fresh working folder, set up as btnTraitUm_Click does (the main window's
        /// Load writes importUM first). Nothing in the program writes the INI keys [fileMra] that
        /// TraitUM.GetTtFileName reads for the year of the dates: they are written here.
        /// </summary>
        static TraitUM NouveauTraitUM()
        {
            DemarrageTests.NouveauRepertoireTravail();
            var config = new OConfig(Application.ExecutablePath);
            var ini = new Ini.IniFile(config.IniFile);
            ini.IniWriteValue("fileMra", "fileMra", Finess);
            ini.IniWriteValue("fileMra", "annee", "2016");
            ini.IniWriteValue("fileMra", "mois", "3");
            var t = new TraitUM { OCnfCur = config };
            t.AjoutConfigFmt();
            t.sFiness = Finess;
            t.sAnnee = "2016";
            t.sPeriode = "3";
            t.Initialise();
            return t;
        }

        /// <summary>A line of the UM file as _UM.fmt describes it (42 characters).</summary>
        static string LigneUm(string um, string finessGeo, string cmd, string mode, string typ, string date, string realise)
        {
            return um.PadRight(4) + finessGeo.PadRight(9) + "2016" + "03" + cmd.PadRight(3) + mode.PadRight(3) + typ.PadRight(6) + date.PadRight(8) + realise.PadLeft(3);
        }

        /// <summary>An RSS line: FINESS at 16, UM at 87, bed type at 91, date in the UM at 93.</summary>
        static string LigneRss(string um, string date)
        {
            return "1101C041 120000" + Finess + "019" + "RSS1".PadRight(20) + "ADM1".PadRight(20) + "0000000001" + "01011950" + "1"
                + um + "  " + date + "8 " + date + "8 " + new string(' ', 60);
        }

        static void Appelle(object o, string methode)
        {
            o.GetType().GetMethod(methode, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        static T Champ<T>(object o, string nom)
        {
            return (T)o.GetType().GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void LeTraitementUmEcritCreatEtSaSignature()
        {
            TraitUM t = NouveauTraitUM();
            OConfig config = t.OCnfCur;
            string rss = Path.Combine(config.sDirWks, "rss.txt");
            File.WriteAllText(rss, LigneRss("1001", "01012016") + "\r\n", Encoding.Default);
            string fichierUm = Path.Combine(config.sDirWks, "um.txt");
            File.WriteAllText(fichierUm, LigneUm("1001", "999000002", "CRE", "1", "906100", "01012016", "10") + "\r\n", Encoding.Default);
            // What the cleaning of the RSS file (EtapTrait.CreaFicEpur) leaves in the logs.
            File.WriteAllText(config.sDirLog + "main_AGRAF.log", "RSS\r\n", Encoding.Default);

            t.SejourFileEntry = rss;
            t.SejourFileUtl = rss;
            t.SupprTabTemp();
            t.UmFileEntry = fichierUm;
            t.InitLogImportUm(config.sDirLog, NomTraitement);
            Assert.True(t.TraitUmFic2Tab("", fichierUm));
            Assert.True(t.TraitImportUm(config.sDirLog, NomTraitement));
            Assert.Contains("conformes : 1", File.ReadAllText(config.sDirWks + "recapImport.txt", Encoding.Default));
            // The table of the UMs kept is a hidden text: the UM file's branch stops here.
            Assert.ThrowsAny<Exception>(() => t.CreaTabDef(AGRAF.Properties.Resources._209));

            // The stays' branch, as the handler runs it when the UM file is left out.
            Assert.True(t.TraitUmFic2Tab(rss, ""));
            t.CreaTableInter();
            // The form's mode is a hidden text ("_116"), neither CRE nor MAJ: the grid starts empty
            // and the UMs are entered by hand.
            var form = new UtilRecUM.RecordingForm(AGRAF.Properties.Resources._116) { OCnfCur = config, OTraitCurr = t };
            var messages = Fenetres.Executer(() =>
            {
                form.Initialise();
                form.Show(); // "Ajouter" clicks "Modifier", which a hidden form ignores
                // The shipped database's UM types, and the modes of the type chosen.
                Assert.Equal(49, Champ<ComboBox>(form, "comboRefFiness").Items.Count);
                Champ<ComboBox>(form, "comboRefFiness").SelectedIndex = 0;
                Assert.Equal(new[] { "1", "3", "4", "5", "J", "P" }, ((DataTable)Champ<ComboBox>(form, "comboModHosp").DataSource).Rows.Cast<DataRow>().Select(r => (string)r["ValueMode"]));
                Champ<ComboBox>(form, "comboUmPst").SelectedValue = "1001";
                Champ<ComboBox>(form, "comboFinessEpmsi").Text = "999000002";
                Champ<ComboBox>(form, "comboModHosp").SelectedValue = "1";
                Champ<TextBox>(form, "textDateEntree").Text = "01012016";
                Champ<TextBox>(form, "textNbMemeCar").Text = "10";
                Appelle(form, "buttonModifier_Click");
                // "Ajouter" on a unit not in the grid adds it as "Modifier" does.
                Champ<ComboBox>(form, "comboUmPst").SelectedValue = "1002";
                Champ<ComboBox>(form, "comboModHosp").SelectedValue = "J";
                Appelle(form, "buttonAjouter_Click");
                Appelle(form, "buttonAnnuler_Click");
            });
            Assert.True(form.bResEnrgt, string.Join(" | ", messages));

            t.CreaFicExpUm();
            t.CreaSignFicUm();
            // Bytes as written: the first record starts the file (no byte-order mark).
            Assert.Equal("1001999000002" + "1  " + "01012016" + "010" + " " + Environment.NewLine + "1002999000002" + "J  " + "01012016" + "010" + " " + Environment.NewLine,
                Encoding.Default.GetString(File.ReadAllBytes(config.sDirWks + "CREAT.csv")));
            Assert.True(File.Exists(config.sDirWks + "mf.sgn"));
            Assert.True(t.VerifSignFicUm());
            File.AppendAllText(config.sDirWks + "CREAT.csv", "1002");
            Assert.False(t.VerifSignFicUm());
        }

        [Fact]
        public void LImportRejetteTypeEtModeInconnusEtUneUmEnDoubleALaMemeDate()
        {
            TraitUM t = NouveauTraitUM();
            OConfig config = t.OCnfCur;
            string fichierUm = Path.Combine(config.sDirWks, "um.txt");
            File.WriteAllLines(fichierUm, new[]
            {
                LigneUm("1001", "999000002", "CRE", "1", "906100", "01012016", "10"),
                LigneUm("1002", "999000002", "CRE", "X", "906100", "01012016", "10"),
                LigneUm("1003", "999000002", "CRE", "3", "906100", "01022016", "5"),
                LigneUm("1003", "999000002", "CRE", "3", "906100", "01022016", "6"),
                LigneUm("1004", "999000002", "CRE", "3", "999999", "01012016", "1"),
            }, Encoding.Default);
            File.WriteAllText(config.sDirLog + "main_AGRAF.log", "", Encoding.Default);
            t.InitLogImportUm(config.sDirLog, NomTraitement);

            Assert.True(t.TraitUmFic2Tab("", fichierUm));
            Assert.True(t.TraitImportUm(config.sDirLog, NomTraitement));

            string[] rejets = File.ReadAllLines(config.sDirLog + NomTraitement + ".log", Encoding.Default).Where(l => l.StartsWith("UM :")).ToArray();
            Assert.Equal(3, rejets.Length);
            Assert.StartsWith("UM : 1004 ", rejets[0]);
            Assert.EndsWith("CodeErreur 0291", rejets[0]);
            Assert.StartsWith("UM : 1002 ", rejets[1]);
            Assert.StartsWith("UM : 1003 ", rejets[2]);
            Assert.Contains("non conformes : 3", File.ReadAllText(config.sDirWks + "recapImport.txt", Encoding.Default));
            var valides = new BDLib(t.sDataConnexion).doREQ_SEL_DT("SELECT * FROM IMPORT_TMP_TAB_VALIDE WHERE um = '1003'", "t");
            Assert.Empty(valides.Rows);
        }

        [Theory]
        [InlineData("1001", "999000002", "1", "01/01/2016", null)]
        [InlineData(null, null, null, null, "Il existe 0 Possibles")]
        [InlineData("1001", "12345", "1", "01/01/2016", "Finess non Valides")]
        [InlineData("1001", "999000009", "1", "01/01/2016", "FINESS Géographiques non Valides")]
        [InlineData("01INFM", "999000002", "1", "", "Pas de date effet")]
        [InlineData("1001", "999000002", "", "01/01/2016", "Mode d'hospi non valide")]
        public void LaValidationFinaleRefuseLesUmIncompletesOuHorsEtablissement(string um, string finessGeo, string mode, string date, string refus)
        {
            TraitUM t = NouveauTraitUM();
            t.RenvoiTabRef();
            if (um != null)
            {
                new BDLib(t.sDataConnexion).doREQ_ACT("INSERT INTO GRID_ENERGT (um, modeHospit, realise, datEffet, finess, cmd) VALUES ('" + um + "', '" + mode + "', '', '" + date + "', '" + finessGeo + "', '')");
            }
            // The program's OleDbConnection (the stand-in compiled into it) by its name: the name
            // alone is also the framework's.
            object connexion = Activator.CreateInstance(typeof(TraitUM).Assembly.GetType("System.Data.OleDb.OleDbConnection"), t.sDataConnexion);
            bool valide = false;
            var messages = Fenetres.Executer(() => valide = (bool)typeof(TraitUM).GetMethod("UmExhaustif").Invoke(t, new[] { connexion, t }));

            Assert.Equal(refus == null, valide);
            if (refus != null)
            {
                Assert.Contains(messages, m => m.Contains(refus));
            }
            else
            {
                Assert.Contains(messages, m => m.StartsWith("Affichage Recap Import UM"));
            }
        }

        [Fact]
        public void LaSaisieSurUneGrilleVideNePlantePasEtSignaleLAjoutImpossible()
        {
            TraitUM t = NouveauTraitUM();
            var form = new UtilRecUM.RecordingForm(AGRAF.Properties.Resources._116) { OCnfCur = t.OCnfCur, OTraitCurr = t };
            var messages = Fenetres.Executer(() =>
            {
                form.Initialise();
                form.Show();
                // A click on the empty grid leaves the entry fields as they are.
                Appelle(form, "dataGrid_Click");
                Champ<ComboBox>(form, "comboRefFiness").SelectedIndex = 0;
                Champ<ComboBox>(form, "comboUmPst").SelectedValue = "1001";
                Champ<ComboBox>(form, "comboFinessEpmsi").Text = "999000002";
                Champ<ComboBox>(form, "comboModHosp").SelectedValue = "1";
                Champ<TextBox>(form, "textDateEntree").Text = "01012016";
                // "Ajouter" has no grid row to change: the user is told so.
                Appelle(form, "buttonAjouter_Click");
            });
            Assert.Single(messages, m => m.StartsWith("Attention !: "));
        }

        [Fact]
        public void LeRapportXmlDesUmEstBienForme()
        {
            TraitUM t = NouveauTraitUM();
            new BDLib(t.sDataConnexion).doREQ_ACT("INSERT INTO IMPORT_TMP (um, finess, annee, periode, cmd, modeHospit, typAutorisation, datEffet, realise) VALUES ('1001', '999000002', '2016', '03', 'CRE', '1', '906100', '01012016', '10')");
            new AffichUM { OCnfCur = t.OCnfCur, OTraitUM = t }.Initialise();
            var xml = new System.Xml.XmlDocument { XmlResolver = null };
            xml.Load(t.OCnfCur.sDirFmt + "TstTERR.XML");
            Assert.Equal("1001", xml.SelectSingleNode("//um").InnerText);
        }
    }
}
