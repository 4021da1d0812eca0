using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using EpopPlateforme;
using Quatevia.ePOP3;
using Quatevia.ePOP3.Interface.Client;
using Xunit;

namespace AGRAF.Tests
{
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

        // Deux archives comme celles du dossier d'export : un petit XML et un binaire de 200 Ko.
        private Basket PanierDeDeuxArchives(Basket panier)
        {
            string xml = Path.Combine(_dossier, "123456789.2024.3.xml");
            File.WriteAllText(xml, "<archive finess=\"123456789\"/>");
            byte[] octets = new byte[200 * 1024];
            new Random(7).NextBytes(octets);
            string zip = Path.Combine(_dossier, "123456789.2024.3.zip");
            File.WriteAllBytes(zip, octets);
            panier.AddFile(xml);
            panier.AddFile(zip);
            return panier;
        }

        [Fact]
        public void ExportCopieLesArchivesDansLeDossierChoisi()
        {
            Basket panier = PanierDeDeuxArchives(new Basket(""));
            string cible = Directory.CreateDirectory(Path.Combine(_dossier, "export")).FullName;

            panier.Export(cible);

            foreach (string nom in new[] { "123456789.2024.3.xml", "123456789.2024.3.zip" })
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(_dossier, nom)), File.ReadAllBytes(Path.Combine(cible, nom)));
            }
        }

        [Fact]
        public void EnvoiALaPlateformeArriveEntier()
        {
            string recus = Path.Combine(_dossier, "recus");
            Plateforme plateforme = new Plateforme(0, recus);
            plateforme.Demarrer();
            try
            {
                EPOPClientConfiguration config = new EPOPClientConfiguration();
                config.ServerAddress = "127.0.0.1";
                config.ServerPort = plateforme.Port;
                Basket panier = PanierDeDeuxArchives(new Basket());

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

            Assert.Throws<SocketException>(() => ClientTransmitter.TransmitBasket(PanierDeDeuxArchives(new Basket()), config));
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
    }
}
