using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using commun;
using configuration;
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
    }
}
