using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using configuration;
using Ini;
using Quatevia.Commun.ParametrageRepertoire;
using Xunit;
using ParamSettings = Quatevia.Commun.ParametrageRepertoire.Properties.Settings;

namespace AGRAF.Tests
{
    /// <summary>
    /// The main window's menus: logs, parameters, help.
    /// </summary>
    [Collection("FenetrePrincipale")]
    public class MenusTests
    {
        private static traitement.frTraitement Fenetre()
        {
            traitement.frTraitement fenetre = null;
            Fenetres.Executer(() => fenetre = new traitement.frTraitement(new string[0]));
            return fenetre;
        }

        private static System.Collections.Generic.List<string> Menu(traitement.frTraitement fenetre, string handler)
        {
            MethodInfo m = typeof(traitement.frTraitement).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
            return Fenetres.Executer(() => m.Invoke(fenetre, new object[] { fenetre, EventArgs.Empty }));
        }

        /// <summary>
        /// Lays the log a menu opens where the menu looks for it (the [NOM FICHIER] section of
        /// Agraf.ini, or the work, log and format folders) and returns its path.
        /// </summary>
        private static string PoseJournal(string rt, string handler, string cle)
        {
            IniFile ini = new IniFile(rt + "Agraf.ini");
            string fichier;
            switch (handler)
            {
                case "mnuLogAgraf_Click":
                    ini.IniWriteValue("_54", "_75", rt + "ref.txt");
                    fichier = rt + "AgrafLog.html";
                    break;
                case "mnuLogSej_Click": fichier = rt + "WksAgraf/LogSej0.txt"; break;
                case "mnuLogCs22_Click": fichier = rt + "AGRAF_V700/Logs/CS_2_2_LogOut.txt"; break;
                case "mnuLogCs11_Click": fichier = rt + "AGRAF_V700/Logs/CS_1_1_LogOut.txt"; break;
                case "mnuRecap_Click": fichier = rt + "SysAgraf/Fmt/gnAgrRcpENT.html"; break;
                default:
                    fichier = rt + "WksAgraf/" + cle;
                    ini.IniWriteValue("NOM FICHIER", cle, fichier);
                    break;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(fichier));
            File.WriteAllText(fichier, "journal");
            return fichier;
        }

