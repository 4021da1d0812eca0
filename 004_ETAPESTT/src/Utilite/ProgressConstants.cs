/*
 * Numbers the processing steps from 1 upward. MAXSTEP mirrors the last step, so a progress bar can
 * use it as its maximum.
 */
namespace Utilite
{
    /// <summary>
    /// Etapes du traitement suivies par la barre de progression.
    /// </summary>
    public static class ProgressConstants
    {
        public static class Bootstrapper
        {
            public enum EtapeSuivi
            {
                /// <summary>
                /// Starting at 1 makes each value equal to its position in the sequence, so
                /// FIN_AGRAF is 14.
                /// </summary>
                INITIALISATION = 1,
                INIT_DLLPATCH_QUATEVIA,
                GESTION_PMSI_DATA_TIME,
                INIT_FACTURATION,
                GESTION_SOR,
                CONSTRUCTION,
                INCOHERENCES,
                ANONYMISATION,
                CMS_PIP,
                REPRISE_ERREUR,
                VERIF_FIN_DE_SEJOUR,
                UCNM_ACENORM_ANJ,
                DEPLAFONNEMENT_ACENORM_ANJ,
                FIN_AGRAF
            }

            public enum Etape
            {
                /// <summary>
                /// This value is tied to FIN_AGRAF by name, so a step added after FIN_AGRAF leaves
                /// MAXSTEP short unless this line changes too.
                /// </summary>
                MAXSTEP = EtapeSuivi.FIN_AGRAF
            }
        }
    }
}
