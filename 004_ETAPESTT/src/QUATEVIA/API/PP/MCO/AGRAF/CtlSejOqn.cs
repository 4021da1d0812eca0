using System;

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

        public void ProcessControl()
        {
            throw new NotImplementedException("issue 6: Traitement RSF");
        }
    }
}
