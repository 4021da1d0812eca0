/*
 * Builds the full set of folder and file paths the program works in and hands them out through
 * properties. It starts from a working folder read from user settings and the software name read
 * from the application settings. Each property checks the disk when read. Working folders
 * (workspace, backups, outputs, logs, converter) are created if absent, while system, reference,
 * format, table and database folders and the documentation, database and signature files raise an
 * OException when missing. RefreshDossiers and DeleteDossiers empty groups of these folders but
 * keep signature files, VerifDossiers checks that the expected application and database files are
 * present, and VerifSig compares an expected signature with the one stored in the signature file.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using System.IO;
using commun;
using DosDevices;


namespace configuration
{
    public class OConfig
    {
        /// <summary>
        /// Raw paths fixed once by the constructor; the public properties below return them after
        /// adding the existence check or the folder creation.
        /// </summary>
        private string sDirAppA;
        private string sDirSysA;
        private string sDirWksA;
        private string sDirMnfA;
        private string sDirFmtA;
        private string sFicDocA;
        private string sDirTabA;
        private string sFicSigA;
        private string sFicIniA;
        private string sDirLogA;
        private string sDirExpA;
        private string sDirSauvA;
        private string sDirCtlA;
        private string sDirRefA;
        private string sDirBdA;
        private string sFicBdAgraf;

        /// <summary>
        /// Precondition: the SysAgraf folder under the working folder must already exist, since
        /// building the signature path reads sDirSys, which throws OException otherwise; a missing
        /// software-name setting makes the ToLower calls throw.
        /// </summary>
        public OConfig(string sExecutable)
        {
            FileInfo oFicExe = new FileInfo(sExecutable);
            string sNomLogiciel = RenvoiNomLogiciel();
            sDirAppA = Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail;
            // The working folder is saved as the user picked it, without a final separator.
            if (sDirAppA != string.Empty && !sDirAppA.EndsWith("\\") && !sDirAppA.EndsWith(Constantes.sSepFic)) { sDirAppA += Constantes.sSepFic; }
            // Example: a working folder "C:\Agraf\" already ends with a backslash, so it is kept
            // as is and the system folder becomes "C:\Agraf\SysAgraf/".
            sDirSysA = sDirAppA + "SysAgraf/";
            sFicDocA = string.Concat(Path.GetDirectoryName(Application.ExecutablePath), Constantes.sRepDoc, sNomLogiciel.ToLower(), Constantes.sExtDoc);
            sFicIniA = sDirAppA + "Agraf.ini";
            // Goes through the sDirSys property rather than the field, so the constructor throws
            // here if the system folder is missing.
            sFicSigA = string.Concat(sDirSys, Constantes.sSepFic, sNomLogiciel.ToLower(), Constantes.sExtSig);
            sDirWksA = sDirAppA + "WksAgraf/";
            sDirCtlA = sDirWksA + "ConvertisseurAGRAF/";
            sDirMnfA = sDirWksA + "PourMnf/";
            sDirLogA = sDirAppA + "AGRAF_V700/Logs/";
            sDirTabA = sDirAppA + Constantes.sRepTab;
            sDirExpA = sDirAppA + "DonneesSorties/";
            sDirSauvA = sDirAppA + "WksSauvAgraf/";
            sDirRefA = sDirSysA + Constantes.sRepRef;
            sDirFmtA = sDirSysA + Constantes.sRepFmt;
            sDirBdA = sDirSysA + Constantes.sRepBd;
            // The database file is named after the software name in lower case with the database
            // extension, inside the database subfolder of SysAgraf.
            sFicBdAgraf = string.Concat(sDirBdA, Constantes.sSepFic, sNomLogiciel.ToLower(), Constantes.sExtBd);

            // Le fichier de signature situé à côté de l'exécutable est prioritaire s'il existe
            string sFicSigExe = string.Concat(oFicExe.DirectoryName, Constantes.sSepExe, sNomLogiciel.ToLower(), Constantes.sExtSig);
            // When both paths are the same string the existence check is skipped; otherwise an
            // existing file next to the executable replaces the system-folder one for every later
            // read of SignatureFile.
            if (!sFicSigExe.Equals(sFicSigA) && File.Exists(sFicSigExe))
            {
                sFicSigA = sFicSigExe;
            }
        }

        public string sDirApp
        {
            get { return sDirAppA; }
        }

        public string sDirSys
        {
            get
            {
                // The system folder is never created here; its absence throws.
                if (!Directory.Exists(sDirSysA))
                {
                    throw new commun.OException(Constantes.sMessAccesDossier);
                }
                return sDirSysA;
            }
        }

        public string sDirWks
        {
            get
            {
                if (!Directory.Exists(sDirWksA))
                {
                    Directory.CreateDirectory(sDirWksA);
                }
                return sDirWksA;
            }
        }

        public string sDirSauv
        {
            get
            {
                if (!Directory.Exists(sDirSauvA))
                {
                    Directory.CreateDirectory(sDirSauvA);
                }
                return sDirSauvA;
            }
        }

        /// <summary>
        /// Despite the name, IN and OUT are placed under the workspace folder, not the backup
        /// folder; each read of sDirWks here also creates the workspace folder if needed.
        /// </summary>
        public string sDirSauvIn
        {
            get
            {
                if (!Directory.Exists(sDirWks + "IN/"))
                {
                    Directory.CreateDirectory(sDirWks + "IN/");
                }
                return sDirWks + "IN/";
            }
        }

        public string sDirSauvOut
        {
            get
            {
                if (!Directory.Exists(sDirWks + "OUT/"))
                {
                    Directory.CreateDirectory(sDirWks + "OUT/");
                }
                return sDirWks + "OUT/";
            }
        }

        public string sDirExp
        {
            get
            {
                if (!Directory.Exists(sDirExpA))
                {
                    Directory.CreateDirectory(sDirExpA);
                }
                return sDirExpA;
            }
        }

        public string sDirMnf
        {
            get
            {
                if (!Directory.Exists(sDirMnfA))
                {
                    Directory.CreateDirectory(sDirMnfA);
                }
                return sDirMnfA;
            }
        }

        /// <summary>
        /// This file and the folders read below that throw are never created: a missing one raises
        /// OException with a fixed message, for some followed by the missing path.
        /// </summary>
        public string sFicDoc
        {
            get
            {
                if (!File.Exists(sFicDocA))
                {
                    throw new OException(Constantes.sNoFicDoc);
                }
                return sFicDocA;
            }
        }

        public string DatabaseFile
        {
            get
            {
                if (!File.Exists(sFicBdAgraf))
                {
                    throw new OException(Constantes.sNoFicBdI + sFicBdAgraf);
                }
                return sFicBdAgraf;
            }
        }

        public string IniFile
        {
            get { return sFicIniA; }
        }

        public string SignatureFile
        {
            get
            {
                if (!File.Exists(sFicSigA))
                {
                    throw new OException(Constantes.sNoFicSig + sFicSigA);
                }
                return sFicSigA;
            }
        }

        public string sDirCtl
        {
            get
            {
                if (!Directory.Exists(sDirCtlA))
                {
                    Directory.CreateDirectory(sDirCtlA);
                }
                return sDirCtlA;
            }
        }

        public string sDirRef
        {
            get
            {
                if (!Directory.Exists(sDirRefA))
                {
                    throw new OException(Constantes.sCorpsOetRef);
                }
                return sDirRefA;
            }
        }

        public string sDirBd
        {
            get
            {
                if (!Directory.Exists(sDirBdA))
                {
                    throw new OException(Constantes.sNoDossierBd);
                }
                return sDirBdA;
            }
        }

        public string sDirFmt
        {
            get
            {
                if (!Directory.Exists(sDirFmtA))
                {
                    throw new OException(Constantes.sReprecFmt);
                }
                return sDirFmtA;
            }
        }

        public string sDirTab
        {
            get
            {
                if (!Directory.Exists(sDirTabA))
                {
                    throw new OException(Constantes.sDossierTableauxDb);
                }
                return sDirTabA;
            }
        }

        public string sDirLog
        {
            get
            {
                if (!Directory.Exists(sDirLogA))
                {
                    Directory.CreateDirectory(sDirLogA);
                }
                return sDirLogA;
            }
        }

        public void RefreshDossiers()
        {
            // Reading sDirLog and sDirExp creates these folders if absent, but sDirFmt throws when
            // the format folder is missing, so in that case the log and output folders are already
            // cleaned when the exception leaves.
            CleanDossier(sDirLog, Constantes.sToutSaufSGN);
            CleanDossier(sDirExp, Constantes.sToutSaufSGN);
            CleanDossier(sDirFmt, Constantes.sFiltreFmt);
        }

        public void DeleteDossiers()
        {
            // Each property read creates its folder first, so cleaning never fails for a missing
            // folder; only files directly in each folder are matched, and files ending with the
            // signature marker are kept.
            CleanDossier(sDirCtl, Constantes.sToutSaufSGN);
            CleanDossier(sDirWks, Constantes.sToutSaufSGN);
            CleanDossier(sDirMnf, Constantes.sToutSaufSGN);
            CleanDossier(sDirSauvIn, Constantes.sToutSaufSGN);
            CleanDossier(sDirSauvOut, Constantes.sToutSaufSGN);
        }

        public void VerifDossiers()
        {
            DirectoryInfo oRepSys = new DirectoryInfo(sDirSys);
            // At least one file matching AgrafB*.i must be present in the system folder; sDirSys
            // throws first if the folder itself is missing.
            if (oRepSys.GetFiles("AgrafB*.i").Length < 1)
            {
                throw new OException(Constantes.sMessAppli);
            }

            DirectoryInfo oRepBd = new DirectoryInfo(sDirBd);
            // The database looked for is the file DatabaseFile names (names differ in case on Linux).
            if (oRepBd.GetFiles(Path.GetFileName(sFicBdAgraf)).Length < 1)
            {
                throw new OException(Constantes.sMessAppliI);
            }
        }

        private void CleanDossier(string sDir, string inFiltre)
        {
            // GetFiles is outside the try, so an error listing the folder goes to the caller
            // instead of showing the warning.
            DirectoryInfo oRep = new DirectoryInfo(sDir);
            FileInfo[] aoFichsTrunc = oRep.GetFiles(inFiltre);

            // The first file that fails to delete ends the loop: the remaining files stay in place
            // and a single warning naming the folder is shown, with no exception reaching the
            // caller.
            try
            {
                foreach (FileInfo oFich in aoFichsTrunc)
                {
                    if (!oFich.Name.EndsWith(Constantes.sFicSGN))
                    {
                        oFich.Delete();
                    }
                }
            }
            catch
            {
                MessageBox.Show(Constantes.sErrDelDir + oRep.Name, Constantes.sAgraf, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        //Fonction qui sert à renvoyer le nom du logiciel ex:"AGRAF"
        public string RenvoiNomLogiciel()
        {
            // The AppSettings indexer returns null when the key is absent, and nothing here
            // replaces that null.
            return ConfigurationManager.AppSettings[Constantes.LogicielAGRAF];
        }

        //Fonction qui sert à renvoyer la version du logiciel ex:"6.0.2"
        public string RenvoiVersionLogiciel()
        {
            return ConfigurationManager.AppSettings[Constantes.Version];
        }

        //Fonction permettant de vérifier la signature du cmp qu'on vient d'appliquer
        //sSignature renvoi la signature dans le cmp(sgn.txt)
        public void VerifSig(string sSgnACmp)
        {
            //Déclaration d'une variable contenant la signature dans le .cmp
            string sSignature = "";

            // SignatureFile throws OException before any reader is opened when the file is
            // missing.
            StreamReader srLect = new StreamReader(SignatureFile, System.Text.Encoding.Default);
            try
            {
                try
                {
                    string stemp = String.Empty;
                    // Only the last line counts because each line overwrites sSignature: for a
                    // three-line file, the signature is characters 10 to 41 of the third line.
                    // Every line must be at least 42 characters long or Substring throws, and an
                    // empty file leaves sSignature empty.
                    while ((stemp = srLect.ReadLine()) != null)
                    {
                        //on lit la signature dans le .cmp : 32 caractères à partir de l'indice 10
                        sSignature = stemp.Substring(10, 32);
                    }
                    // Exact, case-sensitive comparison; a mismatch raises the error and
                    // justification messages joined by a line break.
                    if (sSignature != sSgnACmp)
                    {
                        throw new OException(Constantes.sMessErr + Environment.NewLine + Constantes.sMessJustif);
                    }
                }
                catch (Exception ex)
                {
                    // Every exception, including the OException just above, reaches the caller as
                    // a plain Exception carrying the same message, with the original's inner
                    // exception attached rather than the original itself.
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }
            finally
            {
                // Closing in finally releases the file whether the comparison passes, fails, or a
                // read throws.
                srLect.Close();//il faut fermer le streamreader
            }

        }

    }
}