        [Theory]
        [InlineData("mnuLogAgraf_Click", "")]
        [InlineData("mnuAgrafIn_Click", "AGRAF.in")]
        [InlineData("mnuFinessIn_Click", "FINESS.in")]
        [InlineData("mnuAgrafOut_Click", "AGRAF.out")]
        [InlineData("mnuFinessErr_Click", "FINESS.err")]
        [InlineData("mnuFinessLog_Click", "FINESS.log")]
        [InlineData("mnuFactAvecEtm_Click", "S-FactAvecETM.EAV")]
        [InlineData("mnuLogSej_Click", "")]
        [InlineData("mnuLogCs22_Click", "")]
        [InlineData("mnuLogCs11_Click", "")]
        [InlineData("mnuRecap_Click", "")]
        public void UnJournalPresentEstOuvertUnJournalAbsentDonneLeMessageDuProgramme(string handler, string cle)
        {
            string rt = DemarrageTests.NouveauRepertoireTravail();
            Directory.CreateDirectory(rt + "SysAgraf/Fmt");
            traitement.frTraitement fenetre = Fenetre();

            // No run yet: the log is not there (for the AGRAF log, Agraf.ini does not even name
            // the reference file beside which it is written) and the program says so.
            Assert.Equal(new[] { ": _132" }, Menu(fenetre, handler).Select(m => m.Trim()));

            // The log is there: it goes to the desktop's opener. None is on the PATH here, so
            // Util.Affiche says which file it could not show instead of ending the program.
            string fichier = PoseJournal(rt, handler, cle);
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", rt);
            try
            {
                var messages = Menu(fenetre, handler);
                Assert.Single(messages);
                Assert.StartsWith("Affichage: ", messages[0]);
                string montre = messages[0].Substring(messages[0].IndexOf("Impossible d'afficher le fichier ") + 33).Split('\n')[0].Trim();
                Assert.Equal(Path.GetFullPath(fichier), Path.GetFullPath(montre.Replace('\\', '/')));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            fenetre.Dispose();
        }

        /// <summary>
        /// Runs a step that saves the folder settings, then puts back what was saved before.
        /// </summary>
        private static void AvecParametresEnregistres(Action action)
        {
            ParamSettings s = ParamSettings.Default;
            string rt = s.RepertoireTravail, sauv = s.RepertoireSauvegarde;
            s.Reload();
            string rtDisque = s.RepertoireTravail, sauvDisque = s.RepertoireSauvegarde;
            try
            {
                action();
            }
            finally
            {
                ParamRepertoire.SaveParamRepertoire(rtDisque, sauvDisque, "");
                s.RepertoireTravail = rt;
                s.RepertoireSauvegarde = sauv;
            }
        }

        [Fact]
        public void LesRepertoiresEnregistresSontRelusTelsQuelsEtLaConfigurationLesPrend()
        {
            string rt = DemarrageTests.NouveauRepertoireTravail().TrimEnd('/');
            string sauv = Directory.CreateDirectory(rt + "/Transfert").FullName;
            AvecParametresEnregistres(() =>
            {
                // As FrmParam saves the folders picked in its boxes (no final separator).
                ParamRepertoire.SaveParamRepertoire(rt, sauv, "");
                ParamSettings.Default.RepertoireTravail = "";
                ParamSettings.Default.Reload();
                Assert.Equal(rt, ParamSettings.Default.RepertoireTravail);
                Assert.Equal(sauv, ParamSettings.Default.RepertoireSauvegarde);

                // The program's paths are built on it with the separator.
                OConfig config = new OConfig(Application.ExecutablePath);
                Assert.Equal(rt + "/", config.sDirApp);
                Assert.Equal(rt + "/SysAgraf/", config.sDirSys);
            });
        }

        [Fact]
        public void LaFenetreDesParametresNeRecopieRienQuandLesRepertoiresNontPasChange()
        {
            string rt = DemarrageTests.NouveauRepertoireTravail().TrimEnd('/');
            string sauv = Directory.CreateDirectory(rt + "/Transfert").FullName;
            AvecParametresEnregistres(() =>
            {
                // The folders as the window saved them from its boxes.
                ParamRepertoire.SaveParamRepertoire(rt, sauv, "");
                traitement.FrmParam param = new traitement.FrmParam();
                var epop = (Quatevia.ePOP3.Interface.Client.ConfigurationInterface)typeof(traitement.FrmParam)
                    .GetField("ePOPClientConfigurationInterface1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(param);
                epop.Configuration = new Quatevia.ePOP3.EPOPClientConfiguration { FichierUtilisateur = rt + "/epop.config" };
                param.Show();
                MethodInfo ok = typeof(traitement.FrmParam).GetMethod("BOUTONok_Click", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo annuler = typeof(traitement.FrmParam).GetMethod("BOUTONAnnuler_Click", BindingFlags.NonPublic | BindingFlags.Instance);
                TextBox travail = (TextBox)typeof(traitement.FrmParam).GetField("TRANSIA2Textbox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(param);

                // Cancel keeps the window open while the working folder box names no folder.
                travail.Text = rt + "/absent";
                Assert.Equal(new[] { "Il faut spécifier un répertoire correct pour les fichiers d'échanges.: Il faut spécifier un répertoire correct pour les fichiers d'échanges." },
                             Fenetres.Executer(() => annuler.Invoke(param, new object[] { null, EventArgs.Empty })).Select(m => m.Trim()));
                Assert.False(param.IsDisposed);

                // The same folders picked again (the picker gives no final separator): nothing
                // is copied, the program goes on and the window closes.
                travail.Text = rt;
                Assert.Empty(Fenetres.Executer(() => ok.Invoke(param, new object[] { null, EventArgs.Empty })));
                Assert.True(param.IsDisposed);
                Assert.Equal(rt, ParamSettings.Default.RepertoireTravail);
                Assert.True(File.Exists(rt + "/epop.config"));
            });
        }

        [Fact]
        public void LesParametresExportesPuisImportesReviennent()
        {
            string dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string rt = DemarrageTests.NouveauRepertoireTravail();
            ParamSettings.Default.RepertoireSauvegarde = rt + "Transfert";
            // The file name as mnuExportParam builds it from the folder picked.
            string fichier = dossier + @"\paramRepertoires.config";
            Assert.True(ParamRepertoire.ExporterParametre("_54", fichier));
            Assert.True(File.Exists(Path.Combine(dossier, "paramRepertoires.config")));

            AvecParametresEnregistres(() =>
            {
                ParamSettings.Default.RepertoireTravail = "/ailleurs/";
                ParamSettings.Default.RepertoireSauvegarde = "/ailleurs/Transfert";
                // As mnuImportParam: import, then the settings reloaded from what was saved.
                Assert.True(ParamRepertoire.ImporterParametre(Path.Combine(dossier, "paramRepertoires.config"), dossier + @"\AGRAF7_1"));
                ParamSettings.Default.Reload();
                Assert.Equal(rt, ParamSettings.Default.RepertoireTravail);
                Assert.Equal(rt + "Transfert", ParamSettings.Default.RepertoireSauvegarde);
            });

            // A file that is not an export is refused (mnuImportParam then shows its error).
            File.WriteAllText(Path.Combine(dossier, "autre.config"), "<autre/>");
            Assert.False(ParamRepertoire.ImporterParametre(Path.Combine(dossier, "autre.config"), dossier));
        }

        [Fact]
        public void AProposMontreLeNomEtLaVersion()
        {
            DemarrageTests.NouveauRepertoireTravail();
            traitement.frTraitement fenetre = Fenetre();
            var messages = Menu(fenetre, "mnuAPropos_Click");
            Assert.Equal(new[] { "A propos: AGRAF Version 7.3.9.0 OK" }, messages);
            fenetre.Dispose();
        }

        [Fact]
        public void LeManuelEstLivreACoteDuProgrammeEtSonAbsenceEstSignalee()
        {
            // The build lays the manual beside AGRAF.exe, where OConfig.sFicDoc looks for it.
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AGRAF.exe")));
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Doc/agraf.html")));

            // Here the executable is the test host, with no manual beside it: the program says so.
            DemarrageTests.NouveauRepertoireTravail();
            traitement.frTraitement fenetre = Fenetre();
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Doc/agraf.html")));
            Assert.Equal(new[] { "Affichage manuel: Impossible d'afficher le manuel utilisateur" },
                         Menu(fenetre, "mnuManuel_Click").Select(m => m.Trim()));
            fenetre.Dispose();
        }
    }
}
