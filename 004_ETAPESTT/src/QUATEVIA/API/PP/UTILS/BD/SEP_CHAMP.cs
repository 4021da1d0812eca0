namespace QUATEVIA.API.PP.UTILS.BD
{
    /// <summary>
    /// Import modes of BDLib.ImporterFichier named by Chargeensoins, where the earlier version of
    /// the same calls passes 1.
    /// </summary>
    public static class SEP_CHAMP
    {
        public const int P_ADDIN_P_POINT_VIRGULE = 1;
    }
}
