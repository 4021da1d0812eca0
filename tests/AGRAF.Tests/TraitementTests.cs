using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using commun;
using configuration;
using ETAPESTT;
using Xunit;
using ParamSettings = Quatevia.Commun.ParametrageRepertoire.Properties.Settings;
using Res = AGRAF.Properties.Resources;

namespace AGRAF.Tests
{
    /// <summary>
    /// The processing engine ("Traitement RSF"), run behind the installation signature check as
    /// LanceTraitement runs it, on a fresh working folder.
    /// </summary>
    [Collection("FenetrePrincipale")]
    public class TraitementTests
    {
        const string Finess = "999000001", Annee = "2013", Periode = "3";

        readonly OConfig config;
        readonly EtapTrait etap;

        public TraitementTests()
        {
            DemarrageTests.NouveauRepertoireTravail();
            config = new OConfig(Application.ExecutablePath);
            // The frTraitement constructor's engine, with the entry the window makes (LanceTraitement).
            etap = new EtapTrait { OCnfCur = config, sFINESS = Finess, sANNEE = Annee, sPERIODE = Periode, sSgnAPP = "signature" };
        }

        static void Appeler(object o, string methode, params object[] arguments)
        {
            try
            {
                o.GetType().GetMethod(methode, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>A TraitUM as btnTraitRsf_Click makes it.</summary>
        TraitUM TraitUm()
        {
            var traitUm = new TraitUM { OCnfCur = config };
            traitUm.Initialise();
            return traitUm;
        }

        static void Progression()
        {
            Quatevia.Suivi.ProgressBarMainForm = new ProgressBar();
            Quatevia.Suivi.MsgLabel = new Label();
            Quatevia.Suivi.Init();
        }

        [Fact]
        public void LeTraitementSArreteAuGroupageFauteDuRssDeTravail()
        {
            // btnTraitRsf_Click, no-RSS mode: progress, folders, blank entry files, the TraitUM.
            Quatevia.Pmsi.Agraf.Rep.Agraf = config.sDirApp + "\\";
            Quatevia.Pmsi.Agraf.Moteur.Finess = Finess;
            Progression();
            config.RefreshDossiers();
            string rssTrait = config.sDirWks + Res._125;
            foreach (string vierge in new[] { Res._125, Res._106, Res._107 })
                File.Create(config.sDirWks + vierge).Close();
            string rsf = config.sDirApp + "factures.rsf";
            File.WriteAllLines(rsf, new[] { "A" + Finess + "0000000001" + new string(' ', 60) + "01032013" + "1" }, Encoding.Default);
            File.WriteAllLines(config.sDirApp + "um.txt", new[] { "0001" + Finess + Annee + "03" + "01 " }, Encoding.Default);
            // The transmission clients' ini keys that GestLog reads (the installation's, not the engine's).
            new Ini.IniFile(config.IniFile).IniWriteValue(Session.sSectionAppli, Session.sClentLocalCourant, config.sDirApp + "ClientLocal.log");

            // LanceTraitement's calls.
            etap.OTraitCur = TraitUm();
            etap.MajParam(true);
            etap.Initialise();
            etap.EcritIniAgraf("");
            etap.RssTraitFile = rssTrait;
            etap.g_Fact = rsf;
            etap.RsfEntryFile = rsf;
            etap.UmEntryFile = config.sDirApp + "um.txt";
            string epur = null;
            long retour = 0;
            // The kinds of CreaFicEpur are hidden texts: the RSF kind matches none, so nothing is
            // read and it returns -1 with no file, and LanceTraitement goes on to Traitement
            // without the billing steps.
            var messages = Fenetres.Executer(() => retour = etap.CreaFicEpur(rsf, out epur, Res.sFicRSFTemp));
            Assert.Equal(-1L, retour);
            Assert.Equal("", epur);

            OException erreur = null;
            messages = Fenetres.Executer(() => erreur = Assert.Throws<OException>(() =>
                etap.Traitement(rssTrait + Res._218, config.sDirApp + @"\FACT2", config.sDirWks + Res._107, "", "")));

            // Step 1 stops in GENRSA: the RSS to group is the work RSS with a hidden suffix
            // (Resources._218), a file that only the steps skipped above write.
            Assert.Equal("erreur de'traitement : " + Environment.NewLine + "Erreur traitement GENRSA." + Environment.NewLine + "Problème ouverture d'un fichier", erreur.Message);
            string[] suivi = File.ReadAllLines(config.sDirApp + "\\" + Finess + "_SUIVI.txt", Encoding.Default);
            Assert.Single(suivi);
            Assert.StartsWith("Etape : 1 - ", suivi[0]);
            // It read the paths EcritIniAgraf wrote (EcritGlobales).
            Assert.Equal(config.sDirSauvOut + "\\...GENERALLOG.ARM", etap.g_FicMerge);
            // finally: the logs gathered beside the local client; the entry files saved in IN are
            // gone with the work folders.
            Assert.True(File.Exists(config.sDirApp + "Diag_" + Finess + "_ClientLocal.log"));
            Assert.Empty(Directory.GetFiles(config.sDirSauvIn));
            Assert.Empty(messages);
        }

        [Fact]
        public void LesErreursDeGenrsaSontChargeesPuisReecritesEnLargeurFixe()
        {
            // Step 4's first calls on a genrsa.err (the IPP and NDA of the stays, '*' between).
            etap.OTraitCur = TraitUm();
            string err = config.sDirApp + "GENERRESG/genprog/usr/genrsa.err";
            Directory.CreateDirectory(Path.GetDirectoryName(err));
            File.WriteAllLines(err, new[] { "IPP2*NDA2", "IPP1*NDA1", "IPP2*NDA2" }, Encoding.Default);

            Appeler(etap, "ImportLogAndTable", err, "QuateviaSSTblJSN61");
            Appeler(etap, "ExportFixedWidthRecords", err, "QuateviaSSTblJSN61");

            // One line per stay, in order: FINESS, period, year, IPP on 10, NDA.
            Assert.Equal(new[] { Finess + Periode + Annee + "IPP1      NDA1", Finess + Periode + Annee + "IPP2      NDA2" }, File.ReadAllLines(err, Encoding.Default));
            Assert.False(File.Exists(Path.GetDirectoryName(err) + "/import.ini"));
        }

        [Fact]
        public void LaSauvegardeZippeInEtOutEtSigneLeTraitement()
        {
            string sauvegardes = Directory.CreateDirectory(config.sDirApp + "Sauvegardes").FullName;
            ParamSettings.Default.RepertoireSauvegarde = sauvegardes;
            File.WriteAllText(config.sDirSauvIn + "entree.rss", "RSS");
            File.WriteAllText(config.sDirSauvOut + "sortie.RSA", "RSA");
            File.WriteAllText(config.sDirLog + Finess + ".log", "log");
            etap.MajParam(false);
            etap.Initialise();

            Appeler(etap, "CollectBackupFiles");

            string[] zips = Directory.GetFiles(sauvegardes).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(2, zips.Length);
            Assert.StartsWith("CNAM" + Finess + "." + Annee + "." + Periode + "_", zips[0]);
            Assert.StartsWith("DAT" + Finess + "." + Annee + "." + Periode + "_", zips[1]);
            using (var dat = ZipFile.OpenRead(Path.Combine(sauvegardes, zips[1])))
                Assert.Equal(new[] { "entree.rss" }, dat.Entries.Select(e => e.Name));
            using (var cnam = ZipFile.OpenRead(Path.Combine(sauvegardes, zips[0])))
                Assert.Equal(new[] { Finess + ".log", "sortie.RSA" }, cnam.Entries.Select(e => e.Name).OrderBy(n => n));

            string[] signature = File.ReadAllLines(config.sDirSauvOut + "SIGDATIM.txt", Encoding.Default);
            // The fingerprint of the saved files in name order (the .txt left out), the tables'
            // version, the anonymous count.
            Assert.Equal(UtilPOP.ControlIntegrite.CalculVersion(new[] { config.sDirSauvOut + Finess + ".log", config.sDirSauvIn + "entree.rss", config.sDirSauvOut + "sortie.RSA" }), signature[0]);
            Assert.Matches("^[0-9a-f]{32}$", signature[1]);
            Assert.Equal("0", signature[2]);
            Assert.StartsWith("Fichier de sauvegarde correspondant au traitement " + Finess + "." + Annee + "." + Periode + "_", signature[3]);
            Assert.Equal("Version du logiciel utilisée : 7.3.9.0", signature[5]);
        }

        [Fact]
        public void UneSignatureEnEchecNeLaissePasSesCopiesALaSuivante()
        {
            var sauvegarde = new sauvegarde.OSauvegarde { OConfCurr = config };
            File.WriteAllText(config.sDirSauvIn + "entree.rss", "RSS");
            File.WriteAllText(config.sDirSauvOut + "entree.rss", "RSS");

            // The same name in IN and OUT: the second copy into the temporary folder fails.
            Assert.ThrowsAny<Exception>(() => sauvegarde.CreaFicSignDatim(new[] { config.sDirSauvIn + "entree.rss" }, new[] { config.sDirSauvOut + "entree.rss" }));
            Assert.False(Directory.Exists(config.sDirWks + @"\SCHEMA'"));

            sauvegarde.CreaFicSignDatim(new[] { config.sDirSauvIn + "entree.rss" }, new string[0]);
            Assert.Equal(UtilPOP.ControlIntegrite.CalculVersion(new[] { config.sDirSauvIn + "entree.rss" }),
                File.ReadAllLines(config.sDirSauvOut + "SIGDATIM.txt", Encoding.Default)[0]);
        }

        [Theory]
        [InlineData(false, "NORMAL.DIFFUSION.CNT2", "ATU01.CNI")]
        [InlineData(true, "PRIVE.DIFFUSION.CNT1PRIVE", "ATUPRIVE01.CNI")]
        public void LExportFaitUneArchiveEtSaDescriptionParPaquet(bool dialyse, string second, string atu)
        {
            foreach (string f in new[] { "RSA01.COU", "RSA02.COU", "RSS01.COX", atu, "SIGDATIM.txt" })
                File.WriteAllText(config.sDirSauvOut + f, f);
            etap.MajParam(dialyse);
            etap.Initialise();

            Appeler(etap, "ExportArchives");

            string nom = config.sDirExp + "\\" + Finess + "." + Annee + "." + Periode + ".";
            using (var cnt1 = ZipFile.OpenRead(nom + "NORMAL.DIFFUSION.CNT1.zip"))
                Assert.Equal(new[] { "RSA01.COU", "RSS01.COX", "SIGDATIM.txt" }, cnt1.Entries.Select(e => e.Name).OrderBy(n => n));
            using (var cnt2 = ZipFile.OpenRead(nom + second + ".zip"))
                Assert.Equal(new[] { atu, "SIGDATIM.txt" }, cnt2.Entries.Select(e => e.Name).OrderBy(n => n));
            // Beside each archive, the .xml the export and send buttons look for.
            Assert.Equal(2, Directory.GetFiles(config.sDirExp, "*.xml").Length);
            var description = new System.Xml.XmlDocument();
            description.Load(nom + "NORMAL.DIFFUSION.CNT1.xml");
            Assert.Equal(Finess, description.SelectSingleNode("/archive/finess").InnerText);
            Assert.Equal("AGRAF v7.3.9.0", description.SelectSingleNode("/archive/applicationGeneratrice").InnerText);
            Assert.Equal("signature", description.SelectSingleNode("/archive/signature").InnerText);
            Assert.Equal(nom + "NORMAL.DIFFUSION.CNT1.zip;" + nom + second + ".zip;", etap.sFicExp);
        }

        [Fact]
        public void LeSuiviAvanceDEtapeEnEtapeEtLesNoteDansSonFichier()
        {
            Quatevia.Pmsi.Agraf.Rep.Agraf = config.sDirApp;
            Quatevia.Pmsi.Agraf.Moteur.Finess = Finess;
            var barre = new ProgressBar();
            var message = new Label();
            Quatevia.Suivi.ProgressBarMainForm = barre;
            Quatevia.Suivi.MsgLabel = message;
            Quatevia.Suivi.Init();
            Assert.Equal(14, barre.Maximum);

            Quatevia.Suivi.Renseigne(3, "Couplage");
            Assert.Equal(3, barre.Value);
            Assert.Equal("Couplage", message.Text);
            // A step beyond the last one is refused by the bar, before anything is written.
            Assert.Throws<ArgumentOutOfRangeException>(() => Quatevia.Suivi.Renseigne(15, "trop"));
            Quatevia.Suivi.TraitementFini();

            string[] lignes = File.ReadAllLines(config.sDirApp + Finess + "_SUIVI.txt", Encoding.Default);
            Assert.Equal(2, lignes.Length);
            Assert.StartsWith("Etape : 3 - Couplage /heureDebut: ", lignes[0]);
            Assert.StartsWith("temps total : ", lignes[1]);
            Assert.Equal(14, barre.Value);
        }

        [Fact]
        public void LeDiagnosticRangeChaqueJournalDesDoublonsSousSaCle()
        {
            // The logs of the stays with a duplicate (WriteTraitReport): the processing log and
            // the error log, renamed by GestLog to the paths that the SESSION keys give.
            var ini = new Ini.IniFile(config.IniFile);
            ini.IniWriteValue(Session.sSectionAppli, Session.sClentLocalCourant, config.sDirApp + "ClientLocal.log");
            ini.IniWriteValue(Session.sSectionAppli, Session.sClentLogErreur, config.sDirApp + "erreurs.log");
            ini.IniWriteValue(Session.sSectionAppli, Session.sClentLogTraitement, config.sDirApp + "traitement.log");
            File.WriteAllText(etap.sLogSejDblTra, "traitement");
            File.WriteAllText(etap.sLogSejDblTraErr, "erreurs");

            etap.GestLog();

            Assert.Equal("erreurs", File.ReadAllText(config.sDirApp + "erreurs.log"));
            Assert.Equal("traitement", File.ReadAllText(config.sDirApp + "traitement.log"));
        }

        [Fact]
        public void LImportDesSejoursNonAutorisesGardeUneLigneParSejour()
        {
            etap.OTraitCur = TraitUm();
            string fichier = config.sDirApp + "fSION.txt";
            File.WriteAllLines(fichier, new[] { "IPP1*NDA1*8*RAC1", "IPP2*NDA2*9*RAC2", "IPP1*NDA1*8*RAC1", "IPP3**9*RAC3" }, Encoding.Default);

            Appeler(etap, "ImportFileToTable", fichier, "DOSSIER_UM");

            // One row per stay: the repeated one once, the one with no NDA dropped.
            var dossiers = new QUATEVIA.API.PP.UTILS.BD.BDLib(etap.OTraitCur.sDataConnexion).doREQ_SEL_DT("SELECT IPP, NDA, RACINEFICHIER FROM DOSSIER_UM ORDER BY IPP", "DOSSIER_UM");
            Assert.Equal(new[] { "IPP1 NDA1 RAC1", "IPP2 NDA2 RAC2" }, dossiers.Rows.Cast<System.Data.DataRow>().Select(r => string.Join(" ", r.ItemArray)));
        }

        [Theory]
        [InlineData("ExportTraitFile")]
        [InlineData("ExportTraitFileCompact")]
        public void UnExportDeFacturesEnEchecNeLaissePasDeFichierDeSortie(string methode)
        {
            // The export's query is a hidden text: with the stand-in it fails, after the files of
            // the export were opened.
            etap.OTraitCur = TraitUm();
            string rsf = config.sDirApp + "factures.rsf";
            File.WriteAllLines(rsf, new[] { "A" + Finess + "0000000001" + new string(' ', 60) + "01032013" + "1" }, Encoding.Default);

            Assert.Throws<OException>(() => Appeler(etap, methode, rsf));

            Assert.False(File.Exists(rsf + StringTable.StringTable.Get(52126)));
        }

        [Fact]
        public void LesFichiersDeSortieDuFinessSontMisAuFormat()
        {
            string rsa = Finess + "219" + new string('x', 38) + "00" + new string('y', 71) + "0" + new string('z', 92);
            string rsfa = "0123456789B" + new string('b', 100) + "31012013";
            File.WriteAllLines(config.sDirSauvOut + Finess + ".RSA", new[] { rsa });
            string entree = "0123456789A" + new string('a', 96) + "01012013" + new string('t', 32);
            File.WriteAllLines(config.sDirSauvOut + Finess + ".RSFA", new[] { entree, rsfa });
            File.WriteAllLines(config.sDirSauvOut + "999999999.RSA", new[] { rsa });

            Appeler(etap, "PadOutputFiles");

            Assert.Equal("220", File.ReadAllLines(config.sDirSauvOut + Finess + ".RSA")[0].Substring(9, 3));
            Assert.Equal("0123456789B" + new string('b', 10) + "   30" + new string('b', 90), File.ReadAllLines(config.sDirSauvOut + Finess + ".RSFA")[1]);
            Assert.Equal(rsa, File.ReadAllLines(config.sDirSauvOut + "999999999.RSA")[0]);
        }

        // The export's bounds of the period (PmsiExporter): the WHERE clause follows the table,
        // the stays' condition follows it, and the query's parentheses close.
        [Fact]
        public void LesBornesDeLaPeriodeSontDesRequetesCompletes()
        {
            foreach (string sql in new[] { Quatevia.Pmsi.Agraf.Utils.reqBorneHaute("MED_PAT_EXP", "DATEDISP", Periode, Annee),
                                           Quatevia.Pmsi.Agraf.Utils.reqBorneBasse("MED_PAT_EXP", "DATEDISP", Periode, Annee) })
            {
                Assert.StartsWith("SELECT * FROM MED_PAT_EXP WHERE (DATEDISP", sql);
                Assert.EndsWith("  AND cpteNR in (select cpteNR from med_pat where ((DATEDEBSEJ <= #2013-03-31# AND DATEDEBSEJ >= #2013-01-01#)))", sql);
                Assert.Equal(sql.Count(c => c == '('), sql.Count(c => c == ')'));
                Assert.DoesNotContain("#DATEDISP#", sql);
            }
        }
    }
}
