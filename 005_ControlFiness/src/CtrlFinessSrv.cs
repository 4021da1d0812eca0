using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Quatevia.Cryptographie;


namespace ControlFiness
{
    /// Classe du contrôleur du FINESS PMSI (description supplémentaire dans le module correspondant CtrlFinessSrv.cs)
    /// <summary>
    /// Contrôleur du FINESS PMSI
    /// </summary>
    public class CtrlFinessSrv
    {
        // Attributs
        /// <summary>
        /// Liste des FINESS PMSI du référenciel
        /// </summary>
        private List<CtrlFiness> m_LstFinessReferentiel = new List<CtrlFiness>();

        // Accesseurs
        /// <summary>
        /// Liste des FINESS PMSI du référenciel
        /// </summary>
        public List<CtrlFiness> LstFinessReferentiel
        {
            get
            {
                // After a load that adds no record, the list is empty and the searches below
                // find nothing.
                return this.m_LstFinessReferentiel;
            }
        }


        /// Constructeur de la classe CtrlFinessSrv (description supplémentaire dans le module correspondant CtrlFinessSrv.cs)
        /// <summary>
        /// Constructeur
        /// Construction de la liste des FINESS PMSI du référenciel à partir du fichier crypté du FINESS
        /// - Lecture et décryptage du fichier
        /// - Lecture ligne par ligne du contenu décrypté
        /// </summary>
        /// <param name="nomCheminRefFiness">Nom complet du fichier crypté du FINESS PMSI</param>
        public CtrlFinessSrv(string nomCheminRefFiness)
        {
            try
            {
                // All loading happens in the constructor. If reading, decryption or any record
                // check fails, no instance is produced.
                this.ChargeRefFiness(nomCheminRefFiness);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// Recherche de FINESS PMSI dans la liste en fonction d'une colonne et d'une  valeur (description supplémentaire dans le module correspondant CtrlFinessSrv.cs)
        /// <summary>
        /// Recherche de FINESS PMSI dans la liste en fonction d'une colonne et d'une  valeur
        /// Retourne la liste (potentiellement vide) des FINESS PMSI correspondants aux critères de recherche.
        /// </summary>
        /// <param name="nomColonne">Nom de la colonne recherchée</param>
        /// <param name="valeur">Valeur recherchée</param>
        /// <returns>LstFinessPmsi</returns>
        public List<CtrlFiness> RechListFinessParCol(NomColonne nomColonne, string valeur)
        {
            List<CtrlFiness> LstFinessPmsi = null;
            IEnumerable<CtrlFiness> LstFinessPmsiChoix = null;
            try
            {
                switch (nomColonne)
                {
                    case NomColonne.finessPmsi:
                        // This uses string ==, an ordinal and case-sensitive match with no
                        // trimming. Values must match the cleaned field text exactly.
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.Finesspmsi == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.noFinessJur:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.NoFinessJur == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.noFinessEta:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.NoFinessEta == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.CorporateName:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.RaiSocEt == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.MedicineFlag:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.Mco == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.RehabilitationFlag:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.Ssr == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.HomeHospitalizationFlag:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.Had == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.PsychiatryFlag:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.Psy == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.idRes:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.IdRes == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.niveau:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.Niveau == valeur
                                              select finess
                                             );
                        break;
                    case NomColonne.annee:
                        LstFinessPmsiChoix = (
                                              from finess in this.LstFinessReferentiel
                                              where finess.Annee == valeur
                                              select finess
                                             );
                        break;
                }
                // A column not handled by the switch leaves the query null. The method then
                // returns null rather than an empty list. Callers must handle both null and empty.
                if (LstFinessPmsiChoix != null)
                {
                    LstFinessPmsi = LstFinessPmsiChoix.ToList();
                }
            }
            catch (Exception e)
            {
                // Only the original message is kept in the new exception. Its type and stack are
                // not carried over.
                throw new Exception(C_MSG_ERREUR_LOCALTION + e.Message + C_MSG_FIN_ERREUR_LOCATION);
            }
            return LstFinessPmsi;
        }

        /// Test de l'existence d'un code FINESS dans la colonne de la base de référence (description supplémentaire dans le module correspondant CtrlFinessSrv.cs)
        /// <summary>
        /// Test de l'existence d'un code FINESS dans la colonne de la base de référence
        /// </summary>
        /// <param name="finessPmsi">code FINESS PMSI</param> 
        /// <param name="noFinessEta">numéro FINESS établissement</param> 
        /// <param name="champ">code discipline PMSI: MCO, SSR, HAD, PSY</param> 
        /// <returns>ok</returns>
        public Boolean ExistFiness(string finessPmsi, string noFinessEta, Champ champ)
        {
            Boolean ok = false;
            IEnumerable<CtrlFiness> LstFinessPmsi = null;
            try
            {
                switch (champ)
                {
                    case Champ.Medicine:
                        // The flag must equal "Oui" exactly. The comparison is case-sensitive, so
                        // values such as "oui" or "OUI" count as not registered.
                        LstFinessPmsi = (
                                          from finess in this.LstFinessReferentiel
                                          where finess.Finesspmsi == finessPmsi
                                          where finess.NoFinessEta == noFinessEta
                                          where finess.Mco == "Oui"
                                          select finess
                                        );
                        break;
                    case Champ.Rehabilitation:
                        LstFinessPmsi = (
                                          from finess in this.LstFinessReferentiel
                                          where finess.Finesspmsi == finessPmsi
                                          where finess.NoFinessEta == noFinessEta
                                          where finess.Ssr == "Oui"
                                          select finess
                                        );
                        break;
                    case Champ.HomeHospitalization:
                        LstFinessPmsi = (
                                          from finess in this.LstFinessReferentiel
                                          where finess.Finesspmsi == finessPmsi
                                          where finess.NoFinessEta == noFinessEta
                                          where finess.Had == "Oui"
                                          select finess
                                        );
                        break;
                    case Champ.Psychiatry:
                        LstFinessPmsi = (
                                          from finess in this.LstFinessReferentiel
                                          where finess.Finesspmsi == finessPmsi
                                          where finess.NoFinessEta == noFinessEta
                                          where finess.Psy == "Oui"
                                          select finess
                                        );
                        break;
                    case Champ.GEOGRAPHIQUE:
                        LstFinessPmsi = (
                                          from finess in this.LstFinessReferentiel
                                          where finess.Finesspmsi == finessPmsi
                                          where finess.NoFinessEta == noFinessEta
                                          select finess
                                        );
                        break;
                }
                // This stays null only for a Champ value outside the five cases. The method then
                // returns false instead of throwing.
                if (LstFinessPmsi != null)
                {
                    // Any single matching record makes the facility count as registered. Duplicate
                    // rows do not change the result.
                    if (LstFinessPmsi.Count() > 0) ok = true;
                }
            }
            catch (Exception e)
            {
                // As above, the caught error is rewrapped with its message only.
                throw new Exception(C_MSG_ERREUR_EXIST_FINESS + e.Message + C_MSG_FIN_ERREUR_LOCATION);
            }
            return ok;
        }

        /// <summary>
        /// Nettoie les zones (retrait des tabulations et des guillemets)
        /// et reconstitue la ligne à partir des zones nettoyées
        /// </summary>
        /// <param name="o">Zones de la ligne</param>
        /// <param name="l">Ligne reconstituée</param>
        private void DecomposeZones(ref string[] o, ref string l)
        {
            int ln = 0;

            try
            {
                // The fields are edited in place through the ref array. The caller's o[] holds the
                // cleaned values used for the checks and the record.
                for (Int32 I = 0; I < o.Length; I++)
                {
                    // retrait des tabulations
                    ln = 0;
                    // Each pass removes one tab. The loop ends when IndexOf returns -1, so every
                    // tab anywhere in the field is removed, not only leading or trailing ones.
                    while (ln >= 0)
                    {
                        ln = o[I].IndexOf("\t");
                        if (ln >= 0)
                        {
                            o[I] = o[I].Remove(ln, 1);
                        }
                    }
                    // retrait des guillemets
                    ln = 0;
                    // Quotes are removed the same way, one per pass, until none remain.
                    while (ln >= 0)
                    {
                        ln = o[I].IndexOf("\"");
                        if (ln >= 0)
                        {
                            o[I] = o[I].Remove(ln, 1);
                        }
                    }
                }
                // The rebuilt line starts from null, and each field is appended followed by the
                // delimiter, the last one then removed. For example, {"a","b"} becomes "a;b".
                l = null;
                foreach (string s in o)
                {
                    l = l + s + C_DELIMITEUR;
                }
                l = l.Remove(l.Length - 1, 1);
            }
            catch (Exception e)
            {
                throw new Exception(C_MSG_ERREUR_DECOMPOSE + e.Message + C_MSG_FIN_ERREUR_LOCATION);
            }
        }

        /// <summary>
        /// Vérifie que l'enregistrement n'est pas vide
        /// </summary>
        /// <param name="o">Zone à tester</param>
        /// <returns>ok</returns>
        private Boolean enregistVide(string o)
        {
            Boolean ok = true;
            try
            {
                // Only null or zero-length fields count as empty. A field of spaces passes,
                // although tabs were already stripped.
                if (String.IsNullOrEmpty(o)) ok = false;
            }
            catch (Exception e)
            {
                throw new Exception(C_MSG_ERREUR_ENREGIST_VIDE + e.Message + C_MSG_FIN_ERREUR_LOCATION);
            }
            return ok;
        }

        /// <summary>
        /// Vérifie qu'il y a au moins le délimiteur ';'
        /// </summary>
        /// <param name="o">Ligne à tester</param>
        /// <returns>ok</returns>
        private Boolean validEnregist(string o)
        {
            Boolean ok = true;
            try
            {
                // A null line would throw here and be wrapped in the validation message. ReadLine
                // never hands a null line to this method.
                if (o.IndexOf(C_DELIMITEUR) < 0) ok = false; 
            }
            catch (Exception e)
            {
                throw new Exception(C_MSG_ERREUR_VALIDENREGIS + e.Message + C_MSG_FIN_ERREUR_LOCATION);
            }
            return ok;
        }

        /// Chargement du Référenciel FINESS à partir du fichier crypté (description supplémentaire dans le module correspondant CtrlFinessSrv.cs)
        /// <summary>
        /// Chargement du Référenciel FINESS à partir du fichier crypté
        /// Le fichier est crypté avec l'algorithme Rijndael. Il est décrypté à l'aide de la clé.
        /// </summary>
        /// <param name="nomCheminRefFiness">Nom complet du fichier crypté du Référenciel</param>
        private void ChargeRefFiness(string nomCheminRefFiness)
        {
            StreamReader sr = null;
            StringReader sn = null;
            try
            {
                string l = string.Empty;
                RijndaelSimple aes = new RijndaelSimple();
                using (sr = new StreamReader(nomCheminRefFiness, System.Text.Encoding.Default))
                {
                    // décryptage du fichier
                    string contenuRefFinessCrypte = sr.ReadToEnd();
                    // The encrypted text is read whole with the system's default ANSI code page.
                    // It must be decoded the same way it was written, or decryption receives
                    // altered characters.
                    sr.Close();
                    // The full content is decrypted in one call before any parsing. Memory use
                    // therefore grows with the file size.
                    string contenuRefFiness = aes.decrypterChaine(C_CLEF_CHIFFREMENT_FICHIER, contenuRefFinessCrypte);
                    // The decrypted text is read line by line. ReadLine accepts \n, \r or \r\n as
                    // line ends.
                    sn = new StringReader(contenuRefFiness);
                    // Constitution de la liste des finess PMSI à partir du référenciel lu ligne par ligne
                    while (null != (l = sn.ReadLine()))
                    {
                        // Only the presence of one ';' is tested here. The field count is enforced
                        // later, when fields are read by index. A single bad line stops the load
                        // of the whole file.
                        if (!this.validEnregist(l))
                        {
                            throw new Exception(CtrlFConstantes.C_MSG_DELIMITEUR);
                        }
                        else
                        {
                            // The split happens before tabs and quotes are stripped. A ';' inside
                            // a quoted value therefore still separates fields. For example,
                            // "A;B";C gives three fields: A, B and C.
                            string[] o = l.Split(';');
                            // Nettoyage des champs
                            this.DecomposeZones(ref o, ref l);
                            // Test des enregistrements du référenciel
                            if (!enregistVide(o[0]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_FIN_PMSI_VIDE);
                            }
                            if (!enregistVide(o[1]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_JUR_VIDE);
                            }
                            if (!enregistVide(o[2]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_ETA_VIDE);
                            }
                            // Index 3, the corporate name, is deliberately absent from these
                            // checks, so a record may carry an empty name. Index 10 is not checked
                            // either.
                            if (!enregistVide(o[4]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_MCO_VIDE);
                            }
                            if (!enregistVide(o[5]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_SSR_VIDE);
                            }
                            if (!enregistVide(o[6]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_HAD_VIDE);
                            }
                            if (!enregistVide(o[7]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_PSY_VIDE);
                            }
                            if (!enregistVide(o[8]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_ID_RES_VIDE);
                            }
                            if (!enregistVide(o[9]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NIVEAU_VIDE);
                            }
                            // Each row must hold at least eleven fields, indexes 0 to 10. A
                            // shorter row makes this indexing throw, and the catch below wraps
                            // that error like any other. The whole load then aborts.
                            this.m_LstFinessReferentiel.Add(new CtrlFiness(o[0], o[1], o[2], o[3], o[4], o[5], o[6], o[7], o[8], o[9], o[10]));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The load error text is prefixed to the inner message. A record check failure
                // therefore reads as this prefix, the check message, then the suffix.
                throw new Exception(C_MSG_ERREUR_CHARGE_REFFINESS + e.Message + C_MSG_FIN_ERREUR_LOCATION);
            }
            finally
            {
                // sr has already been closed inside the using block. A second Close on a reader
                // has no effect.
                if (sr != null) sr.Close();
                // sn is only set once decryption succeeds, so it can still be null here.
                if (sn != null) sn.Close();
            }

        }


        // Variables et Constantes locales
        private const string C_DELIMITEUR = ";";
        private const string C_CLEF_CHIFFREMENT_FICHIER = "<FILE_ENCRYPTION_KEY>";
        // Messages systèmes
        private const string C_MSG_ERREUR_LOCALTION = "Erreur en recherche du code FINESS PMSI, provenance: ";
        private const string C_MSG_ERREUR_EXIST_FINESS = "Erreur en testant l'existence du code FINESS, provenance: ";
        /// <summary>
        /// This suffix closes every wrapped message in this class.
        /// </summary>
        private const string C_MSG_FIN_ERREUR_LOCATION = "; Consequence:";
        private const string C_MSG_ERREUR_DECOMPOSE = "Erreur en décomposant la zone de la ligne: Référenciel établissements, provenance: ";
        private const string C_MSG_ERREUR_ENREGIST_VIDE = "Erreur en testant l'enregistrement: il est vide, provenance: ";
        private const string C_MSG_ERREUR_VALIDENREGIS = "Erreur en testant l'enregistrement: il n'est pas conforme, provenance: ";
        private const string C_MSG_ERREUR_CHARGE_REFFINESS = "Erreur en constituant la liste des établissements, provenance: ";
    }
}
