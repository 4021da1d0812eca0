/*
 * String constants only: sSectionAppli names one section and every other constant is a key inside
 * it, so each lookup pairs that section with one key.
 */
namespace ETAPESTT
{
    /// <summary>
    /// Section et clés du fichier Agraf.ini qui nomment les fichiers des clients de transmission.
    /// </summary>
    public static class Session
    {
        /// <summary>
        /// All the keys below share this one section name, so changing it moves every entry at
        /// once.
        /// </summary>
        public const string sSectionAppli = "SESSION";
        public const string sClentLocalCourant = "ClientLocalCourant";
        public const string sClentCOURANTHTTP = "ClientCourantHTTP";
        public const string sClentPOPALL = "ClientPOPALL";
        public const string sClentCourantDevant = "ClientCourantDevant";
        /// <summary>
        /// Holds the same string as sClientLogErreur, so both constants name the same entry.
        /// </summary>
        public const string sClentLogErreur = "ClientLogErreur";
        public const string sClentLogTraitement = "ClientLogTraitement";
        public const string sClientCampagneHTTPS = "ClientCampagneHTTPS";
        public const string sClientLogErreur = "ClientLogErreur";
        public const string sClienttableaudebord = "ClientTableauDeBord";
        public const string sClientPOP = "ClientPOP";
        public const string sClientCourantServeur = "ClientCourantServeur";
        public const string sClientLogSite = "ClientLogSite";
        public const string sClienttxlogin = "ClientTxLogin";
        public const string sClientPortailCourant = "ClientPortailCourant";
    }
}
