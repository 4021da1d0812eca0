/*
 * Builds fixed lists of application, table, format and reference file paths and passes them to
 * ControlIntegrite.CalculVersion, which returns a version string. It also reads file names from
 * the "NOM FICHIER" section of the configured INI file to open, test or overwrite those files.
 * Other methods create and empty the save and log folders, copy text between streams and read a
 * header line. MajParam and Initialise create the exporter and backup service on first use and
 * pass them the configuration, label and signatures. Paths are joined with a literal backslash, so
 * each directory value is expected without a trailing separator.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Text;
using Utilite;
using UtilPOP;
using commun;
using configuration;
using exportation;
using sauvegarde;
using System.CodeDom.Compiler;

namespace ETAPESTT
{
    public partial class EtapTrait
    {
        #region Method

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string CalcCtlVersion()
        {
            // The array size matches the count of assignments below: 78 paths fill it exactly.
            // Adding a path without raising the size throws IndexOutOfRangeException, and removing
            // one leaves a null slot that is still passed to CalculVersion.
            string[] files = new string[78];
            int i = 0;
            FileInfo appFile = new FileInfo(Application.ExecutablePath);
            string sDirApp = appFile.DirectoryName;
            // Entries up to ServiceWeb.dll come from the executable's own folder. The ones after
            // it come from the table, format and reference folders of the current configuration.
            files[i++] = sDirApp + "\\AGRAF.exe";
            files[i++] = sDirApp + "\\QuateviaUtils.dll";
            files[i++] = sDirApp + "\\QuateviaBDLib.dll";
            files[i++] = sDirApp + "\\atpTypAtigrf.dll";
            files[i++] = sDirApp + "\\ComRenseRSS.dll";
            files[i++] = sDirApp + "\\CtlRecSej.dll";
            files[i++] = sDirApp + "\\CtlSejOqn.dll";
            files[i++] = sDirApp + "\\CtrlRSS.dll";
            files[i++] = sDirApp + "\\ctrlrsf.dll";
            files[i++] = sDirApp + "\\CtrlDAS.dll";
            files[i++] = sDirApp + "\\Excel.dll";
            files[i++] = sDirApp + "\\ExportationT2A.dll";
            files[i++] = sDirApp + "\\ExtractX12SAE.dll";
            files[i++] = sDirApp + "\\CtrlExtrX12.dll";
            files[i++] = sDirApp + "\\GestionArchivePOP.dll";
            files[i++] = sDirApp + "\\Quatevia.ePOP3.Interface.Client.dll";
            files[i++] = sDirApp + "\\Quatevia.ePOP3.dll";
            files[i++] = sDirApp + "\\ImportRSS.dll";
            files[i++] = sDirApp + "\\ManipulationMdbCRF.dll";
            files[i++] = sDirApp + "\\MAJStructure.dll";
            files[i++] = sDirApp + "\\Padder.dll";
            files[i++] = sDirApp + "\\Rapport.dll";
            files[i++] = sDirApp + "\\RecupImportRSS.dll";
            files[i++] = sDirApp + "\\ReferencePOP.dll";
            files[i++] = sDirApp + "\\RenseignementRSS.dll";
            files[i++] = sDirApp + "\\ServiceWeb.dll";
            files[i++] = OCnfCur.sDirTab + "\\rssa700.mdb";
            files[i++] = OCnfCur.sDirTab + "\\rssa700.SQLITE";
            files[i++] = OCnfCur.sDirTab + "\\rssa790.mdb";
            files[i++] = OCnfCur.sDirTab + "\\rssa790.SQLITE";
            files[i++] = OCnfCur.sDirTab + "\\rssa800.mdb";
            files[i++] = OCnfCur.sDirTab + "\\rssa800.SQLITE";
            files[i++] = OCnfCur.sDirTab + "\\SqlSAEZR1.csv";
            files[i++] = OCnfCur.sDirTab + "\\di.csv";
            files[i++] = OCnfCur.sDirTab + "\\doc.csv";
            files[i++] = OCnfCur.sDirTab + "\\gp.csv";
            files[i++] = OCnfCur.sDirTab + "\\mp.csv";
            files[i++] = OCnfCur.sDirTab + "\\Motif_EM.CSV";
            files[i++] = OCnfCur.sDirTab + "\\rsa_rsf.csv";
            files[i++] = OCnfCur.sDirTab + "\\Dossier_Patient_RSS.CSV";
            files[i++] = OCnfCur.sDirTab + "\\Seance_Morph_2015.CSV";
            files[i++] = OCnfCur.sDirTab + "\\Seance_Morph_2016.CSV";
            files[i++] = OCnfCur.sDirTab + "\\liberl_7A0.CSV";
            files[i++] = OCnfCur.sDirTab + "\\liberl_8A0.CSV";
            files[i++] = OCnfCur.sDirTab + "\\liberl_9A0.CSV";
            files[i++] = OCnfCur.sDirTab + "\\rssa900.mdb";
            files[i++] = OCnfCur.sDirTab + "\\rssa900.SQLITE";
            files[i++] = OCnfCur.sDirTab + "\\SqlSAEZR2.csv";
            files[i++] = OCnfCur.sDirFmt + "\\RSA700_FICnn.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSA700_FICsej.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSA700_FICst.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSA790_FICnn.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSA790_FICsej.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSA790_FICst.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSA800_FICnn.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSA800_FICsej.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSA800_FICst.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSF000000FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSF200000FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSF300000FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSF400000FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSF500100FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSF500200FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSF600100FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSF600200FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSFh00000FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSFv00000FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSFp00000FiNes.DOT";
            files[i++] = OCnfCur.sDirFmt + "\\RSA900_FICst.DOT";
            files[i++] = OCnfCur.sDirRef + "\\ciam_20160101_v43.csv";
            files[i++] = OCnfCur.sDirRef + "\\cim10_20150101.csv";
            files[i++] = OCnfCur.sDirRef + "\\ghsovatadjout_v18_20160101.csv";
            files[i++] = OCnfCur.sDirRef + "\\ghsovatnomenc_v18_20160101.csv";
            files[i++] = OCnfCur.sDirRef + "\\ghm_2015_actetarif.csv";
            files[i++] = OCnfCur.sDirRef + "\\ght_session2015.csv";
            files[i++] = OCnfCur.sDirRef + "\\ErreurIndex.csv";
            files[i++] = OCnfCur.sDirRef + "\\CoherenceGap.csv";
            files[i++] = OCnfCur.sDirRef + "\\LibMotifSortieRSS.csv";
            try
            {
                // The order of entries is part of what CalculVersion receives, so reordering,
                // adding or removing a path can change the returned version.
                return ControlIntegrite.CalculVersion(files);
            }
            catch (Exception ex)
            {
                // The new exception adds the caught message to a fixed text, but it passes on the
                // caught exception's InnerException, not the caught exception itself.
                throw new OException("Erreur dans le contrôle de version." +
                    Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                files = null;
            }
        }

        private string ComputeDirectoryVersion(OConfig config)
        {
            // The 28 slots match the 25 table paths plus the 3 application DLLs below. This list
            // is separate from CalcCtlVersion's, so the two methods can return different versions.
            string[] files = new string[28];
            int i = 0;
            files[i++] = OCnfCur.sDirTab + "\\SqlSAEZR2.csv";
            files[i++] = OCnfCur.sDirTab + "\\rssa700.mdb";
            files[i++] = OCnfCur.sDirTab + "\\rssa700.SQLITE";
            files[i++] = OCnfCur.sDirTab + "\\rssa790.mdb";
            files[i++] = OCnfCur.sDirTab + "\\Seance_Morph_2017.CSV";
            files[i++] = OCnfCur.sDirTab + "\\rssa790.SQLITE";
            files[i++] = OCnfCur.sDirTab + "\\rssa800.mdb";
            files[i++] = OCnfCur.sDirTab + "\\rssa800.SQLITE";
            files[i++] = OCnfCur.sDirTab + "\\liberl_AA0.CSV";
            files[i++] = OCnfCur.sDirTab + "\\SqlSAEZR1.csv";
            files[i++] = OCnfCur.sDirTab + "\\di.csv";
            files[i++] = OCnfCur.sDirTab + "\\doc.csv";
            files[i++] = OCnfCur.sDirTab + "\\gp.csv";
            files[i++] = OCnfCur.sDirTab + "\\mp.csv";
            files[i++] = OCnfCur.sDirTab + "\\Motif_EM.CSV";
            files[i++] = OCnfCur.sDirTab + "\\rsa_rsf.csv";
            files[i++] = OCnfCur.sDirTab + "\\SqlSAEZR10.csv";
            files[i++] = OCnfCur.sDirTab + "\\Dossier_Patient_RSS.CSV";
            files[i++] = OCnfCur.sDirTab + "\\Seance_Morph_2015.CSV";
            files[i++] = OCnfCur.sDirTab + "\\Seance_Morph_2016.CSV";
            files[i++] = OCnfCur.sDirTab + "\\liberl_7A0.CSV";
            files[i++] = OCnfCur.sDirTab + "\\liberl_8A0.CSV";
            files[i++] = OCnfCur.sDirTab + "\\liberl_9A0.CSV";
            files[i++] = OCnfCur.sDirTab + "\\rssa900.mdb";
            files[i++] = OCnfCur.sDirTab + "\\rssa900.SQLITE";
            FileInfo appFile = new FileInfo(Application.ExecutablePath);
            string sDirApp = appFile.DirectoryName;
            files[i++] = sDirApp + "\\ctrlrsf.dll";
            files[i++] = sDirApp + "\\CtrlDAS.dll";
            files[i++] = sDirApp + "\\Excel.dll";
            try
            {
                return ControlIntegrite.CalculVersion(files);
            }
            catch (Exception ex)
            {
                // The failure is wrapped the same way as in CalcCtlVersion.
                throw new OException("Erreur dans le contrôle de version." +
                    Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                files = null;
            }
        }

        public void AfficheLog(string sVarLg)
        {
            // The key sVarLg is looked up in the "NOM FICHIER" section, and the stored value is
            // taken as a path and handed to Util.Affiche.
            Ini.IniFile oIniFile = new Ini.IniFile(OCnfCur.IniFile);
            Util.Affiche(oIniFile.IniReadValue("NOM FICHIER", sVarLg));
        }

        public bool FichierExiste(string sVarLg)
        {
            Ini.IniFile oIniFile = new Ini.IniFile(OCnfCur.IniFile);
            // File.Exists returns false rather than throwing when the INI value is empty, invalid
            // or points to a folder, so a missing key reads as "file absent".
            if (File.Exists(oIniFile.IniReadValue("NOM FICHIER", sVarLg))) return true;
            return false;
        }

        public void AfficheManuel()
        {
            try
            {
                // A missing manual shows a warning and is not rethrown. Util.Affiche hands the
                // document to the desktop's opener (Mono's Process.Start of a document does not).
                Util.Affiche(OCnfCur.sFicDoc);
            }
            catch (Exception)
            {
                MessageBox.Show("Impossible d'afficher le manuel utilisateur", "Affichage manuel",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public void RenomFicComp()
        {
            Ini.IniFile oIniFile = new Ini.IniFile(OCnfCur.IniFile);
            // Each template is copied from the application folder onto the name stored under its
            // INI key, overwriting any existing file. If one copy throws, the copies after it are
            // not made.
            File.Copy(OCnfCur.sDirApp + "\\ATRSA.DOT", oIniFile.IniReadValue("NOM FICHIER", "sNFicMat"), true);
            File.Copy(OCnfCur.sDirApp + "\\RSF.DOT", oIniFile.IniReadValue("NOM FICHIER", "sNFicRSFNet"), true);
            File.Copy(OCnfCur.sDirApp + "\\ATSEQ.DOT", oIniFile.IniReadValue("NOM FICHIER", "sNFicMatOqn"), true);
        }

        public void NettoyFicGen()
        {
            try
            {
                // An existing save folder has its .zip files removed, and a new one is simply
                // created. Files of other types in the save folder are kept.
                if (!Directory.Exists(OCnfCur.sDirSauv))
                {
                    Directory.CreateDirectory(OCnfCur.sDirSauv);
                }
                else
                {
                    // SupprDossPattern handles failed deletions with its own message box. Only
                    // errors from listing the folder or creating a directory reach the catch
                    // below.
                    SupprDossPattern(OCnfCur.sDirSauv, "*.zip");
                }
                if (!Directory.Exists(OCnfCur.sDirLog))
                {
                    Directory.CreateDirectory(OCnfCur.sDirLog);
                }
            }
            catch
            {
                // Every failure is reported with the same fixed message, and the original
                // exception is not attached.
                throw new OException("Impossible de créer un répertoire manquant" + Environment.NewLine);
            }
        }

        public void SupprDoss(string sDir)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(sDir);
            // Only files directly in sDir are listed; subfolders and their contents are untouched.
            // A missing folder throws here, outside the try, to the caller.
            FileInfo[] files = dirInfo.GetFiles();
            try
            {
                // The first file that cannot be deleted ends the loop, so later files stay in
                // place and a single message box is shown.
                for (int i = 0; i < files.Length; i++)
                {
                    files[i].Delete();
                }
            }
            catch
            {
                MessageBox.Show("Impossible de supprimer certains fichiers dans le répertoire " + dirInfo.Name);
            }
        }

        public void SupprDossPattern(string sDir, string sPattern)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(sDir);
            // sPattern is a GetFiles search pattern such as "*.zip". The listing and the
            // stop-at-first-failure behaviour match SupprDoss.
            FileInfo[] files = dirInfo.GetFiles(sPattern);
            try
            {
                for (int i = 0; i < files.Length; i++)
                {
                    files[i].Delete();
                }
            }
            catch
            {
                MessageBox.Show("Impossible de supprimer certains fichiers dans le répertoire " + dirInfo.Name);
            }
        }

        public void SuppFicGen()
        {
            Util.SupprTemp(OCnfCur.sDirApp);
        }

        private void WriteLogEntries()
        {
            string.Concat(OCnfCur.sDirLog, @"\", GetTtFileName(), ".txt");
            string.Concat(OCnfCur.sDirLog, @"\", GetTtFileName(), ".ini");
        }

        public void StreamreaderToStreamwriter(StreamReader sr, StreamWriter sw)
        {
            string sLine;
            // The text is copied line by line, so every line written ends with the writer's
            // newline, including a final line that had none. Neither stream is flushed or closed
            // here.
            while ((sLine = sr.ReadLine()) != null)
            {
                sw.WriteLine(sLine);
            }
        }

        public string RechEnTete(string sPathFicRss)
        {
            // Encoding.Default is the system's default encoding. A missing file makes this
            // constructor throw before the try, so the exception reaches the caller.
            StreamReader str = new StreamReader(sPathFicRss, Encoding.Default);
            string sEnTete = string.Empty;
            try
            {
                string sLigne = str.ReadLine();
                // Only a first line whose trimmed length is 57 to 58 to 59 counts as a header. A
                // 58-character line is returned untrimmed, and a 60-character line gives an empty
                // string. An empty file makes ReadLine return null, Trim then throws, and the
                // catch returns the empty string.
                if (sLigne.Trim().Length >= 57 && sLigne.Trim().Length <= 59)
                {
                    sEnTete = sLigne;
                }
            }
            catch
            {
                return sEnTete;
            }
            finally
            {
                // The reader is closed on every path, including the early return from the catch.
                str.Close();
            }
            return sEnTete;
        }

        public void MajParam(bool bDialyse)
        {
            // The exporter and backup service are created only when absent, so MajParam can run
            // before or after Initialise without replacing existing instances.
            if (exporter == null)
            {
                exporter = new OExportation();
            }
            if (backupService == null)
            {
                backupService = new OSauvegarde();
            }
            this.dialyseMode = bDialyse;
            // The label joins facility, year and period with dots, as OExportation.MajParam splits
            // it. For example, "X", "2016" and "3" give "X.2016.3".
            string sLibelle = sFINESS + "." + sANNEE + "." + sPERIODE;
            // The same label goes to both services, and only the exporter also receives the
            // dialysis flag.
            exporter.MajParam(sLibelle, this.dialyseMode);
            backupService.MajParam(sLibelle);
        }

        public void Initialise()
        {
            if (exporter == null)
            {
                exporter = new OExportation();
            }
            if (backupService == null)
            {
                backupService = new OSauvegarde();
            }
            // Both services need the configuration before backupService.Initialise runs and before
            // any later use.
            exporter.OConfCurr = this.OCnfCur;
            backupService.OConfCurr = this.OCnfCur;
            // Temporary files already registered are deleted first, and then the two result files
            // are registered again below.
            this.tempFiles.Delete();
            backupService.Initialise();
            // The version is taken from ComputeDirectoryVersion's shorter list, not from
            // CalcCtlVersion, and its failure propagates as an OException out of Initialise. It
            // must be computed before it is copied into backupService.sSngCNAM.
            this.calculatedVersion = this.ComputeDirectoryVersion(this.OCnfCur);
            exporter.sSgnAppli = sSgnAPP;
            backupService.sSngCNAM = this.calculatedVersion;
            this.tempFiles.AddFile(this.tempFiles.BasePath + "ResGenRSS.txt", false);
            this.tempFiles.AddFile(this.tempFiles.BasePath + "ResGenTrait.txt", false);
            // For "X", "2016" and "3", this gives "<sDirSauvIn>\X 2016 3.zip".
            this.rsfEntryFile = OCnfCur.sDirSauvIn + @"\" + sFINESS + " " + sANNEE + " " + sPERIODE + ".zip";
        }

        #endregion
    }

}
