using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using EpopPlateforme;
using GestionArchivePop;
using Quatevia.ePOP3;
using Quatevia.ePOP3.Interface.Client;
using Xunit;
using Constantes = configuration.Constantes;

namespace AGRAF.Tests
{
    // Même collection que les autres tests qui posent le dossier de travail (réglage partagé) et
    // ouvrent la fenêtre principale : ils ne tournent pas en même temps.
    [Collection("FenetrePrincipale")]
    public class Epop3Tests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "epop3-" + Guid.NewGuid().ToString("N"));

        public Epop3Tests()
        {
            Directory.CreateDirectory(_dossier);
        }

        public void Dispose()
        {
            Directory.Delete(_dossier, true);
        }

        // Une archive du dossier d'export, comme l'écrit le traitement (ePOPArchive) : le zip
        // d'un fichier de 200 Ko et sa description XML, qui est ce que le panier reçoit.
        private Basket PanierDUneArchive(Basket panier)
        {
            string donnees = Path.Combine(_dossier, "RSA.txt");
            byte[] octets = new byte[200 * 1024];
            new Random(7).NextBytes(octets);
            File.WriteAllBytes(donnees, octets);
            ePOPArchive archive = new ePOPArchive
            {
                Finess = "123456789", Annee = "2024", Periode = "3",
                RepertoireTemporaire = Path.Combine(_dossier, "ARCH"),
                ArchiveFilePath = Path.Combine(_dossier, "123456789.2024.3.zip")
            };
            archive.ajoutFichier(donnees);
            archive.construitArchive();
            panier.AddFile(Path.Combine(_dossier, "123456789.2024.3.xml"));
            return panier;
        }

        [Fact]
        public void ExportCopieLArchiveEtSaDescriptionDansLeDossierChoisi()
        {
            Basket panier = PanierDUneArchive(new Basket(""));
            string cible = Directory.CreateDirectory(Path.Combine(_dossier, "export")).FullName;

            panier.Export(cible);

            string[] noms = { "123456789.2024.3.xml", "123456789.2024.3.zip" };
            Assert.Equal(noms, Directory.GetFiles(cible).Select(Path.GetFileName).OrderBy(n => n));
            foreach (string nom in noms)
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(_dossier, nom)), File.ReadAllBytes(Path.Combine(cible, nom)));
            }
        }

        // L'adresse et le port enregistrés par l'onglet ePOP de la fenêtre des paramètres (son Ok)
        // sont ceux de la configuration que fait la fenêtre principale, par laquelle le panier part.
        [Fact]
        public void EnvoiALaPlateformeDeLOngletEPopArriveEntier()
        {
            string recus = Path.Combine(_dossier, "recus");
            Plateforme plateforme = new Plateforme(0, recus);
            plateforme.Demarrer();
            string donneesUtilisateur = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_dossier, "config"));
            try
            {
                using (ConfigurationInterface onglet = new ConfigurationInterface { Configuration = new EPOPClientConfiguration() })
                {
                    onglet.Controls["txtAdresse"].Text = "127.0.0.1";
                    onglet.Controls["txtPort"].Text = plateforme.Port.ToString();
                    onglet.ConfigurationFromScreen();
                    onglet.ConfigurationToFile();
                }
                EPOPClientConfiguration config = new EPOPClientConfiguration();
                Basket panier = PanierDUneArchive(new Basket());

                Task envoi = Task.Run(() => ClientTransmitter.TransmitBasket(panier, config));
                Assert.True(envoi.Wait(TimeSpan.FromSeconds(30)), "envoi non terminé en 30 s");

                string[] arrives = Directory.GetFiles(recus, "*", SearchOption.AllDirectories);
                Assert.Equal(2, arrives.Length);
                foreach (string fichier in arrives)
                {
                    Assert.Equal(File.ReadAllBytes(Path.Combine(_dossier, Path.GetFileName(fichier))), File.ReadAllBytes(fichier));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", donneesUtilisateur);
                plateforme.Arreter();
            }
        }

        [Fact]
        public void EnvoiSansPlateformeALEcouteEchoue()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            EPOPClientConfiguration config = new EPOPClientConfiguration();
            config.ServerAddress = "127.0.0.1";
            config.ServerPort = port;

            Assert.Throws<SocketException>(() => ClientTransmitter.TransmitBasket(PanierDUneArchive(new Basket()), config));
        }

        // Le contrôle de la fenêtre des paramètres : ce qui est saisi, enregistré par Ok, revient
        // à l'écran à la réouverture.
        [Fact]
        public void ConfigurationSaisieEnregistreeEtRelue()
        {
            string fichier = Path.Combine(_dossier, "ePOP3", "EPOPClient.config");
            using (ConfigurationInterface saisie = new ConfigurationInterface())
            {
                saisie.Configuration = new EPOPClientConfiguration { FichierUtilisateur = fichier };
                saisie.Controls["txtAdresse"].Text = "127.0.0.1";
                saisie.Controls["txtPort"].Text = "8732";
                saisie.Controls["txtUtilisateur"].Text = "etab01";
                saisie.Controls["txtMotDePasse"].Text = "secret";
                saisie.ConfigurationFromScreen();
                saisie.ConfigurationToFile();
            }

            using (ConfigurationInterface relue = new ConfigurationInterface())
            {
                relue.Configuration = new EPOPClientConfiguration { FichierUtilisateur = fichier };
                relue.ConfigurationFromFile();
                relue.ConfigurationToScreen();
                Assert.Equal(new[] { "127.0.0.1", "8732", "etab01", "secret" },
                    new[] { "txtAdresse", "txtPort", "txtUtilisateur", "txtMotDePasse" }.Select(n => relue.Controls[n].Text));
            }
        }

        // Un port non numérique lève la FormatException que la fenêtre des paramètres attrape.
        [Fact]
        public void PortNonNumeriqueRefuse()
        {
            using (ConfigurationInterface saisie = new ConfigurationInterface())
            {
                saisie.Configuration = new EPOPClientConfiguration { FichierUtilisateur = Path.Combine(_dossier, "c.config") };
                saisie.Controls["txtPort"].Text = "huit";
                Assert.Throws<FormatException>(() => saisie.ConfigurationFromScreen());
            }
        }

        // "Envoi" sans archive dans le dossier d'export : le bouton vérifie d'abord la signature
        // de l'installation, qui n'est jamais là ; le programme s'arrête donc sur son message à
        // elle, avant le message « pas d'archive » (_168), et rien n'est envoyé.
        [Fact]
        public void EnvoiDepuisLaFenetreSArreteALaSignatureDeLInstallation()
        {
            string rt = DemarrageTests.NouveauRepertoireTravail();
            traitement.frTraitement fenetre = null;
            Fenetres.Executer(() => fenetre = new traitement.frTraitement(new string[0]));
            Directory.CreateDirectory(rt + "DonneesSorties"); // dossier d'export, vide
            MethodInfo envoi = typeof(traitement.frTraitement).GetMethod("btnEnvoi_Click", BindingFlags.NonPublic | BindingFlags.Instance);

            var messages = Fenetres.Executer(() => envoi.Invoke(fenetre, new object[] { null, EventArgs.Empty }));

            string message = Assert.Single(messages);
            Assert.Contains("_219", message);
            Assert.Contains(Constantes.sNoFicSig, message);
            Assert.DoesNotContain("_168", message);
            fenetre.Dispose();
            Directory.Delete(rt, true);
        }
    }
}
