using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UtilPOP
{
    /// <summary>
    /// Empreintes de contrôle d'intégrité: MD5 en 32 caractères hexadécimaux.
    /// </summary>
    public static class ControlIntegrite
    {
        public static string CalculHashBuf(byte[] abBuffer)
        {
            using (MD5 md5 = MD5.Create())
            {
                return EnHexa(md5.ComputeHash(abBuffer));
            }
        }

        public static string CalculHashFile(string sFichier)
        {
            return CalculHashBuf(File.ReadAllBytes(sFichier));
        }

        /// <summary>
        /// Vrai si la première ligne du manifeste est l'empreinte du fichier signé.
        /// </summary>
        public static bool VerifieIntegrite(string sFichierSigne, string sManifeste)
        {
            if (!File.Exists(sFichierSigne) || !File.Exists(sManifeste))
            {
                return false;
            }
            string sEmpreinte;
            using (StreamReader srLect = new StreamReader(sManifeste, Encoding.Default))
            {
                sEmpreinte = srLect.ReadLine();
            }
            return CalculHashFile(sFichierSigne) == sEmpreinte;
        }

        /// <summary>
        /// Version d'un ensemble de fichiers: empreinte de leurs contenus pris dans l'ordre donné;
        /// un fichier absent n'y entre pas.
        /// </summary>
        public static string CalculVersion(string[] asFichiers)
        {
            using (MD5 md5 = MD5.Create())
            {
                foreach (string sFichier in asFichiers)
                {
                    if (sFichier != null && File.Exists(sFichier))
                    {
                        byte[] abContenu = File.ReadAllBytes(sFichier);
                        md5.TransformBlock(abContenu, 0, abContenu.Length, null, 0);
                    }
                }
                md5.TransformFinalBlock(new byte[0], 0, 0);
                return EnHexa(md5.Hash);
            }
        }

        private static string EnHexa(byte[] abEmpreinte)
        {
            StringBuilder sb = new StringBuilder(32);
            foreach (byte b in abEmpreinte)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
