using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using commun;
using configuration;
using Quatevia.Pmsi.Agraf;
using Xunit;
using ParamSettings = Quatevia.Commun.ParametrageRepertoire.Properties.Settings;

namespace AGRAF.Tests
{
    /// <summary>
    /// The program's start path: working folder, configuration, main window.
    /// </summary>
    [Collection("FenetrePrincipale")]
    public class DemarrageTests
    {
        /// <summary>
        /// A fresh working folder, as the first start lays it (the program's SysAgraf copied into
        /// it), set as the user's working folder.
        /// </summary>
        internal static string NouveauRepertoireTravail(bool avecSysAgraf = true)
        {
            string rt = Path.Combine(Path.GetTempPath(), "agraf-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(rt);
            if (avecSysAgraf)
            {
                Directory.CreateDirectory(rt + "Ressources");
                Directory.CreateDirectory(rt + "Tables");
                Quatevia.Commun.ParametrageRepertoire.ParamRepertoire.CopierVersRepertoire(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SysAgraf"), rt + "SysAgraf");
            }
            ParamSettings.Default.RepertoireTravail = rt;
            return rt;
        }

        private static T Champ<T>(object o, string nom)
        {
            return (T)o.GetType().GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void LaFenetrePrincipaleDemarreSurUnRepertoireNeuf()
        {
            NouveauRepertoireTravail();
            traitement.frTraitement fenetre = null;
            var messages = Fenetres.Executer(() => fenetre = new traitement.frTraitement(new string[0]));

            Assert.NotEmpty(Champ<MainMenu>(fenetre, "mainMenu").MenuItems);
            Assert.NotNull(Champ<Button>(fenetre, "btnTraitRsf"));
            var annees = Champ<ComboBox>(fenetre, "cboAnnee").Items;
            Assert.Equal("2016", annees[0]);
            Assert.Equal((DateTime.Now.Year + 1).ToString(), annees[annees.Count - 1]);
            // The period list is built from hidden texts (the step of the periods): with their
            // stand-in it stays empty and the program says so.
            Assert.Empty(Champ<ComboBox>(fenetre, "cboPeriode").Items);
            Assert.Contains(messages, m => m.Contains("41564"));

            // Load checks the installation; its signature is not there, so the program says so.
            messages = Fenetres.Executer(() => fenetre.Show());
            Assert.Contains(messages, m => m.Contains(Constantes.sNoFicSig));
            fenetre.Close();
        }

        [Fact]
        public void LesDossiersManquantsSontSignales()
        {
            NouveauRepertoireTravail(avecSysAgraf: false);
            var e = Assert.Throws<OException>(() => new OConfig(Application.ExecutablePath));
            Assert.Equal(Constantes.sMessAccesDossier, e.Message);

            string rt = NouveauRepertoireTravail(avecSysAgraf: false);
            Directory.CreateDirectory(rt + "SysAgraf");
            var config = new OConfig(Application.ExecutablePath);
            Assert.Equal(Constantes.sMessAppli, Assert.Throws<OException>(() => config.VerifDossiers()).Message);
            Assert.Equal(Constantes.sReprecFmt, Assert.Throws<OException>(() => config.sDirFmt).Message);
            // Work folders are made on demand.
            Assert.True(Directory.Exists(config.sDirWks));
        }

        // The working folders as Moteur.InitialiseRepTravailSvg sets them: from the user's
        // parameter file in the application data folder, else under that folder.
        [Fact]
        public void LesDossiersDeTravailSuiventLeFichierDeParametresDeLUtilisateur()
        {
            string svg = Path.Combine(Path.GetTempPath(), "agraf-" + Guid.NewGuid().ToString("N"));
            string fichier = Path.Combine(Rep.AppData, "user.par");
            Directory.CreateDirectory(Rep.AppData);
            File.WriteAllText(fichier, "[CONFIG]\nREPSAUVEGARDE=" + svg + "\n");
            bool initialise = false;
            try
            {
                Fenetres.Executer(() => initialise = Moteur.InitialiseRepTravailSvg());
                Assert.True(initialise);
                Assert.Equal(svg + "\\", Rep.Agraf);
                Assert.Equal(Rep.Bd + "geprorsa.mdb", Fic.bddAGraf);
            }
            finally
            {
                File.Delete(fichier);
            }
            Fenetres.Executer(() => initialise = Moteur.InitialiseRepTravailSvg());
            Assert.True(initialise);
            Assert.Equal(Rep.AppData + @"\QUATEVIA\AGRAF\", Rep.Agraf);
            Assert.Equal(Rep.Bd + "geprorsa.mdb", Fic.bddAGraf);
        }

        // A reference period setting missing (a configuration without it, in a domain of its
        // own): the period chosen is counted with the step the list was built with (CreaPeriode's
        // fallback), not with 0.
        [Fact]
        public void LaPeriodeChoisieSeCompteAuPasDeLaListeSansReglage()
        {
            string fichier = Path.Combine(Path.GetTempPath(), "agraf-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(fichier, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
                .Replace("<add key=\"" + StringTable.StringTable.Get(41780) + "\"", "<add key=\"absent\""));
            AppDomain domaine = AppDomain.CreateDomain("sans-reglage", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = fichier });
            domaine.DoCallBack(PeriodeChoisie);
            Assert.Equal((2 * Convert.ToInt32(StringTable.StringTable.Get(41468))).ToString(), domaine.GetData("periode"));
            // The domain stays loaded: under Mono, unloading one that made a control ends the test host.
            File.Delete(fichier);
        }

        static void PeriodeChoisie()
        {
            var periodes = new ComboBox();
            periodes.Items.AddRange(new object[] { "1", "2", "3" });
            periodes.SelectedIndex = 1;
            AppDomain.CurrentDomain.SetData("periode", new OGestionInterface().RenvoiPer(periodes));
        }
    }
}
