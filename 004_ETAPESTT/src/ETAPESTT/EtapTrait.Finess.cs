/*
 * Reads the FINESS number from a text file and checks it against a reference list of
 * establishments. If the check passes, it stores the number in the configuration INI file.
 * GetTtFileName later joins that stored value with two other INI keys, so RechParamFiness has to
 * write it first. The static constructor builds the shared NumericPattern regex from a resource
 * pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using configuration;
using commun;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ControlFiness;
using Quatevia.Commun.ParametrageRepertoire.Properties;

namespace ETAPESTT
{
    public partial class EtapTrait
    {
        static EtapTrait()
        {
            // This runs once per type, before any instance or static member is used.
            NumericPattern = new Regex(Resource.motif_RechDate);
        }

        /// <summary>
        /// méthode permettant de rechercher le FINESS dans le RSF
        /// </summary>
        /// <param name="sPathFicRss"></param>
        public void RechParamFiness(string sPathFicRss)
        {
            #region méthode de recherche
            //on récupère le numéro finess dans la première ligne exploitable du fichier
            StreamReader oStrd = new StreamReader(sPathFicRss, Encoding.Default);
            string sLig = oStrd.ReadLine();
            string sFiness = string.Empty;

            try
            {
                // Skips lines whose trimmed length is 59 characters or fewer, stopping at the
                // first longer line or at end of file.
                while (sLig != null && sLig.Trim().Length <= 59)
                {
                    sLig = oStrd.ReadLine();
                }

                // Takes the 9 characters from index 15 of the untrimmed line. An empty file, or
                // one with no line longer than 59 characters, raises the resource error instead.
                if (sLig != null && sLig.Trim().Length > 59)
                    sFiness = sLig.Substring(15, 9);
                else
                    throw new Exception(Resource.lct_FINNB_FichErr);


                CtrlFinessSrv OCtrlSrv = new CtrlFinessSrv(OCnfCur.sDirRef + Resource.lct_FichRefFin);
                List<CtrlFiness> oLstFiness = OCtrlSrv.RechListFinessParCol(NomColonne.finessPmsi, sFiness);
                // Keeps only the reference entries whose Mco value equals the resource key.
                List<CtrlFiness> oLstFinessRec = oLstFiness.Where(o => o.Mco == Resource.lct_CleRech_MCO).ToList();

                //si le finess ne correspond à aucun établissement avec l'activité recherché alors on retourne une erreur
                if (oLstFinessRec.Count() == 0)
                {
                    throw new Exception(Resource.lct_FNBNoUse);
                }

                #endregion

                //on enregistre le finess dans le fichier ini
                Ini.IniFile oIni = new Ini.IniFile(OCnfCur.IniFile);
                // This is reached only after both checks pass, so a rejected number never
                // overwrites the stored one.
                oIni.IniWriteValue("section_param", "cle_finess", sFiness);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes the reader whether the search succeeds or throws.
                if (oStrd != null)
                    oStrd.Close();
            }
        }

        public string GetTtFileName()
        {
            Ini.IniFile oIni = new Ini.IniFile(OCnfCur.IniFile);
            string sFiness = oIni.IniReadValue("section_param", "cle_finess");
            string sPartie3 = oIni.IniReadValue("section_param", "cle_partie3");
            string sPartie2 = oIni.IniReadValue("section_param", "cle_partie2");
            // Part 2 comes before part 3. For example, FINESS 123456789, part 2 2015 and part 3
            // M01 give 123456789.2015.M01.
            return sFiness + "." + sPartie2 + "." + sPartie3;
        }
    }
}
