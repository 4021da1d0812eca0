/*
 * An immutable record of eleven strings. The constructor sets them all once, and they are read
 * through getters whose setters are private.
 */
namespace ControlFiness
{
    /// <summary>
    /// Un établissement du référentiel FINESS, tel que CtrlFinessSrv le lit (une ligne du fichier).
    /// </summary>
    public class CtrlFiness
    {
        /// <summary>
        /// Arguments are stored as given, in the same order as the properties, with no check. Null
        /// or empty values pass through, and swapping two arguments still compiles.
        /// </summary>
        public CtrlFiness(string finessPmsi, string noFinessJur, string noFinessEta, string raiSocEt, string mco, string ssr, string had, string psy, string idRes, string niveau, string annee)
        {
            Finesspmsi = finessPmsi;
            NoFinessJur = noFinessJur;
            NoFinessEta = noFinessEta;
            RaiSocEt = raiSocEt;
            Mco = mco;
            Ssr = ssr;
            Had = had;
            Psy = psy;
            IdRes = idRes;
            Niveau = niveau;
            Annee = annee;
        }

        /// <summary>
        /// Private setters are assigned only in the constructor, so an instance never changes after
        /// it is created.
        /// </summary>
        public string Finesspmsi { get; private set; }
        public string NoFinessJur { get; private set; }
        public string NoFinessEta { get; private set; }
        public string RaiSocEt { get; private set; }
        public string Mco { get; private set; }
        public string Ssr { get; private set; }
        public string Had { get; private set; }
        public string Psy { get; private set; }
        public string IdRes { get; private set; }
        public string Niveau { get; private set; }
        public string Annee { get; private set; }
    }
}
