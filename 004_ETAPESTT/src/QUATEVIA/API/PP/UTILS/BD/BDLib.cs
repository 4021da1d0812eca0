using System;
using System.Data;

namespace QUATEVIA.API.PP.UTILS.BD
{
    /// <summary>
    /// Accès à la base de données du traitement.
    /// </summary>
    public class BDLib
    {
        public BDLib(string sConnexion) { }
        public void doREQ_ACT(string sRequete) { throw new NotImplementedException("issue 4: base de données"); }
        public object doREQ_SEL(string sRequete) { throw new NotImplementedException("issue 4: base de données"); }
        public DataTable doREQ_SEL_DT(string sRequete, string sTable) { throw new NotImplementedException("issue 4: base de données"); }
        public DataSet doREQ_SEL_DS(string sRequete, string sTable) { throw new NotImplementedException("issue 4: base de données"); }
        public bool TableExists(string sTable) { throw new NotImplementedException("issue 4: base de données"); }
        public bool ImporterFichier(string sFichier, string sTable, int iMode) { throw new NotImplementedException("issue 4: base de données"); }
    }

    public class AccesBD : BDLib
    {
        public AccesBD(string sConnexion) : base(sConnexion) { }
    }

    public static class SEP_CHAMP
    {
        public const int P_ADDIN_P_POINT_VIRGULE = 1;
    }
}
