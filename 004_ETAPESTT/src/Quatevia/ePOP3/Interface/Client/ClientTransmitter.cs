using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Quatevia.ePOP3.Interface.Client
{
    /// <summary>
    /// Transmission d'un panier à la plateforme que désigne la configuration, en une connexion
    /// TCP. Ce que le client envoie (chaînes préfixées de leur longueur, entiers petit-boutistes,
    /// comme BinaryWriter) :
    ///   "EPOP3/1", utilisateur, mot de passe, nom du panier, nombre de fichiers (Int32),
    ///   puis pour chaque fichier : nom, longueur (Int64), octets.
    /// La plateforme répond : statut ("OK" ou "ERR"), nombre de fichiers reçus (Int32), message.
    /// </summary>
    public static class ClientTransmitter
    {
        internal const string Protocole = "EPOP3/1";

        // Délai d'attente des écritures et lectures sur la connexion.
        private const int DelaiMs = 60000;

        /// <summary>
        /// Envoie tous les fichiers du panier ; lève une exception si la plateforme ne confirme
        /// pas la réception de chacun.
        /// </summary>
        public static void TransmitBasket(Basket basket, EPOPClientConfiguration configuration)
        {
            using (TcpClient client = new TcpClient())
            {
                client.SendTimeout = DelaiMs;
                client.ReceiveTimeout = DelaiMs;
                client.Connect(configuration.ServerAddress, configuration.ServerPort);
                NetworkStream flux = client.GetStream();
                BinaryWriter bw = new BinaryWriter(flux, Encoding.UTF8);
                bw.Write(Protocole);
                bw.Write(configuration.EpmsiUser);
                bw.Write(configuration.EpmsiPassword);
                bw.Write(basket.Nom);
                bw.Write(basket.Fichiers.Count);
                foreach (string fichier in basket.Fichiers)
                {
                    using (FileStream fs = File.OpenRead(fichier))
                    {
                        bw.Write(Path.GetFileName(fichier));
                        bw.Write(fs.Length);
                        bw.Flush();
                        fs.CopyTo(flux);
                    }
                }
                bw.Flush();

                BinaryReader br = new BinaryReader(flux, Encoding.UTF8);
                string statut = br.ReadString();
                int recus = br.ReadInt32();
                string message = br.ReadString();
                if (statut != "OK" || recus != basket.Fichiers.Count)
                {
                    throw new Exception(message);
                }
            }
        }
    }
}
