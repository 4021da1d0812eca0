/*
 * Month names in calendar order, indexed from 0, so January is Mois[0] and December is Mois[11].
 */
namespace configuration.format
{
    /// <summary>
    /// Formats de l'interface.
    /// </summary>
    public static class OFmtInterface
    {
        public static readonly string[] Mois = { "Janvier", "Février", "Mars", "Avril", "Mai", "Juin", "Juillet", "Août", "Septembre", "Octobre", "Novembre", "Décembre" };
    }
}
