// Stands in for the ePOP transmission platform that
// Quatevia.ePOP3.Interface.Client.ClientTransmitter.TransmitBasket sends to (not reachable here).
// Listens on 127.0.0.1, reads each basket in the client's protocol (see ClientTransmitter.cs),
// stores its files whole in <dossier>/<date>-<n>/ and answers "OK" with the number of files.
//
//   mono EpopPlateforme.exe <port> <dossier>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EpopPlateforme
{
    public class Plateforme
    {
        private TcpListener _ecoute;
        private string _dossier;
        private int _paniers;

        public Plateforme(int port, string dossier)
        {
            _dossier = dossier;
            _ecoute = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>Port d'écoute (celui qu'a choisi le système quand on a demandé 0).</summary>
        public int Port
        {
            get { return ((IPEndPoint)_ecoute.LocalEndpoint).Port; }
        }

        public void Demarrer()
        {
            Directory.CreateDirectory(_dossier);
            _ecoute.Start();
            Thread t = new Thread(Boucle);
            t.IsBackground = true;
            t.Start();
        }

        public void Arreter()
        {
            _ecoute.Stop();
        }

        private void Boucle()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _ecoute.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // Arreter
                }
                using (client)
                {
                    try
                    {
                        Recevoir(client);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("Envoi interrompu : " + ex.Message);
                    }
                }
            }
        }

        private void Recevoir(TcpClient client)
        {
            client.ReceiveTimeout = 60000;
            client.SendTimeout = 60000;
            NetworkStream flux = client.GetStream();
            BinaryReader br = new BinaryReader(flux, Encoding.UTF8);
            BinaryWriter bw = new BinaryWriter(flux, Encoding.UTF8);

            if (br.ReadString() != "EPOP3/1")
            {
                bw.Write("ERR");
                bw.Write(0);
                bw.Write("Protocole inconnu");
                return;
            }
            string utilisateur = br.ReadString();
            br.ReadString(); // mot de passe : tout est accepté
            string panier = br.ReadString();
            int nb = br.ReadInt32();

            int n = Interlocked.Increment(ref _paniers);
            string cible = Path.Combine(_dossier, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + n);
            Directory.CreateDirectory(cible);
            byte[] tampon = new byte[81920];
            for (int i = 0; i < nb; i++)
            {
                string nom = Path.GetFileName(br.ReadString());
                long reste = br.ReadInt64();
                using (FileStream fs = File.Create(Path.Combine(cible, nom)))
                {
                    while (reste > 0)
                    {
                        int lus = flux.Read(tampon, 0, (int)Math.Min(tampon.Length, reste));
                        if (lus == 0)
                        {
                            throw new EndOfStreamException();
                        }
                        fs.Write(tampon, 0, lus);
                        reste -= lus;
                    }
                }
            }
            Console.WriteLine("Panier '{0}' de '{1}' : {2} fichier(s) dans {3}", panier, utilisateur, nb, cible);
            bw.Write("OK");
            bw.Write(nb);
            bw.Write(nb + " fichier(s) reçu(s)");
            bw.Flush();
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage : EpopPlateforme <port> <dossier>");
                return 2;
            }
            Plateforme p = new Plateforme(int.Parse(args[0]), args[1]);
            p.Demarrer();
            Console.WriteLine("Plateforme ePOP à l'écoute sur 127.0.0.1:{0}, fichiers reçus dans {1}", p.Port, Path.GetFullPath(args[1]));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
