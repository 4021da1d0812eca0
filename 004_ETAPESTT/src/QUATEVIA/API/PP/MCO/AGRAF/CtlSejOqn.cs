using System;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.MCO.AGRAF
{
    /// <summary>
    /// Contrôle des séjours sur les fichiers produits par le traitement.
    /// </summary>
    public class CtlSejOqn
    {
        public string ConnectionString { get; set; }
        public string FormatDescDir { get; set; }
        public string RefDir { get; set; }
        public string WorkingDirectory { get; set; }
        public string LogDirectory { get; set; }
        public string RSA_FileName { get; set; }
        public string ANO_FileName { get; set; }
        public string RSS_FileName { get; set; }
        public string RSFA_FileName { get; set; }
        public string RSF_FileName { get; set; }
        public string TRA_FileName { get; set; }

        /// <summary>
        /// Vérifie que chaque fichier nommé est là et écrit dans LogDirectory (CtlSejOqn.log) son
        /// nombre d'enregistrements; un fichier nommé absent arrête le contrôle. Un nom vide n'est
        /// pas contrôlé.
        /// </summary>
        public void ProcessControl()
        {
            string[,] asFichiers = {
                { "RSA", RSA_FileName }, { "ANO", ANO_FileName }, { "RSS", RSS_FileName },
                { "RSFA", RSFA_FileName }, { "RSF", RSF_FileName }, { "TRA", TRA_FileName } };
            using (StreamWriter swLog = new StreamWriter(Path.Combine(LogDirectory, "CtlSejOqn.log"), false, Encoding.Default))
            {
                for (int i = 0; i < asFichiers.GetLength(0); i++)
                {
                    string sFichier = asFichiers[i, 1];
                    if (string.IsNullOrEmpty(sFichier))
                    {
                        continue;
                    }
                    if (!File.Exists(sFichier))
                    {
                        throw new FileNotFoundException("Fichier " + asFichiers[i, 0] + " introuvable : " + sFichier, sFichier);
                    }
                    swLog.WriteLine(asFichiers[i, 0] + " " + sFichier + " : " + File.ReadAllLines(sFichier, Encoding.Default).Length + " enregistrement(s)");
                }
            }
        }
    }
}
