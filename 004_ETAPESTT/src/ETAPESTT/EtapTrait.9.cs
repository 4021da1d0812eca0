using System;
using Utilite;

namespace ETAPESTT
{
    /// <summary>
    /// Membres du traitement appelés par les autres parties de la classe.
    /// </summary>
    public partial class EtapTrait
    {
        /// <summary>
        /// Signature DATIM de la sauvegarde, reprise comme identifiant des archives d'export.
        /// </summary>
        private string sSignatureDATIM = string.Empty;

        // Textes des comptes rendus et des erreurs du traitement
        private const string sErreurTransfo = "Erreur lors de la transformation du fichier.";
        private const string sErreurDepot = "Erreur lors de la mise au format des fichiers de sortie.";
        private const string sRapportEt = "**********************************************************************";
        private const string sTitreRA = "                      RAPPORT D'ANONYMISATION";
        private const string sRapportTx = "Taux de remplissage des variables :";
        private const string sDetailsDeb = "Détail des enregistrements :";
        private const string sSeulTarifs = " - enregistrements ne portant que des tarifs,";
        private const string sSeulsatusAnon = " - enregistrements ne portant que le statut d'anonymisation,";
        private const string sTherapieSeul = " - enregistrements ne portant qu'une thérapie.";
        private const string sRapportFin = "                          RAPPORT FINAL";
        private const string sSeancesMedecin = "Nombre de séances avec médecin : {0}";
        private const string sSeancesNulles = "Nombre de séances sans médecin : {0}";
        private const string sRapportTrait = "Fin du traitement.";

        /// <summary>
        /// Affiche le récapitulatif du traitement.
        /// </summary>
        public void AfficheRecap(string sFichier)
        {
            Util.Affiche(sFichier);
        }

        private void RunImport(string FicRss, string FicRsf)
        {
            throw new NotImplementedException("issue 6: Traitement RSF");
        }

        private void LoadKeySets()
        {
            throw new NotImplementedException("issue 6: Traitement RSF");
        }

        private void ApplyRsaUpdates()
        {
            throw new NotImplementedException("issue 6: Traitement RSF");
        }

        private void ImportLogAndTable(string sFichier, string sTable)
        {
            throw new NotImplementedException("issue 6: Traitement RSF");
        }

        private string BuildRestitutionFile(string sRequete)
        {
            throw new NotImplementedException("issue 6: Traitement RSF");
        }
    }
}
