/*
 * Supplies the French messages reported when a source file fails checks before insertion. Each is
 * a static read-only property whose getter returns a fixed string literal, and all but the last
 * end by saying the insertion is cancelled.
 */
namespace ControlFiness
{
    /// <summary>
    /// Because these are properties rather than const fields, they cannot be used in switch case
    /// labels or attribute arguments and must be read at run time.
    /// </summary>
    public static class CtrlFConstantes
    {
        public static string C_MSG_FIN_PMSI_VIDE
        {
            get
            {
                return "Le numéro FINESS de l'entité juridique du PMSI est vide dans le fichier source. Insertion annulée.";
            }
        }

        /// <summary>
        /// Reports the same empty legal-entity FINESS number as C_MSG_FIN_PMSI_VIDE with slightly
        /// different wording, so the text shown depends on which property a caller reads.
        /// </summary>
        public static string C_MSG_NO_FIN_JUR_VIDE
        {
            get
            {
                return "Le numéro FINESS de l'entité juridique PMSI est vide dans le fichier source. Insertion annulée.";
            }
        }

        public static string C_MSG_NO_FIN_ETA_VIDE
        {
            get
            {
                return "Le numéro FINESS de l'établissement géographique est vide dans le fichier source. Insertion annulée.";
            }
        }

        public static string C_MSG_RAI_SOC_ET_VIDE
        {
            get
            {
                return "La raison sociale de l'établissement géographique est vide dans le fichier source. Insertion annulée.";
            }
        }

        public static string C_MSG_MCO_VIDE
        {
            get
            {
                return "Les données MCO sont vides dans le fichier source. Insertion annulée.";
            }
        }

        public static string C_MSG_SSR_VIDE
        {
            get
            {
                return "Les données SSR sont vides dans le fichier source. Insertion annulée.";
            }
        }

        public static string C_MSG_HAD_VIDE
        {
            get
            {
                return "Les données HAD sont vides dans le fichier source. Insertion annulée.";
            }
        }

        public static string C_MSG_PSY_VIDE
        {
            get
            {
                return "Les données PSY sont vides dans le fichier source. Insertion annulée.";
            }
        }

        public static string C_MSG_ID_RES_VIDE
        {
            get
            {
                return "L'identifiant de résultat est vide dans le fichier source. Insertion annulée.";
            }
        }

        /// <summary>
        /// Despite the name, the text covers any result level outside the range 1 to 4, not only an
        /// empty value.
        /// </summary>
        public static string C_MSG_NIVEAU_VIDE
        {
            get
            {
                return "Le niveau de résultats est incorrect. Il doit être compris entre 1 et 4. Insertion annulée.";
            }
        }

        /// <summary>
        /// Likewise, this reports a year judged incorrect rather than only a missing one.
        /// </summary>
        public static string C_MSG_ANNEE_VIDE
        {
            get
            {
                return "L'année des résultats' est incorrecte. Insertion annulée.";
            }
        }

        /// <summary>
        /// Unlike the others, this message is a warning about mixed delimiter characters and does
        /// not announce a cancelled insertion.
        /// </summary>
        public static string C_MSG_DELIMITEUR
        {
            get
            {
                return "Attention, le fichier doit contenir 1 seul caractère délimiteur à la fois.";
            }
        }
    }
}
