using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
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

        /// <summary>
        /// Initialisation: chemins des fichiers du traitement lus dans l'INI (écrits par
        /// EcritIniAgraf), puis groupage des RSS par GENRSA avec le fichier des factures.
        /// </summary>
        private void RunImport(string FicRss, string FicRsf)
        {
            EcritGlobales();
            // Fichier des séjours non autorisés écrit par GENRSA, que RunTraitExport charge
            // dans DOSSIER_UM.
            g_FicSejNonAutor = OCnfCur.sDirApp + "\\" + sFINESS + "_" + sANNEE + "_" + sPERIODE + "_v.txt";
            RunGenrsa(FicRss, FicRsf);
        }

        /// <summary>
        /// Charge les clés du traitement: les numéros anonymes du fichier de fusion (17 caractères
        /// en colonne 30, comme CountDistinctMergeKeys) avec la ligne de leur première occurrence,
        /// et le bloc RSFA de chaque patient (lignes portant "1" en colonne 10: clé des 10 premiers
        /// caractères, 19 caractères en colonne 127, comme ApplyDatabaseUpdates); la première
        /// ligne d'une clé l'emporte.
        /// </summary>
        private void LoadKeySets()
        {
            mergeKeyLines = new Hashtable();
            rsfaBlocks = new Hashtable();
            String line;
            using (StreamReader reader = new StreamReader(g_FicMerge, Encoding.Default))
            {
                int lineNumber = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    String key = line.Substring(30, 17);
                    if (!mergeKeyLines.ContainsKey(key))
                    {
                        mergeKeyLines.Add(key, lineNumber);
                    }
                }
            }
            using (StreamReader reader = new StreamReader(g_FicRsfa, Encoding.Default))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Substring(10, 1) == "1" && !rsfaBlocks.ContainsKey(line.Substring(0, 10)))
                    {
                        rsfaBlocks.Add(line.Substring(0, 10), line.Substring(127, 19));
                    }
                }
            }
        }

        /// <summary>
        /// Met à jour le fichier RSA depuis sa copie .SAV: une ligne dont la clé patient (10
        /// caractères en colonne 52, comme dans le fichier ano) a un bloc RSFA chargé par
        /// LoadKeySets reçoit ce bloc en fin de ligne; les autres lignes sont recopiées.
        /// </summary>
        private void ApplyRsaUpdates()
        {
            StreamWriter rsaWriter = null;
            StreamReader rsaReader = null;
            try
            {
                File.Copy(RsaFile, RsaFile + ".SAV", true);
                rsaWriter = new StreamWriter(RsaFile, false, Encoding.Default);
                rsaReader = new StreamReader(RsaFile + ".SAV", Encoding.Default);
                String line;
                while ((line = rsaReader.ReadLine()) != null)
                {
                    String patientKey = line.Substring(52, 10);
                    if (rsfaBlocks.ContainsKey(patientKey))
                    {
                        rsaWriter.WriteLine(line + rsfaBlocks[patientKey].ToString());
                    }
                    else
                    {
                        rsaWriter.WriteLine(line);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new commun.OException("Fonction : ApplyRsaUpdates" + System.Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                if (rsaWriter != null)
                {
                    rsaWriter.Close();
                }
                if (rsaReader != null)
                {
                    rsaReader.Close();
                }
                if (File.Exists(RsaFile + ".SAV"))
                {
                    File.Delete(RsaFile + ".SAV");
                }
            }
        }

        /// <summary>
        /// Charge un fichier de GENRSA (genrsa.err, genrsa.log) dans sTable (colonnes IPP, NDA),
        /// recréée à chaque appel, comme ImportFileToTable: la description de l'import est écrite
        /// à côté du fichier sous la section de son nom.
        /// </summary>
        private void ImportLogAndTable(string sFichier, string sTable)
        {
            QUATEVIA.API.PP.UTILS.BD.BDLib bdlib = null;
            StreamWriter swINI = null;
            try
            {
                FileInfo f = new FileInfo(sFichier);
                swINI = new StreamWriter(f.DirectoryName + "\\import.ini", false, Encoding.Default);
                bdlib = new QUATEVIA.API.PP.UTILS.BD.BDLib(OTraitCur.sDataConnexion);
                swINI.WriteLine("[" + f.Name + "]");
                swINI.WriteLine("Format=Delimited(*)");
                swINI.WriteLine("Col1=IPP text");
                swINI.WriteLine("Col2=NDA text");
                swINI.WriteLine("CharacterSet=65001");
                swINI.Close();

                if (bdlib.TableExists(sTable))
                {
                    bdlib.doREQ_ACT("DROP TABLE " + sTable);
                }
                bdlib.doREQ_ACT("create TABLE " + sTable + " ([IPP] TEXT(20), [NDA] TEXT(20))");
                bdlib.ImporterFichier(sFichier, sTable, 1);
                if (!bdlib.TableExists(sTable))
                {
                    throw new Exception("Le fichier [" + sTable + "]");
                }
                File.Delete(f.DirectoryName + "\\import.ini");
            }
            catch (Exception Ex)
            {
                throw new commun.OException("Erreur import du fichier " + sFichier + Environment.NewLine + Ex.Message, Ex.InnerException);
            }
            finally
            {
                if (swINI != null)
                {
                    swINI.Close();
                    swINI.Dispose();
                }
                bdlib = null;
            }
        }

        /// <summary>
        /// Ecrit dans le répertoire de travail les lignes que rend la requête des corrections,
        /// colonnes jointes par le séparateur des fichiers de clés, et rend le chemin du fichier.
        /// </summary>
        private string BuildRestitutionFile(string sRequete)
        {
            string sFichier = OCnfCur.sDirWks + "Corrections.txt";
            QUATEVIA.API.PP.UTILS.BD.BDLib bdlib = new QUATEVIA.API.PP.UTILS.BD.BDLib(OTraitCur.sDataConnexion);
            DataTable dtCorrections = bdlib.doREQ_SEL_DT(sRequete, "Corrections");
            StreamWriter sw = new StreamWriter(sFichier, false, Encoding.Default);
            try
            {
                foreach (DataRow dr in dtCorrections.Rows)
                {
                    string[] valeurs = new string[dr.ItemArray.Length];
                    for (int i = 0; i < valeurs.Length; i++)
                    {
                        valeurs[i] = dr[i].ToString();
                    }
                    sw.WriteLine(string.Join(StringTable.StringTable.Get(65892), valeurs));
                }
            }
            finally
            {
                sw.Close();
                dtCorrections.Dispose();
            }
            return sFichier;
        }
    }
}
