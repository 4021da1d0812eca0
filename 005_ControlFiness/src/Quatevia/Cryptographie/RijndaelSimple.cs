using System;
using System.Security.Cryptography;
using System.Text;

namespace Quatevia.Cryptographie
{
    /// <summary>
    /// Chiffrement Rijndael (AES-256, CBC, PKCS7) d'un texte, échangé en Base64.
    /// La clé et le vecteur d'initialisation sont tirés de la clé texte (SHA-256 et MD5),
    /// le texte clair est en UTF-8.
    /// </summary>
    public class RijndaelSimple
    {
        public string decrypterChaine(string clef, string texteChiffre)
        {
            byte[] chiffre = Convert.FromBase64String(texteChiffre.Trim());
            using (ICryptoTransform t = Algorithme(clef).CreateDecryptor())
                return Encoding.UTF8.GetString(t.TransformFinalBlock(chiffre, 0, chiffre.Length));
        }

        public string crypterChaine(string clef, string texteClair)
        {
            byte[] clair = Encoding.UTF8.GetBytes(texteClair);
            using (ICryptoTransform t = Algorithme(clef).CreateEncryptor())
                return Convert.ToBase64String(t.TransformFinalBlock(clair, 0, clair.Length));
        }

        private static Rijndael Algorithme(string clef)
        {
            byte[] octets = Encoding.UTF8.GetBytes(clef);
            Rijndael r = Rijndael.Create();
            r.Mode = CipherMode.CBC;
            r.Padding = PaddingMode.PKCS7;
            r.Key = SHA256.Create().ComputeHash(octets);
            r.IV = MD5.Create().ComputeHash(octets);
            return r;
        }
    }
}
