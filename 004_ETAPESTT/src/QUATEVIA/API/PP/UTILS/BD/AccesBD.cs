namespace QUATEVIA.API.PP.UTILS.BD
{
    /// <summary>
    /// The database access PmsiExporter uses: the same as BDLib.
    /// </summary>
    public class AccesBD : BDLib
    {
        public AccesBD(string sConnexion)
            : base(sConnexion)
        {
        }
    }
}
