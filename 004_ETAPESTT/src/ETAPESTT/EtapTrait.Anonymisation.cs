/*
 * Builds the anonymised output files for one processing run. ImportTraitFile backs up the input
 * file, has PmsiExporter write work files into the work folder, and turns whichever of them exist
 * into fill-rate, report and anonymisation files. It then counts valid records in AnoFile and
 * g_FicMerge for WriteFinalReport. ApplyDatabaseUpdates copies PATIENT into PASS_ANONYME and
 * replaces each name with a computed value, then rewrites the RSFA file and AnoFile line by line,
 * splicing in fields looked up by a 10-character patient key. ImportTraitFile creates OTraitCur
 * when it is null; ApplyDatabaseUpdates reads OTraitCur.sDataConnexion without doing so.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using configuration;
using commun;
using Utilite;
using QUATEVIA.API.PP.UTILS.BD;

namespace ETAPESTT
{
	public partial class EtapTrait
	{
		/// <summary>
		/// Procedure de traitement
		/// </summary>
		/// <param name="traitFile"></param>
		private void ImportTraitFile(String traitFile)
		{
			try
			{
				int mergeCount = 0, anoCount = 0;
				// A missing or blank path takes the else branch, which only creates an empty
				// _TAUX_REMPLISSAGE.txt in sDirSauvOut.
				if ((File.Exists(traitFile)) && (traitFile.Trim().Length > 0))
				{
					FileInfo fileInfo = new FileInfo(traitFile);
					Util.CopyFile(traitFile, appConfig.sDirSauvIn + "\\" + fileInfo.Name);
					// OTraitCur is created and initialised only when null, and its sDataConnexion
					// is the database the exporter works on.
					if (OTraitCur == null)
					{
						OTraitCur = new TraitUM();
						OTraitCur.OCnfCur = OCnfCur;
						OTraitCur.Initialise();
					}
					PmsiExport.PmsiExporter pmsiExporter = new PmsiExport.PmsiExporter(OTraitCur.sDataConnexion);
					// Any non-zero return counts as failure; the OException thrown here is caught
					// below and wrapped again with the function name.
					if (pmsiExporter.ExportSimpleReport(finess, year, period, traitFile, OCnfCur.sDirFmt + "\\genmerge.fmt", OCnfCur.sDirWks) != 0)
					{
						throw new OException(sErreurTransfo);
					}

					// Each work file is optional: one that exists is copied or appended, and one
					// that is absent is skipped without error.
					if (File.Exists(appConfig.sDirWks + "\\FSTAT"))
					{
						Util.CopyFile(appConfig.sDirWks + "\\FSTAT", appConfig.sDirSauvOut + "\\" + GetTtFileName() + "_TAUX_REMPLISSAGE.xls");
					}
					// The report is opened with append set to true, so a second run with the same
					// GetTtFileName adds new sections after the old ones.
					StreamWriter reportWriter = new StreamWriter(OCnfCur.sDirLog + "\\" + GetTtFileName() + "_COMPTE_RENDU.txt", true, Encoding.Default);
					if (File.Exists(appConfig.sDirWks + "\\FEXPLOT"))
					{
						reportWriter.WriteLine(sRapportEt);
						reportWriter.WriteLine(sTitreRA);
						reportWriter.WriteLine(sRapportEt);
						reportWriter.WriteLine("");
						reportWriter.WriteLine(sRapportTx);
						reportWriter.WriteLine("");
						Util.ConcatFic(OCnfCur.sDirWks + "\\FEXPLOT", reportWriter);
						reportWriter.WriteLine("");
					}
					if (File.Exists(appConfig.sDirWks + "\\FANOALL"))
					{
						reportWriter.WriteLine(sRapportEt);
						reportWriter.WriteLine(sDetailsDeb);
						reportWriter.WriteLine(sSeulTarifs);
						reportWriter.WriteLine(sSeulsatusAnon);
						reportWriter.WriteLine(sTherapieSeul);
						reportWriter.WriteLine(sRapportEt);
						reportWriter.WriteLine("");
						Util.ConcatFic(OCnfCur.sDirWks + "\\FANOALL", reportWriter);
					}
					reportWriter.Close();
					if (File.Exists(appConfig.sDirWks + "\\FLOGGRE"))
					{
						Util.CopyFile(appConfig.sDirWks + "\\FLOGGRE", appConfig.sDirSauvIn + "\\" + GetTtFileName() + "_RAPPORT_ANONYMISATION.txt");
					}

					// Both counts come back through ref. For example, 1,200 valid ano records and
					// 1,150 merge records give 1,150 and 50 in the final report.
					VerifTabValid(AnoFile, ref anoCount);
					VerifTabValid(g_FicMerge, ref mergeCount);

					WriteFinalReport(mergeCount, anoCount - mergeCount);
				}
				else
				{
					StreamWriter emptyWriter = new StreamWriter(appConfig.sDirSauvOut + "\\" + GetTtFileName() + "_TAUX_REMPLISSAGE.txt", false, Encoding.Default);
					emptyWriter.Close();
				}
			}
			catch (Exception ex)
			{
				// The wrapper keeps the message and passes on ex.InnerException, not ex itself.
				throw new commun.OException("Fonction : ImportTraitFile" + System.Environment.NewLine + ex.Message, ex.InnerException);
			}
		}

		/// <summary>
		/// Procedure pour creation fichiers de controle
		/// </summary>
		/// <param name="sessionsWithDoctor"></param>
		/// <param name="sessionsWithoutDoctor"></param>
		private void WriteFinalReport(int sessionsWithDoctor, int sessionsWithoutDoctor)
		{
			StreamWriter writer;

			// The report is overwritten on each call. "#,##0" uses the current culture's group
			// separator, so 1234567 prints as 1,234,567 under en-US.
			writer = new StreamWriter(OCnfCur.sDirLog + "\\" + GetTtFileName() + "_RAPPORT_FINAL_.txt", false, Encoding.Default);
			writer.WriteLine(sRapportEt);
			writer.WriteLine(sRapportFin);
			writer.WriteLine(sRapportEt);
			writer.WriteLine();
			// sSeancesMedecin and sSeancesNulles are used as format strings, with the count as
			// their first argument.
			writer.WriteLine(sSeancesMedecin, sessionsWithDoctor.ToString("#,##0"));
			writer.WriteLine(sSeancesNulles, sessionsWithoutDoctor.ToString("#,##0"));
			writer.WriteLine(sRapportTrait);
			writer.Close();
		}

		/// <summary>
		/// Procedure pour creation du fichier de depot
		/// </summary>
		private void PadOutputFiles()
		{
			try
			{
				String[] files;

				Padder.PadderMCO padder = new Padder.PadderMCO();
				// The pattern matches the .RSA and .RSFA extensions. The .RSFA and .RSA checks then
				// pick what to pad, and other matches are skipped.
				files = Directory.GetFiles(OCnfCur.sDirSauvOut, sFINESS + "*.RS*A");
				foreach (String file in files)
				{
					// The two checks are independent. A name ending in ".RSFA" never ends in
					// ".RSA", so each file is padded at most once, and only RSA files get
					// dialyseMode.
					if (file.EndsWith(".RSFA"))
					{
						padder.PadRSFA(file, year);
					}
					if (file.EndsWith(".RSA"))
					{
						padder.PadRSA(file, year, dialyseMode);
					}
				}
			}
			catch (Exception ex)
			{
				throw new commun.OException(sErreurDepot + System.Environment.NewLine + ex.Message, ex.InnerException);
			}
		}

		/// <summary>
		/// Procedure de comptage des cles distinctes du fichier merge
		/// </summary>
		private void CountDistinctMergeKeys()
		{
			System.Collections.Hashtable keys = null;

			try
			{
				keys = new Hashtable();
				using (StreamReader reader = new StreamReader(g_FicMerge, Encoding.Default))
				{
					String line;
					int lineNumber = 0;

					while ((line = reader.ReadLine()) != null)
					{
						lineNumber++;
						// The key is the 17 characters starting at index 30. A line shorter than
						// 47 characters makes Substring throw, and the exception is rethrown.
						String key = line.Substring(30, 17);
						// Duplicates keep the first line number. For example, keys A, B, A give
						// anonymizedCount 2.
						if (!keys.ContainsKey(key))
						{
							keys.Add(key, lineNumber);
						}
					}
				}
				anonymizedCount = keys.Keys.Count;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Procedure de mise a jour du fichier des tarifs
		/// </summary>
		private void RewriteAppFile()
		{
			String line = String.Empty;
			StreamWriter writer = null;
			StreamReader reader = null;

			try
			{
				// tarif.back is overwritten with the current tarif.txt, which is then rebuilt from
				// it. The backup stays after the method ends.
				File.Copy(OCnfCur.sDirApp + "\\tarif.txt", OCnfCur.sDirApp + "\\tarif.back", true);
				writer = new StreamWriter(OCnfCur.sDirApp + "\\tarif.txt", false, Encoding.Default);
				reader = new StreamReader(OCnfCur.sDirApp + "\\tarif.back", Encoding.Default);
				while ((line = reader.ReadLine()) != null)
				{
					// Lines without "AMBU" are copied unchanged.
					if (line.IndexOf("AMBU") == -1)
					{
						writer.WriteLine(line);
					}
					else
					{
						// This keeps the first 88 characters, writes "9999.00", then appends the
						// 135 characters from index 90, padded to 191. A line shorter than 225
						// characters throws.
						writer.WriteLine(line.Substring(0, 88) + "9999.00" + line.Substring(90, 135).PadRight(191, ' '));
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				// The finally block closes both streams on success or failure.
				if (writer != null)
				{
					writer.Close();
				}
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Procedure de traitement du fichier ano
		/// </summary>
		private void ApplyDatabaseUpdates()
		{
			BDLib db = new BDLib(OTraitCur.sDataConnexion);
			OleDbConnection connection = new OleDbConnection(OTraitCur.sDataConnexion);
			OleDbCommand command = new OleDbCommand();
			OleDbDataReader dataReader = null;
			StreamWriter anoWriter = null;
			StreamReader anoReader = null;
			StreamWriter rsfaWriter = null;
			StreamReader rsfaReader = null;

			try
			{
				// Creation table PASS_ANONYME 
				db.doREQ_ACT("CREATE TABLE PASS_ANONYME (ID_PATIENT char(30) NOT NULL, NOM_PATIENT varchar(100) NULL, LIGNE_PASS varchar(500) NULL, PRIMARY KEY (ID_PATIENT)) TYPE=InnoDB");
				db.doREQ_ACT("CREATE INDEX NOM_PATIENT ON PASS_ANONYME (NOM_PATIENT, ID_PATIENT)");
				db.doREQ_ACT("CREATE TABLE PASS_REF (ID_REF char(30) NOT NULL, NOM_REF varchar(100) NULL, PRIMARY KEY (ID_REF))");
				// Keys are disabled during the two bulk inserts and enabled again after them.
				db.doREQ_ACT("ALTER TABLE PASS_ANONYME DISABLE KEYS");
				db.doREQ_ACT("ALTER TABLE PASS_REF DISABLE KEYS");
				db.doREQ_ACT("INSERT INTO PASS_ANONYME SELECT ID_PATIENT, NOM_PATIENT, LIGNE_PASS FROM PATIENT");
				db.doREQ_ACT("INSERT INTO PASS_REF SELECT ID_REF, NOM_REF FROM S_ANONYME.PATIENT_REF");
				db.doREQ_ACT("ALTER TABLE PASS_ANONYME ENABLE KEYS");
				db.doREQ_ACT("ALTER TABLE PASS_REF ENABLE KEYS");
				// Reads go through a separate OleDb connection, while the updates inside the loop
				// go through db.
				connection.Open();
				command.Connection = connection;
				command.CommandText = "SELECT ID_PATIENT, NOM_PATIENT FROM PASS_ANONYME";
				dataReader = command.ExecuteReader();
				String hashedName = String.Empty;
				String patientId = String.Empty;
				while (dataReader.Read())
				{
					// The stored name becomes the value CalculHashBuf computes over the
					// Default-encoded bytes of NOM_PATIENT.
					hashedName = UtilPOP.ControlIntegrite.CalculHashBuf(System.Text.Encoding.Default.GetBytes(dataReader["NOM_PATIENT"].ToString()));
					patientId = dataReader["ID_PATIENT"].ToString();
					// SQL SUBSTRING is 1-based here. Positions 1–8 and 51 onwards of LIGNE_PASS
					// are kept, and the patient id replaces positions 9–50.
					db.doREQ_ACT(String.Format("UPDATE PASS_ANONYME SET NOM_PATIENT = '{0}', LIGNE_PASS = CONCAT(SUBSTRING(LIGNE_PASS,1,8), '{1}', SUBSTRING(LIGNE_PASS,51)) WHERE (ID_PATIENT = '{2}')", EscapeSql(hashedName), EscapeSql(patientId), EscapeSql(patientId)));
				}
				
				// travaux sur les fichiers
				Hashtable refNames = new Hashtable();
				command.CommandText = "SELECT ID_REF, NOM_REF FROM S_ANONYME.PATIENT_REF";
				// The connection is closed and reopened, and the previous reader closed, before
				// each new ExecuteReader.
				connection.Close();
				connection.Open();
				command.Connection = connection;
				dataReader.Close();
				dataReader = command.ExecuteReader();
				while (dataReader.Read())
					if (!refNames.ContainsKey(dataReader["ID_REF"]))
				{
					// refNames maps each ID_REF string to its NOM_REF. The RSFA and RSA passes
					// both look names up in it.
					refNames.Add(dataReader["ID_REF"].ToString(), dataReader["NOM_REF"].ToString());
				}
				Hashtable ages = new Hashtable();
				// PASS_ANONYME holds only the id, name and line, so the ages are read from PATIENT.
				command.CommandText = "SELECT ID_PATIENT, AG_MIN, AG_OURS FROM PATIENT";
				connection.Close();
				connection.Open();
				command.Connection = connection;
				dataReader.Close();
				dataReader = command.ExecuteReader();
				while (dataReader.Read())
					if (!ages.ContainsKey(dataReader["ID_PATIENT"]))
				{
					// The age is AG_MIN followed by AG_OURS padded to 3 digits. For example,
					// AG_MIN "0" and AG_OURS "45" give "0045", and an empty AG_MIN becomes "0".
					ages.Add(dataReader["ID_PATIENT"].ToString(), dataReader["AG_MIN"].ToString().PadLeft(1, '0') + dataReader["AG_OURS"].ToString().PadLeft(3, '0'));
				}
				String line = String.Empty;

				// sauvegarde du fichier ano
				File.Copy(AnoFile, AnoFile + ".SAV", true);
				// AnoFile is rewritten from its .SAV copy. The finally block deletes both .SAV
				// copies whether or not the rewrite finished.
				anoWriter = new StreamWriter(AnoFile, false, Encoding.Default);
				anoReader = new StreamReader(AnoFile + ".SAV", Encoding.Default);
				String patientKey = String.Empty;
				String patientName = String.Empty;
				String status = "R1";
				String age = "    ";
				String rsfaInfo = String.Empty.PadLeft(19, ' ');

				// sauvegarde du fichier rsfa
				Hashtable rsfaInfos = new Hashtable();
				File.Copy(g_FicRsfa, g_FicRsfa + ".SAV", true);
				rsfaWriter = new StreamWriter(g_FicRsfa, false, Encoding.Default);
				rsfaReader = new StreamReader(g_FicRsfa + ".SAV", Encoding.Default);
				patientKey = String.Empty;
				patientName = String.Empty;

				// maj fichier RSFA,
				while ((line = rsfaReader.ReadLine()) != null)
				{
					// Only lines with '1' at index 10 are changed. Their key is the first 10
					// characters, and the first such line per key supplies the 19 characters from
					// index 127.
					if (line.Substring(10, 1) == "1")
					{
						patientKey = line.Substring(0, 10);
						if (!rsfaInfos.ContainsKey(patientKey))
						{
							rsfaInfos.Add(patientKey, line.Substring(127, 19));
						}
						if (refNames.ContainsKey(patientKey))
						{
							patientName = refNames[patientKey].ToString();
							if (patientName == String.Empty)
							{
								// A known key with an empty reference name gets the fixed label,
								// and an unknown key gets 32 spaces.
								patientName = "PATIENT ANONYME";
							}
						}
						else
						{
							patientName = string.Empty.PadLeft(32, ' ');
						}
						// A 32-character name is inserted at index 107, followed by the 39
						// characters from index 107. The output is 178 characters, and any input
						// shorter than 146 throws.
						rsfaWriter.WriteLine(line.Substring(0, 107) + patientName.PadLeft(32, ' ') + line.Substring(107, 39));
					}
					else
					{
						rsfaWriter.WriteLine(line);
					}
				}

				// maj fichier RSA
				while ((line = anoReader.ReadLine()) != null)
				{
					// The RSA key is the 10 characters at index 52.
					patientKey = line.Substring(52, 10);
					// The status is R6 only when PATIENT_REF marks the key with "1". Empty names
					// and unknown keys get R1.
					if (refNames.ContainsKey(patientKey))
					{
						patientName = refNames[patientKey].ToString();
						if (patientName == String.Empty)
						{
							patientName = "PATIENT ANONYME";
							status = "R1";
						}
						else if (db.doREQ_SEL(String.Format("SELECT STATUT_DEJA_ANONYME FROM PATIENT_REF WHERE ID_REF = '{0}'", EscapeSql(patientKey))).ToString() == "1")
						{
							status = "R6";
						}
						else
						{
							status = "R1";
						}
					}
					else
					{
						patientName = string.Empty.PadLeft(32, ' ');
						status = "R1";
					}
					// A key missing from these tables gets the blank defaults, never the previous
					// line's values.
					if (ages.ContainsKey(patientKey))
					{
						age = ages[patientKey].ToString();
					}
					else
					{
						age = "    ";
					}
					if (rsfaInfos.ContainsKey(patientKey))
					{
						rsfaInfo = rsfaInfos[patientKey].ToString();
					}
					else
					{
						rsfaInfo = String.Empty.PadLeft(19, ' ');
					}
					// Characters 176–208 are replaced by the right-aligned name and the status,
					// 238–241 by the age, and everything from 249 by "1" and the RSFA fields.
					// Lines need at least 249 characters.
					anoWriter.WriteLine(line.Substring(0, 176) + patientName.PadLeft(32, ' ') + status.PadLeft(1, ' ') + line.Substring(209, 29) + age + line.Substring(242, 7) + "1" + rsfaInfo);
				}
			}
			catch (Exception ex)
			{
				throw new commun.OException("Fonction : ApplyDatabaseUpdates" + System.Environment.NewLine + ex.Message, ex.InnerException);
			}
			finally
			{
				if (anoWriter != null)
				{
					anoWriter.Close();
				}
				if (anoReader != null)
				{
					anoReader.Close();
				}
				if (rsfaWriter != null)
				{
					rsfaWriter.Close();
				}
				if (rsfaReader != null)
				{
					rsfaReader.Close();
				}
				// Streams, command, connection and reader are released here even when an exception
				// escapes.
				if (command != null)
				{
					command.Dispose();
				}
				if (connection != null)
				{
					connection.Dispose();
				}
				if (dataReader != null)
				{
					dataReader.Dispose();
				}
				db = null;
				if (File.Exists(AnoFile + ".SAV"))
				{
					File.Delete(AnoFile + ".SAV");
				}
				if (File.Exists(g_FicRsfa + ".SAV"))
				{
					File.Delete(g_FicRsfa + ".SAV");
				}
			}
		}

		/// <summary>
		/// Echappement d'une valeur inseree dans une requete SQL
		/// </summary>
		private static String EscapeSql(String value)
		{
			// A null value is returned as null.
			if (value == null)
			{
				return value;
			}
			// Backslashes and single quotes are doubled, so O'B\x becomes O''B\\x.
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}
	}
}
