/*
 * Archives a processing run's files and publishes the run's file paths through an INI file.
 * CollectBackupFiles moves RSS and error files into the input backup folder, registers log files,
 * builds the backup and a signature file, and stores the signature in sSignatureDATIM.
 * ExportArchives reads that value and backupService.sFicSIGDATIM, so CollectBackupFiles must run
 * before it. EcritIniAgraf writes paths prefixed by GetTtFileName into the PARAM_AGRAF section of
 * OCnfCur.IniFile, and EcritGlobales reads some of those keys back into the class's fields.
 */
using System;
using System.IO;

namespace ETAPESTT
{
	public partial class EtapTrait
	{
		/// <summary>Fonctions et procédures pour l'archivage </summary>
		private void CollectBackupFiles()
		{
			string[] sFiles;
			try
			{
				// File.Move throws when the destination exists, so any RssUsedFile left from an
				// earlier run is deleted before the RSS file is moved onto that name.
				if (File.Exists(RssUsedFile)) File.Delete(RssUsedFile);
				//' Copie RSS
				string sFicRss = OCnfCur.sDirSauvIn + "RSS.";
				// When the RSS file is absent nothing is moved, and RssUsedFile stays deleted.
				if (File.Exists(sFicRss)) File.Move(sFicRss, RssUsedFile);
				string sFicRssPriveSeul = OCnfCur.sDirSauvIn + "RSSPRIVESEUL" + ".";
				// Only in dialysis mode is the private RSS file renamed with the run prefix, and
				// it stays in sDirSauvIn, the folder later passed to CreaSauvegarde and listed for
				// CreaFicSignDatim.
				if (dialyseMode && File.Exists(sFicRssPriveSeul)) File.Move(sFicRssPriveSeul, OCnfCur.sDirSauvIn + @"\" + GetTtFileName() + ".RSSPRIVESEUL" + ".");
				string sFicErr = OCnfCur.sDirApp + "TraitErrGroups.XLSM";
				// The error workbook leaves the application folder for sDirSauvIn under a
				// run-prefixed name, so it is included in that folder's listing below.
				if (File.Exists(sFicErr)) File.Move(sFicErr, OCnfCur.sDirSauvIn + @"\" + GetTtFileName() + ".TraitErrGroups.XLSM");
				//' Archivage des fichiers de LOG
				sFiles = Directory.GetFiles(OCnfCur.sDirLog, sFINESS + "*");

				// Every log file whose name starts with sFINESS is registered against the output
				// backup folder; none matching means nothing is added.
				foreach (string sFile in sFiles)
					backupService.AjoutSauvegarde(OCnfCur.sDirSauvOut, sFile);

				// The count is assigned before CreaSauvegarde runs, since that call follows
				// immediately.
				backupService.nbNumerosAnonymes = anonymizedCount;
				backupService.CreaSauvegarde(OCnfCur.sDirSauvIn, OCnfCur.sDirSauvOut);

				//' Traitement archive pour Logiciel de Signature
				backupService.CreaFicSignDatim(
				Directory.GetFiles(OCnfCur.sDirSauvIn),
				Directory.GetFiles(OCnfCur.sDirSauvOut));

				// Kept in a field because ExportArchives copies it to the exporter.
				sSignatureDATIM = backupService.sSngDATIM;

			}
			catch (Exception ex)
			{
				// Any failure becomes a commun.OException whose message is the archiving error
				// text, a line break, then the caught message.
				throw new commun.OException("Erreur lors de l'archivage :" + Environment.NewLine + ex.Message, ex.InnerException);
			}
			finally
			{
				sFiles = null;
			}
		}

		/// <summary>Fonctions et procédures pour l'archivage </summary>
		private void ExportArchives()
		{

			string[] sFiles;
			// Each pattern contributes at most one file to the export.
			string[] aCNT1 = { "RSA*.COU", "RSA*.COX", "RSA*.COZ", "RSA*.COM", "RSA*.CMU", "RSA*.COO", "RSA*.COR", "RSA*.COH", "RSA*.CON", "RSA*.CMX", "RSS*.COU", "RSS*.COX", "RSS*.COZ" };
			string[] aCNT3 = { "ATU*.CNI" };
			string[] aCNT3PRIVE = { "ATUPRIVE*.CNI" };

			try
			{
				exporter.sSgnDATIM = sSignatureDATIM;
				// Resetting before each batch keeps files from a previous export out of the next
				// one.
				exporter.razArchive();
				foreach (string sPattern in aCNT1)
				{
					sFiles = Directory.GetFiles(OCnfCur.sDirSauvOut, sPattern);

					// Only sFiles[0] is added. For example, if two files match "RSA*.COU", only
					// the first one Directory.GetFiles returns is exported, and a pattern with no
					// match is skipped.
					if (sFiles.Length != 0)
						exporter.AjoutExport(sFiles[0]);
				}
				// The signature file is appended to every export, after the data files.
				exporter.AjoutExport(backupService.sFicSIGDATIM);
				exporter.GenereExport("NORMAL.DIFFUSION.CNT1");

				// Dialysis mode chooses the second export: ATUPRIVE files go to
				// PRIVE.DIFFUSION.CNT1PRIVE. Otherwise, ATU files go to NORMAL.DIFFUSION.CNT2.
				if (dialyseMode)
				{
					exporter.razArchive();
					foreach (string sPattern in aCNT3PRIVE)
					{
						sFiles = Directory.GetFiles(OCnfCur.sDirSauvOut, sPattern);

						if (sFiles.Length != 0)
							exporter.AjoutExport(sFiles[0]);
					}
					exporter.AjoutExport(backupService.sFicSIGDATIM);
					exporter.GenereExport("PRIVE.DIFFUSION.CNT1PRIVE");

				}
				else
				{
					exporter.razArchive();
					foreach (string sPattern in aCNT3)
					{
						sFiles = Directory.GetFiles(OCnfCur.sDirSauvOut, sPattern);
						if (sFiles.Length != 0)
							exporter.AjoutExport(sFiles[0]);
					}
					exporter.AjoutExport(backupService.sFicSIGDATIM);
					exporter.GenereExport("NORMAL.DIFFUSION.CNT2");
				}

			}
			catch (Exception ex)
			{
				throw new commun.OException("Erreur lors de l'archivage :" + Environment.NewLine + ex.Message, ex.InnerException);
			}
		}

		/// <summary>Ecriture de l'INI pour Capsil</summary>
		public void EcritIniAgraf(string sFicPath)
		{

			//Création du fichier pour capsil
			Ini.IniFile oIni = new Ini.IniFile(OCnfCur.IniFile);
			// Computed once so every entry shares one prefix. For example, if it returns "X",
			// LOG_GENERAL becomes sDirLog + "\X.GENERAL.LOG".
			string sTtFileName = GetTtFileName();

			// Every key is written in the PARAM_AGRAF section. SAUV_GENERAL and Q31ARM receive the
			// same path, as do RELCHA and RELCHAERR.
			oIni.IniWriteValue("PARAM_AGRAF", "LOG_GENERAL", OCnfCur.sDirLog + @"\" + sTtFileName + ".GENERAL.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "SAUV_GENERAL", OCnfCur.sDirSauvOut + @"\" + sTtFileName + ".GENERALLOG.ARM");
			oIni.IniWriteValue("PARAM_AGRAF", "LOG_GENRSAP", OCnfCur.sDirLog + @"\" + sTtFileName + ".GENRSAP.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "SAUV_GENRSAP", OCnfCur.sDirSauvOut + @"\" + sTtFileName + ".GENRSAPLOG.ARM");

			// Q31 is the only value taken verbatim from the caller; the others are built from
			// configured folders.
			oIni.IniWriteValue("PARAM_AGRAF", "Q31", sFicPath);
			oIni.IniWriteValue("PARAM_AGRAF", "Q31ARM", OCnfCur.sDirSauvOut + @"\" + sTtFileName + ".GENERALLOG.ARM");

			oIni.IniWriteValue("PARAM_AGRAF", "ERRORC", OCnfCur.sDirSauvOut + @"\" + sTtFileName + ".ERRORC.ARM");
			oIni.IniWriteValue("PARAM_AGRAF", "RSA", OCnfCur.sDirSauvOut + @"\" + sTtFileName + ".RSA.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "RSF", OCnfCur.sDirSauvOut + @"\" + sTtFileName + ".RSF.LOG");

			oIni.IniWriteValue("PARAM_AGRAF", "RSS", OCnfCur.sDirLog + @"\" + sTtFileName + ".RSS.LOG");
			// REF holds a folder, not a file, and ends with a separator.
			oIni.IniWriteValue("PARAM_AGRAF", "REF", OCnfCur.sDirFmt + @"\");
			oIni.IniWriteValue("PARAM_AGRAF", "PLOG", OCnfCur.sDirLog + @"\" + sTtFileName + ".CTRLECRAN.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "SAVPLOG", OCnfCur.sDirSauvOut + @"\" + sTtFileName + ".CTLRSSARCH.ARM");
			oIni.IniWriteValue("PARAM_AGRAF", "DGFARM", OCnfCur.sDirSauvOut + @"\" + sTtFileName + ".DIAGFLXARCH.ARM");
			oIni.IniWriteValue("PARAM_AGRAF", "DGF1", OCnfCur.sDirWks + @"\" + sTtFileName + ".DGF1.ANO");

			oIni.IniWriteValue("PARAM_AGRAF", "RELCHA", OCnfCur.sDirLog + @"\" + sTtFileName + ".RELCHA.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "PIP", OCnfCur.sDirLog + @"\" + sTtFileName + ".PIP.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "GENATU", OCnfCur.sDirLog + @"\" + sTtFileName + ".GENATU.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "CNTATU", OCnfCur.sDirLog + @"\" + sTtFileName + ".CNTATU.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "OQNATATUPRIVE", OCnfCur.sDirLog + @"\" + sTtFileName + ".OQNATU.PRIVE.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "OQNARMATUPRIVE", OCnfCur.sDirLog + @"\" + sTtFileName + ".OQNATUCIVAYE.ARM");

			oIni.IniWriteValue("PARAM_AGRAF", "ATUERREUR", OCnfCur.sDirLog + @"\" + sTtFileName + ".GENATUERR.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "ATUARMERREUR", OCnfCur.sDirLog + @"\" + sTtFileName + ".GENATUERRARCH.ARM");

			oIni.IniWriteValue("PARAM_AGRAF", "ORSAANO", OCnfCur.sDirLog + @"\" + sTtFileName + ".RSA.ANO");
			oIni.IniWriteValue("PARAM_AGRAF", "ORSSANO", OCnfCur.sDirLog + @"\" + sTtFileName + ".RSS.ANO");
			// MOISPREC, CLEDA1 and FACTOPP use fixed names without the run prefix, so every run
			// points to the same files.
			oIni.IniWriteValue("PARAM_AGRAF", "MOISPREC", OCnfCur.sDirApp + @"\MOISPRECEDENT.WKS");
			oIni.IniWriteValue("PARAM_AGRAF", "OATUANO", OCnfCur.sDirSauvOut + @"\" + sTtFileName + ".ATU.ANO");

			oIni.IniWriteValue("PARAM_AGRAF", "RELCHAERR", OCnfCur.sDirLog + @"\" + sTtFileName + ".RELCHA.LOG");
			oIni.IniWriteValue("PARAM_AGRAF", "RELCHAARCH", OCnfCur.sDirLog + @"\" + sTtFileName + ".ERRORC.ARM");

			oIni.IniWriteValue("PARAM_AGRAF", "DIFFUSION_FACT", OCnfCur.sDirLog + @"\" + sTtFileName + ".DIFFUSIONERR.LOG");

			oIni.IniWriteValue("PARAM_AGRAF", "DIFFERENTIEL", OCnfCur.sDirLog + @"\" + sTtFileName + ".DIFFUSIONERR.ARM");

			oIni.IniWriteValue("PARAM_AGRAF", "DGF2", OCnfCur.sDirWks + @"\" + sTtFileName + ".DGF2.ANO");
			oIni.IniWriteValue("PARAM_AGRAF", "CLEDA1", OCnfCur.sDirWks + @"\CURSEUR.WKS");
			oIni.IniWriteValue("PARAM_AGRAF", "FACTOPP", OCnfCur.sDirWks + @"\FactOPP.CLEDA1");

		}

		/// <summary>Lecture des chemins de fichiers depuis l'INI</summary>
		public void EcritGlobales()
		{
			// The keys read here are among those EcritIniAgraf writes, so that method must run
			// first for these fields to hold the current run's paths. Each field takes the value
			// of the key named beside it, whatever the field name suggests.
			Ini.IniFile oIni = new Ini.IniFile(OCnfCur.IniFile);
			g_FicFactErr = oIni.IniReadValue("PARAM_AGRAF", "LOG_GENERAL");
			g_FicMerge = oIni.IniReadValue("PARAM_AGRAF", "SAUV_GENERAL");
			g_FicMergeErr = oIni.IniReadValue("PARAM_AGRAF", "LOG_GENRSAP");
			RsaFile = oIni.IniReadValue("PARAM_AGRAF", "SAUV_GENRSAP");
			RssFile = oIni.IniReadValue("PARAM_AGRAF", "Q31");
			AnoFile = oIni.IniReadValue("PARAM_AGRAF", "Q31ARM");
			PipFile = oIni.IniReadValue("PARAM_AGRAF", "ERRORC");
			AtuFile = oIni.IniReadValue("PARAM_AGRAF", "RSA");
			g_FicRsaErr = oIni.IniReadValue("PARAM_AGRAF", "RSF");
			g_FicRsaDiff = oIni.IniReadValue("PARAM_AGRAF", "RSS");
			g_LogGeneral = oIni.IniReadValue("PARAM_AGRAF", "REF");
			g_LogGenrsap = oIni.IniReadValue("PARAM_AGRAF", "PLOG");
			g_FicRsfa = oIni.IniReadValue("PARAM_AGRAF", "SAVPLOG");
			g_FicFact = oIni.IniReadValue("PARAM_AGRAF", "MOISPREC");
			g_FicUMansi = oIni.IniReadValue("PARAM_AGRAF", "DGF1");
			g_FicCltFact = oIni.IniReadValue("PARAM_AGRAF", "OATUANO");
			g_FicCltLog = oIni.IniReadValue("PARAM_AGRAF", "RELCHAERR");
		}
	}
}
