namespace Quatevia.Commun.ParametrageRepertoire.Properties
{
    /// <summary>
    /// Textes et noms de la recherche du FINESS dans le référentiel.
    /// </summary>
    public static class Resource
    {
        /// <summary>Date jjmmaaaa.</summary>
        public static string motif_RechDate { get { return "^[0-9]{8}$"; } }

        /// <summary>Référentiel FINESS, ajouté au dossier des références.</summary>
        public static string lct_FichRefFin { get { return "/LISTEFINESS.csv"; } }

        /// <summary>Valeur de l'activité MCO d'un établissement du référentiel.</summary>
        public static string lct_CleRech_MCO { get { return "Oui"; } }

        public static string lct_FINNB_FichErr { get { return "Le fichier ne contient pas de ligne portant le numéro FINESS."; } }

        public static string lct_FNBNoUse { get { return "Le numéro FINESS du fichier ne correspond à aucun établissement ayant une activité MCO dans le référentiel."; } }
    }
}
