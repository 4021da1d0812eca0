/*
 * Converts semicolon-delimited billing text files and one stay file into database tables, flags
 * records for billing, and writes detail, export and report text files in the configured working
 * directory. Configure splits the batch identifier. It then runs ProcessBillingFiles followed by
 * WriteProgicielExport when the input directory exists, and ProcessRssFile when the stay file
 * exists, in that order. Each input line is cut or padded to a fixed field count, extended with
 * check results and its line number, saved to a temporary file and bulk-imported through BDLib.
 * The fields and fieldCount members carry the line most recently split into the two Check methods,
 * so a line must be split before those checks run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Text;
using QUATEVIA.API.PP.UTILS;
using QUATEVIA.API.PP.UTILS.BD;
using commun;

namespace App.BatchImport
{
	internal class BatchProcessor
	{
		/// <summary>
		/// Line-length bounds handed to Any2ansi for billing files; the Rss pair below does the
		/// same job for the stay file.
		/// </summary>
		private const int MinLineLength = 0;

		private const int MaxLineLength = 150;

		private const int RssMinLineLength = 0;

		private const int RssMaxLineLength = 150;

		/// <summary>
		/// Each billing line is padded or cut to this many semicolon-separated fields, and
		/// CheckCodeFields stops its scan at this position.
		/// </summary>
		public const int ExpectedFieldCount = 21;

		/// <summary>
		/// Each stay-file line is padded or cut to this many fields.
		/// </summary>
		public const int RssFieldCount = 3;

		private configuration.OConfig config;

		private string connectionString;

		/// <summary>
		/// Split of the line being processed. It keeps the original split even after the line text
		/// is padded or truncated, so the date and code checks index the original fields.
		/// </summary>
		private string[] fields;

		/// <summary>
		/// Number of fields in the original split, not in the normalised line; a 23-field line
		/// keeps 23 here after being cut to 21.
		/// </summary>
		private int fieldCount;

		private string currentLine;

		/// <summary>
		/// Rows written to the mono detail file; also the numerator of the first percentages in the
		/// report.
		/// </summary>
		private int billedCount;

		private int totalRecords;

		/// <summary>
		/// Billing file names in sorted order. Entry n-1 holds the n-th file imported, which lets
		/// the multi detail step turn a numeric file index back into a name.
		/// </summary>
		private ArrayList fileNames;

		private string rssLine;

		/// <summary>
		/// Rows written to the stay-file detail file, used as the numerator of the stay-file
		/// percentages.
		/// </summary>
		private int exportedCount;

		/// <summary>
		/// Total read from the stay-file count query, used as the denominator of the stay-file
		/// percentages.
		/// </summary>
		private int rssTotal;

		/// <summary>
		/// Culture passed to every exact date parse with the "dd/MM/yy HH:mm:ss" format.
		/// </summary>
		private CultureInfo culture;

		/// <summary>
		/// Institution, Year and Month receive defaults in the constructor and are replaced by
		/// Configure from the batch identifier before any processing.
		/// </summary>
		public string Institution;

		public string Year;

		public string Month;

		public string InputDirectory;

		public string InputFile;

		/// <summary>
		/// Must be set before Configure. sDirWks is joined to file names by plain concatenation, so
		/// it has to end with a directory separator.
		/// </summary>
		public configuration.OConfig Config
		{
			get { return config; }
			set { config = value; }
		}

		/// <summary>
		/// Write-only and empty by default, so it must be assigned before Configure; every BDLib
		/// instance and OleDb connection here is built from it.
		/// </summary>
		public string ConnectionString
		{
			set { connectionString = value; }
		}

		/// <summary>
		/// Starts with empty paths and an empty file-name list; the lookup defaults for the batch
		/// parts are overwritten by Configure.
		/// </summary>
		public BatchProcessor()
		{
			connectionString = string.Empty;
			currentLine = string.Empty;
			fileNames = new ArrayList();
			rssLine = string.Empty;
			culture = new CultureInfo(StringLookup.Get(68136));
			Institution = StringLookup.Get(68150);
			Year = StringLookup.Get(68172);
			Month = StringLookup.Get(68184);
			InputDirectory = string.Empty;
			InputFile = string.Empty;
		}

		public void Configure(string batchId, string directory, string rssFile)
		{
			// The batch identifier must hold at least three dot-separated parts, in the order
			// institution, year, month (for example "123456789.2014.03"). With fewer parts,
			// indexing throws before any file is touched.
			string[] parts = batchId.Split('.');
			Institution = parts[0];
			Year = parts[1];
			Month = parts[2];
			// The billing step runs only for a non-empty path to an existing directory, and
			// WriteProgicielExport runs right after it, against the same connection.
			if (directory != string.Empty && Directory.Exists(directory))
			{
				InputDirectory = directory;
				ProcessBillingFiles();
				WriteProgicielExport();
			}
			// The stay-file step is independent of the billing step and also runs when that step
			// was skipped; its report lines are then appended to whatever Rapport.txt already sits
			// in the working directory, or to a new one.
			if (rssFile != string.Empty && File.Exists(rssFile))
			{
				InputFile = rssFile;
				ProcessRssFile(rssFile);
			}
		}

		/// <summary>
		/// Runs the billing pipeline. Each matching file is converted, normalised line by line,
		/// imported into FCT$ and copied into GCS. GCS rows are then flagged per stay and saved
		/// back through a data adapter. Finally the flagged rows, the report and the sequence
		/// details are written to text files. Any failure is rethrown as an OException carrying the
		/// inner message.
		/// </summary>
		private void ProcessBillingFiles()
		{
			DirectoryInfo dirInfo = null;
			FileInfo[] files = null;
			Any2ansi converter = null;
			StreamWriter reportWriter = null;
			StreamWriter multiWriter = null;
			StreamWriter monoWriter = null;
			StreamReader reader = null;
			StreamWriter tmpWriter = null;
			int fileIndex = 0;
			int checkResult = 0;
			try
			{
				string workDir = Config.sDirWks;
				dirInfo = new DirectoryInfo(InputDirectory);
				// When no file matches, the method returns before any database statement runs or
				// any output file is created.
				files = dirInfo.GetFiles("Facturation*.txt");
				if (files.GetLength(0) == 0)
				{
					return;
				}
				// Sorting by name fixes the import order and the positions in fileNames, so index
				// 1 later maps to the first file in name order.
				Array.Sort(files, new Comparison<FileInfo>(CompareByName));
				converter = new Any2ansi();
				BDLib db = new BDLib(connectionString);
				// These reset statements run once per batch, before the first file is imported, so
				// FCT$ is recreated by the first import.
				db.doREQ_ACT(StringLookup.Get(68202));
				db.doREQ_ACT("drop table FCT$;");
				// Only writes a table-creation script file into the working directory; nothing
				// here executes it.
				CreateGcrScript();
				fileNames.Clear();
				foreach (FileInfo file in files)
				{
					// Inserting at fileIndex, which grows by one per file, appends names in the
					// sorted order.
					fileNames.Insert(fileIndex, file.Name);
					fileIndex++;
					// Filled by the converter: lines read, lines ignored and lines in error for
					// this file.
					long readCount = 0L;
					long ignoredCount = 0L;
					long errorCount = 0L;
					// Conversion keeps the lines of MinLineLength to MaxLineLength characters and logs the
					// longer ones. The output of the first temporary file feeds the reader below.
					if (converter.any2ansi(file.FullName, workDir + "##Tmp##", workDir + "##Tmp1##", bIgnoreVide: true, MinLineLength, MaxLineLength, ref readCount, ref ignoredCount, ref errorCount) != 0)
					{
						throw new OException("Erreur de conversion de fichier : " + file.Name);
					}
					// Also true for a file that yields no lines at all, since 0 + 0 equals 0, so
					// an empty file stops the whole batch.
					if (ignoredCount + errorCount == readCount)
					{
						throw new OException(StringLookup.Get(70212) + file.Name);
					}
					// The converted file is read and the normalised lines go to ##Tmp2##, which is
					// overwritten for each file because append is false.
					reader = new StreamReader(workDir + "##Tmp##", Encoding.Default);
					tmpWriter = new StreamWriter(workDir + "##Tmp2##", append: false, Encoding.Default);
					currentLine = string.Empty;
					fieldCount = 0;
					// Counts every line read, blank ones included, so the number appended to a
					// line matches its position in the converted file.
					int lineNumber = 0;
					while ((currentLine = reader.ReadLine()) != null)
					{
						lineNumber++;
						// Blank lines are not written but still advance lineNumber.
						if (currentLine.Length != 0)
						{
							fields = currentLine.Split(';');
							fieldCount = fields.GetLength(0);
							// A line with 18 fields gets 3 semicolons appended, giving 21 fields.
							if (fieldCount < ExpectedFieldCount)
							{
								currentLine += "".PadRight(ExpectedFieldCount - fieldCount, ';');
								currentLine += "";
								currentLine += "";
							}
							else
							{
								// With 23 fields, fields[0] to fields[20] are rejoined with
								// semicolons and the last two are dropped; fields and fieldCount
								// still describe all 23.
								if (fieldCount > ExpectedFieldCount)
								{
									string truncated = string.Empty;
									for (int i = 0; i < 20; i++)
									{
										truncated = truncated + fields[i] + ";";
									}
									truncated += fields[20];
									currentLine = truncated;
									currentLine += " ";
									currentLine += "";
								}
								else
								{
									currentLine += "";
									currentLine += "";
								}
							}
							bool datesValid = false;
							DateTime plannedEntry = DateTime.Today;
							DateTime actualEntry = DateTime.Today;
							// Dates are read from the fifth and sixth fields in "dd/MM/yy
							// HH:mm:ss"; datesValid becomes true only when both parse.
							if (fieldCount >= 5)
							{
								if (!DateTime.TryParseExact(fields[4], "dd/MM/yy HH:mm:ss", culture, DateTimeStyles.None, out plannedEntry))
								{
									currentLine += "";
									currentLine += "";
								}
								else
								{
									if (fieldCount >= 6)
									{
										if (!DateTime.TryParseExact(fields[5], "dd/MM/yy HH:mm:ss", culture, DateTimeStyles.None, out actualEntry))
										{
											currentLine += " ";
											currentLine += "";
										}
										else
										{
											currentLine += " ";
											currentLine += "";
											datesValid = true;
										}
									}
									else
									{
										currentLine += "";
									}
								}
							}
							else
							{
								currentLine += "";
							}
							// When both dates parse and the planned entry is not after the actual
							// entry, the whole days between them are appended, truncated toward
							// zero. For example, 01/03/14 08:00:00 to 04/03/14 20:00:00 is 3.5
							// days and appends 3.
							if (!datesValid)
							{
								currentLine += "";
								currentLine += "";
							}
							else if (plannedEntry.CompareTo(actualEntry) > 0)
							{
								currentLine += " ";
								currentLine += "";
								currentLine += "";
							}
							else
							{
								currentLine += "";
								currentLine += "";
								currentLine += "";
								TimeSpan elapsed = actualEntry - plannedEntry;
								currentLine += (int)elapsed.TotalDays;
							}
							// The third field is tested first; the fourth field is examined only
							// when the third is empty.
							if (fieldCount >= 3)
							{
								if (fields[2] != "")
								{
									currentLine += "";
									currentLine += " ";
								}
								else if (fieldCount >= 4)
								{
									if (fields[3] != "")
									{
										currentLine += "";
										currentLine += "";
									}
									else
									{
										currentLine += " ";
										currentLine += "";
									}
								}
								else
								{
									currentLine += "0000000000";
								}
							}
							else
							{
								currentLine += "";
							}
							if (fieldCount >= 2)
							{
								if (fields[1] != "")
								{
									currentLine += "";
									currentLine += "";
								}
								else
								{
									currentLine += " ";
									currentLine += "";
								}
							}
							else
							{
								currentLine += "";
							}
							// -1 means the line has fewer than 9 fields, 1 means a non-numeric or
							// negative value in fields 7 to 9, and 0 means all three are
							// non-negative integers.
							checkResult = CheckNumericFields();
							if (checkResult == -1)
							{
								currentLine += "";
							}
							else if (checkResult == 0)
							{
								currentLine += " ";
								currentLine += "";
							}
							else
							{
								currentLine += "";
								currentLine += " ";
							}
							// -1 means fewer fields than the first missing position between 10 and
							// 21, 1 means a non-empty value that is not an integer from 0 to 3,
							// and 0 means all present values pass.
							checkResult = CheckCodeFields();
							if (checkResult == -1)
							{
								currentLine += " ";
							}
							else if (checkResult == 0)
							{
								currentLine += " ";
								currentLine += "";
							}
							else
							{
								currentLine += "";
								currentLine += " ";
							}
							// The physical line number goes last, so the third line of the
							// converted file ends with ";3".
							currentLine = currentLine + ";" + lineNumber;
							tmpWriter.WriteLine(currentLine);
						}
					}
					// The writer is closed before the import so that all lines are flushed to
					// ##Tmp2##.
					tmpWriter.Close();
					reader.Close();
					try
					{
						// Import failures are rewrapped with the file name, so the message says
						// which file failed.
						db.ImporterFichier(workDir + "##Tmp2##", "FCT$", 1);
					}
					catch (Exception ex)
					{
						throw new OException("Erreur d'import dans la table temporaire pour le fichier : " + file.Name, ex);
					}
					// FCT$ holds the rows of this file only, as each import replaces the previous
					// file's.
					db.doREQ_ACT("INSERT INTO GCS\r\n  (cBatch, cEtablissement, cCodePopulation, AFacturer, DateEntreePrevue, DateEntreeEffective, CD1, cDiagMotif, CD3, CPostalDomicile, cProfession, cSexe, cProvenance, cModeSortie, CDestination, cIpp, cTypeJournee, cUnitesFonctionnelles, dtDebut, dtFin, SejourNum, liReference)\r\nSelect * from FCT$ where iRubrique = 0;");
				}
				// Apostrophes in the institution are doubled for the SQL literal, so "O'B" becomes
				// 'O''B'.
				db.doREQ_ACT("update GCS set CodeCat = '99' where cBatch = '" + Institution.Replace("'", "''") + "' and cCodePopulation <> '0';");
				// Each space between unit codes becomes five semicolons, so "1234 5678" becomes
				// "1234;;;;;5678".
				db.doREQ_ACT("update GCS set cUnitesFonctionnelles = replace(cUnitesFonctionnelles, ' ', ';;;;;');");
				// These padding statements run one after another and each sees the previous
				// result. A 4-character value becomes 9 characters after the first, then matches
				// the next and grows to 13.
				db.doREQ_ACT("update GCS set cUnitesFonctionnelles = cUnitesFonctionnelles + ';;;;;'     where len(cUnitesFonctionnelles) = 4; ");
				db.doREQ_ACT("update GCS set cUnitesFonctionnelles = cUnitesFonctionnelles + ';;;;'      where len(cUnitesFonctionnelles) = 9; ");
				db.doREQ_ACT("update GCS set cUnitesFonctionnelles = cUnitesFonctionnelles + ';;;'       where len(cUnitesFonctionnelles) = 14;");
				db.doREQ_ACT("update GCS set cUnitesFonctionnelles = cUnitesFonctionnelles + ';;'        where len(cUnitesFonctionnelles) = 19;");
				db.doREQ_ACT("update GCS set cUnitesFonctionnelles = cUnitesFonctionnelles + ';'         where len(cUnitesFonctionnelles) = 24;");
				OleDbConnection connection = null;
				OleDbDataAdapter adapter = null;
				OleDbCommand command = null;
				OleDbDataReader dataReader = null;
				try
				{
					try
					{
						connection = new OleDbConnection(connectionString);
						// The update command binds its parameters to the AFacturer and liReference
						// columns by name, and Update sends only rows changed in the DataSet.
						adapter = new OleDbDataAdapter("SELECT * FROM GCS;", connection);
						adapter.UpdateCommand = new OleDbCommand("UPDATE  GCS     SET AFacturer = ? WHERE liReference = ? ;", connection);
						adapter.UpdateCommand.Parameters.Add("@AFacturer", OleDbType.Integer, 0, "AFacturer");
						adapter.UpdateCommand.Parameters.Add("@liReference", OleDbType.Integer, 0, "liReference");
						DataSet dataSet = new DataSet();
						adapter.Fill(dataSet, "GCS");
						bool firstRow = true;
						int currentStay = 0;
						int rowStay = 0;
						int hospitalDays = 0;
						int stayDays = 0;
						DateTime rowEntry;
						DateTime plannedDate = DateTime.Now;
						DateTime stayStart = DateTime.Now;
						DateTime stayEnd = DateTime.Now;
						List<DataRow> stayRows = new List<DataRow>();
						DataRow row = null;
						bool finished = false;
						// The loop runs one pass beyond the last row. That pass sets finished so
						// that the last stay group is evaluated before the break.
						for (int rowIndex = 0; rowIndex < dataSet.Tables["GCS"].Rows.Count + 1; rowIndex++)
						{
							if (rowIndex < dataSet.Tables["GCS"].Rows.Count)
							{
								row = dataSet.Tables["GCS"].Rows[rowIndex];
								// The stay number goes through int.Parse; an empty or non-numeric
								// value throws FormatException, which the outer catch wraps.
								rowStay = int.Parse(row["SejourNum"].ToString());
							}
							else
							{
								finished = true;
							}
							// A group ends whenever the stay number changes. The query has no
							// ORDER BY, so rows of one stay must arrive next to each other or the
							// stay is evaluated as several groups.
							if (firstRow || finished || rowStay != currentStay)
							{
								if (!firstRow)
								{
									// The stay dates come from the first returned row; an empty
									// result throws when Rows[0] is read.
									DataSet stayData = db.doREQ_SEL_DS("select DateEntreePrevue, DateEntreeEffective from gcs where SejourNum = " + currentStay, StringLookup.Get(75958));
									DateTime.TryParse(stayData.Tables[StringLookup.Get(75976)].Rows[0]["DateEntreePrevue"].ToString(), out stayStart);
									DateTime.TryParse(stayData.Tables[StringLookup.Get(76010)].Rows[0]["DateEntreeEffective"].ToString(), out stayEnd);
									TimeSpan stayLength = stayEnd - stayStart;
									// TryParse leaves MinValue on failure, and the length is
									// truncated to whole days. For example, 01/03/14 to 11/03/14
									// gives 10.
									stayDays = (int)stayLength.TotalDays;
									// Hospital days summed over the group are compared with the
									// stay length. Rows of 3 and 4 days against 10 (7 ≤ 10) stay
									// unchanged, while rows of 6 and 6 days (12 > 10) mark every
									// row of the stay.
									if (hospitalDays > stayDays)
									{
										foreach (DataRow stayRow in stayRows)
										{
											stayRow["AFacturer"] = 1;
										}
									}
								}
								if (!finished)
								{
									currentStay = rowStay;
									stayRows.Clear();
									stayRows.Add(row);
									// Hospital days are counted only from rows where both the day
									// type and the population code are 0; other rows contribute
									// nothing.
									if (int.Parse(row["cTypeJournee"].ToString()) == 0 && int.Parse(row["cCodePopulation"].ToString()) == 0)
									{
										hospitalDays = int.Parse(row["JourHospi"].ToString());
									}
									else
									{
										hospitalDays = 0;
									}
									// The planned date of this row becomes the baseline for the
									// next row. A failed parse sets it to MinValue, which turns
									// off the early-entry check for that next row.
									DateTime.TryParseExact(row["DateEntreePrevue"].ToString(), "dd/MM/yy HH:mm:ss", culture, DateTimeStyles.None, out plannedDate);
									firstRow = false;
									// The first row of a group skips the per-row check below,
									// since it has no previous planned date in the group.
									continue;
								}
								break;
							}
							// A row whose actual entry parses and falls before the previous row's
							// planned entry is marked. For example, planned 05/03/14 10:00:00
							// followed by actual 04/03/14 09:00:00 sets AFacturer to 1.
							if (plannedDate != DateTime.MinValue)
							{
								DateTime.TryParseExact(row["DateEntreeEffective"].ToString(), "dd/MM/yy HH:mm:ss", culture, DateTimeStyles.None, out rowEntry);
								if (rowEntry != DateTime.MinValue && rowEntry.CompareTo(plannedDate) < 0)
								{
									row["AFacturer"] = 1;
								}
							}
							if (int.Parse(row["cTypeJournee"].ToString()) == 0 && int.Parse(row["cCodePopulation"].ToString()) == 0)
							{
								hospitalDays += int.Parse(row["JourHospi"].ToString());
							}
							DateTime.TryParseExact(row["DateEntreePrevue"].ToString(), "dd/MM/yy HH:mm:ss", culture, DateTimeStyles.None, out plannedDate);
							stayRows.Add(row);
						}
						try
						{
							// On a provider error the in-memory changes are rolled back before
							// rethrowing, so the DataSet does not keep unsaved flags.
							adapter.Update(dataSet, "GCS");
							dataSet.AcceptChanges();
						}
						catch (OleDbException)
						{
							dataSet.RejectChanges();
							throw;
						}
					}
					catch (Exception ex)
					{
						throw ex;
					}
				}
				finally
				{
					adapter?.Dispose();
					if (connection != null && connection.State == ConnectionState.Open)
					{
						connection.Close();
					}
				}
				monoWriter = new StreamWriter(workDir + "Details_Mono.txt", append: false, Encoding.Default);
				// Only rows flagged during the pass above, or flagged earlier in GCS, are written
				// to the mono detail file.
				string query = "SELECT * FROM GCS WHERE GCS.AFacturer = 1 ORDER BY GCS.AFacturer DESC,cBatch,liReference";
				command = null;
				dataReader = null;
				billedCount = 0;
				try
				{
					connection = new OleDbConnection(connectionString);
					command = new OleDbCommand(query, connection);
					connection.Open();
					dataReader = command.ExecuteReader();
					while (dataReader.Read())
					{
						// Month and Year are left-padded, so "3" becomes "03" and the reference is
						// padded to ten digits; the format string and column names come from the
						// lookup.
						monoWriter.WriteLine(StringLookup.Get(77184), new object[]
						{
							dataReader[StringLookup.Get(77376)],
							Month.PadLeft(2, '0'),
							Year.PadLeft(4, '0'),
							dataReader[StringLookup.Get(77392)].ToString().PadLeft(10, '0'),
							dataReader[StringLookup.Get(77408)].ToString(),
							dataReader[StringLookup.Get(77416)].ToString(),
							dataReader[StringLookup.Get(77440)].ToString(),
							dataReader[StringLookup.Get(77472)].ToString(),
							dataReader[StringLookup.Get(77504)].ToString(),
							dataReader[StringLookup.Get(77538)].ToString(),
							dataReader[StringLookup.Get(77568)].ToString(),
							dataReader[StringLookup.Get(77596)].ToString(),
							dataReader[StringLookup.Get(77624)].ToString(),
							dataReader[StringLookup.Get(77646)].ToString(),
							dataReader[StringLookup.Get(77680)].ToString(),
							dataReader[StringLookup.Get(77708)].ToString(),
							dataReader[StringLookup.Get(77738)].ToString(),
							dataReader[StringLookup.Get(77762)].ToString(),
							dataReader[StringLookup.Get(77788)].ToString(),
							dataReader[StringLookup.Get(77820)].ToString(),
							dataReader[StringLookup.Get(77850)].ToString()
						});
						billedCount++;
					}
				}
				finally
				{
					dataReader?.Close();
					command?.Dispose();
					if (connection != null && connection.State == ConnectionState.Open)
					{
						connection.Close();
					}
				}
				monoWriter.Close();
				monoWriter = null;
				// No flagged rows means no mono detail file, so a stale one from an earlier run is
				// not left behind.
				if (billedCount == 0)
				{
					File.Delete(workDir + "Details_Mono.txt");
				}
				// The report is recreated here; ProcessRssFile later appends its section to the
				// same file.
				reportWriter = new StreamWriter(workDir + "Rapport.txt", append: false, Encoding.Default);
				reportWriter.WriteLine("Rapport de récupération des informations du progiciel AGRAF");
				reportWriter.WriteLine("Pour chaque fichier source analysé, paramètres récupérés :");
				reportWriter.WriteLine("   Identifiant de l'établissement");
				reportWriter.WriteLine();
				query = "SELECT * FROM GCS;";
				try
				{
					connection = new OleDbConnection(connectionString);
					command = new OleDbCommand(query, connection);
					connection.Open();
					dataReader = command.ExecuteReader();
					int monoCount = 0;
					int multiCount = 0;
					int hsOut = 0;
					int hcOut = 0;
					int amOut = 0;
					int nnOut = 0;
					int nn1Out = 0;
					int nn2Out = 0;
					int nn3Out = 0;
					int cmd28Out = 0;
					int rdsOut = 0;
					int cd3Out = 0;
					int ghmOut = 0;
					int allOut = 0;
					int remainingCount = 0;
					totalRecords = 0;
					// Each row overwrites every counter, so only the last row's values reach the
					// report. The null checks use ordinals 0 to 13 and must match the order of the
					// named columns.
					while (dataReader.Read())
					{
						monoCount = (dataReader.IsDBNull(0) ? 0 : Convert.ToInt32(dataReader["Monos"]));
						multiCount = (dataReader.IsDBNull(1) ? 0 : Convert.ToInt32(dataReader["Multis"]));
						hsOut = (dataReader.IsDBNull(2) ? 0 : Convert.ToInt32(dataReader["HS_Out"]));
						hcOut = (dataReader.IsDBNull(3) ? 0 : Convert.ToInt32(dataReader["HC_Out"]));
						amOut = (dataReader.IsDBNull(4) ? 0 : Convert.ToInt32(dataReader["AM_Out"]));
						nnOut = (dataReader.IsDBNull(5) ? 0 : Convert.ToInt32(dataReader["NN_Out"]));
						nn1Out = (dataReader.IsDBNull(6) ? 0 : Convert.ToInt32(dataReader["NN1_Out"]));
						nn2Out = (dataReader.IsDBNull(7) ? 0 : Convert.ToInt32(dataReader["NN2_Out"]));
						nn3Out = (dataReader.IsDBNull(8) ? 0 : Convert.ToInt32(dataReader["NN3_Out"]));
						cmd28Out = (dataReader.IsDBNull(9) ? 0 : Convert.ToInt32(dataReader["CMD28_Out"]));
						rdsOut = (dataReader.IsDBNull(10) ? 0 : Convert.ToInt32(dataReader["RDS_Out"]));
						cd3Out = (dataReader.IsDBNull(11) ? 0 : Convert.ToInt32(dataReader["CD3_Out"]));
						ghmOut = (dataReader.IsDBNull(12) ? 0 : Convert.ToInt32(dataReader["GHM_Out"]));
						totalRecords = (dataReader.IsDBNull(13) ? 0 : Convert.ToInt32(dataReader["nRecords"]));
						allOut = monoCount + multiCount + hsOut + hcOut + amOut;
						allOut += nnOut + nn1Out + nn2Out + nn3Out + cmd28Out + rdsOut + cd3Out + ghmOut;
					}
					// The unboxing cast succeeds only when the provider returns an Int32.
					object countResult = db.doREQ_SEL("SELECT COUNT(*) from gcr where AFacturer = 0");
					if (countResult != null)
					{
						remainingCount = (int)countResult;
					}
					// The first line is the ratio of flagged rows to the last nRecords value: 25
					// of 200 gives 12.5 before formatting.
					reportWriter.WriteLine("Nombre de séjour total........: " + billedCount + " / " + totalRecords + " soit " + (billedCount * 100d / totalRecords).ToString(StringLookup.Get(80892)) + "% des enregistrements");
					reportWriter.WriteLine("Nombre de séjours restant....: " + (billedCount - remainingCount) + " car les autres répondent aux critères d'éligibilité à une nouvelle séquence.");
					reportWriter.WriteLine();
					reportWriter.WriteLine("Nombre d'enregistrements avec nouvelle séquence : " + (totalRecords - billedCount) + " soit " + ((totalRecords - billedCount) * 100d / totalRecords).ToString(StringLookup.Get(81188)) + "% des enregistrements Agraf");
					reportWriter.WriteLine("");
					reportWriter.WriteLine("");
					reportWriter.WriteLine("Recenssement des séjours retraitables");
					// Only the categories with a non-zero count get a line, tagged with codes 20
					// to 24, and a single fallback line covers the case where all five are zero.
					if (monoCount > 0)
					{
						reportWriter.WriteLine("  {0, 4} Séjours monos de code {1} soit {2}% des séjours.", monoCount.ToString(), 20.ToString(), (monoCount * 100d / totalRecords).ToString(StringLookup.Get(81604)));
					}
					if (multiCount > 0)
					{
						reportWriter.WriteLine("  {0, 4} Séjours monos de code {1} soit {2}% des séjours.", multiCount.ToString(), 21.ToString(), (multiCount * 100d / totalRecords).ToString(StringLookup.Get(81714)));
					}
					if (hsOut > 0)
					{
						reportWriter.WriteLine("  {0, 4} Séjours monos de code {1} soit {2}% des séjours.", hsOut.ToString(), 22.ToString(), (hsOut * 100d / totalRecords).ToString(StringLookup.Get(81824)));
					}
					if (hcOut > 0)
					{
						reportWriter.WriteLine("  {0, 4} Séjours monos de code {1} soit {2}% des séjours.", hcOut.ToString(), 23.ToString(), (hcOut * 100d / totalRecords).ToString(StringLookup.Get(81934)));
					}
					if (amOut > 0)
					{
						reportWriter.WriteLine("  {0, 4} Séjours monos de code {1} soit {2}% des séjours.", amOut.ToString(), 24.ToString(), (amOut * 100d / totalRecords).ToString(StringLookup.Get(82044)));
					}
					if (monoCount == 0 && multiCount == 0 && hsOut == 0 && hcOut == 0 && amOut == 0)
					{
						reportWriter.WriteLine("  Aucun séjour à prendre en compte");
					}
					reportWriter.WriteLine("");
					reportWriter.WriteLine("Recensement des non séjours");
					// Non-stay counters are reported the same way, with codes 1 to 8.
					if (nnOut > 0)
					{
						reportWriter.WriteLine("  {0, 4} ({1, 2}) Ambulatoire soit {2}% des sous-séjours.", nnOut.ToString(), 1.ToString(), (nnOut * 100d / totalRecords).ToString(StringLookup.Get(82408)));
					}
					if (nn1Out > 0)
					{
						reportWriter.WriteLine("  {0, 4} ({1, 2}) Hospit. courte durée soit {2}% des sous-séjours.", nn1Out.ToString(), 2.ToString(), (nn1Out * 100d / totalRecords).ToString(StringLookup.Get(82518)));
					}
					if (nn2Out > 0)
					{
						reportWriter.WriteLine("  {0, 4} ({1, 2}) Hospit. partielle soit {2}% des sous-séjours.", nn2Out.ToString(), 3.ToString(), (nn2Out * 100d / totalRecords).ToString(StringLookup.Get(82628)));
					}
					if (nn3Out > 0)
					{
						reportWriter.WriteLine("  {0, 4} ({1, 2}) Soins continus soit {2}% des sous-séjours.", nn3Out.ToString(), 4.ToString(), (nn3Out * 100d / totalRecords).ToString(StringLookup.Get(82738)));
					}
					if (cmd28Out > 0)
					{
						reportWriter.WriteLine("  {0, 4} ({1, 2}) CMD 28 soit {2}% des sous-séjours.", cmd28Out.ToString(), 5.ToString(), (cmd28Out * 100d / totalRecords).ToString(StringLookup.Get(82848)));
					}
					if (rdsOut > 0)
					{
						reportWriter.WriteLine("  {0, 4} ({1, 2}) RDS soit {2}% des sous-séjours.", rdsOut.ToString(), 6.ToString(), (rdsOut * 100d / totalRecords).ToString(StringLookup.Get(82958)));
					}
					if (cd3Out > 0)
					{
						reportWriter.WriteLine("  {0, 4} ({1, 2}) CD3 soit {2}% des sous-séjours.", cd3Out.ToString(), 7.ToString(), (cd3Out * 100d / totalRecords).ToString(StringLookup.Get(83068)));
					}
					if (ghmOut > 0)
					{
						reportWriter.WriteLine("  {0, 4} ({1, 2}) GHM soit {2}% des sous-séjours.", ghmOut.ToString(), 8.ToString(), (ghmOut * 100d / totalRecords).ToString(StringLookup.Get(83214)));
					}
					if (nnOut == 0 && nn1Out == 0 && nn2Out == 0 && nn3Out == 0 && cmd28Out == 0 && rdsOut == 0 && cd3Out == 0 && ghmOut == 0)
					{
						reportWriter.WriteLine("  Aucun critère de non séjours rencontré");
					}
					reportWriter.WriteLine("");
				}
				finally
				{
					dataReader?.Close();
					command?.Dispose();
					if (connection != null && connection.State == ConnectionState.Open)
					{
						connection.Close();
					}
				}
				multiWriter = new StreamWriter(workDir + "Details_Multi.txt", append: false, Encoding.Default);
				multiWriter.WriteLine("Détail séquences");
				query = StringLookup.Get(83406);
				try
				{
					connection = new OleDbConnection(connectionString);
					command = new OleDbCommand(query, connection);
					connection.Open();
					dataReader = command.ExecuteReader();
					string sequence = string.Empty;
					int codeCount = 0;
					while (dataReader.Read())
					{
						sequence = string.Empty;
						codeCount = 0;
						// Each known column name maps to a code. A column contributes "-code" only
						// when it is non-null and holds exactly 1.
						for (int column = 0; column < dataReader.FieldCount; column++)
						{
							string code = string.Empty;
							string columnName = dataReader.GetName(column);
							if (columnName == StringLookup.Get(84196))
							{
								code = 1.ToString();
							}
							else if (columnName == StringLookup.Get(84224))
							{
								code = 2.ToString();
							}
							else if (columnName == StringLookup.Get(84258))
							{
								code = 3.ToString();
							}
							else if (columnName == StringLookup.Get(84302))
							{
								code = 4.ToString();
							}
							else if (columnName == StringLookup.Get(84346))
							{
								code = 5.ToString();
							}
							else if (columnName == StringLookup.Get(84390))
							{
								code = 6.ToString();
							}
							else if (columnName == StringLookup.Get(84442))
							{
								code = 7.ToString();
							}
							else if (columnName == StringLookup.Get(84494))
							{
								code = 8.ToString();
							}
							else if (columnName == StringLookup.Get(84532))
							{
								code = 20.ToString();
							}
							else if (columnName == StringLookup.Get(84578))
							{
								code = 21.ToString();
							}
							else if (columnName == "HS_Out")
							{
								code = 22.ToString();
							}
							else if (columnName == "HC_Out")
							{
								code = 23.ToString();
							}
							else if (columnName == "AM_Out")
							{
								code = 24.ToString();
							}
							// GetValue is unboxed to int, so a non-null value stored as another
							// numeric type throws InvalidCastException.
							if (code != string.Empty && !dataReader.IsDBNull(column) && (int)dataReader.GetValue(column) == 1)
							{
								sequence = sequence + "-" + code;
								codeCount++;
							}
						}
						// The flag count goes in front of the codes: flags for codes 2 and 21 give
						// "2-2-21". The lines below then prepend modeentree, cmodeorigine, Nbocc
						// and the file name with its separator.
						sequence = codeCount + sequence;
						sequence = (dataReader.IsDBNull(6) ? "" : dataReader["modeentree"]) + ";" + sequence;
						sequence = (dataReader.IsDBNull(5) ? "" : dataReader["cmodeorigine"]) + ";" + sequence;
						sequence = Convert.ToInt32(dataReader["Nbocc"]) + ";" + sequence;
						// The stored file index is 1-based, so value 1 selects fileNames[0]; a
						// value outside the list throws and aborts the method.
						sequence = fileNames[Convert.ToInt32(dataReader[StringLookup.Get(84846)]) - 1].ToString() + StringLookup.Get(84868) + sequence;
						multiWriter.WriteLine(sequence);
					}
				}
				finally
				{
					dataReader?.Close();
					command?.Dispose();
					if (connection != null && connection.State == ConnectionState.Open)
					{
						connection.Close();
					}
				}
			}
			catch (Exception ex)
			{
				// Every failure in the pipeline reaches the caller as an OException whose message
				// starts with the same text and ends with the inner message.
				throw new OException("Erreur lors du traitement des fichiers : " + Environment.NewLine + ex.Message, ex);
			}
			finally
			{
				// Writers and the reader are closed here again on every path; closing an already
				// closed stream has no further effect.
				reportWriter?.Close();
				multiWriter?.Close();
				monoWriter?.Close();
				reader?.Close();
				tmpWriter?.Close();
			}
		}

		/// <summary>
		/// Same pipeline as the billing step, applied to one stay file. The file is converted,
		/// normalised to three fields, imported into RSSEXPERTS and recoded in SQL. Flagged rows
		/// are then written to a detail file, a section is appended to the report and a per-stay
		/// file is written. Failures are wrapped in OException.
		/// </summary>
		private void ProcessRssFile(string rssFile)
		{
			Any2ansi converter = null;
			StreamWriter reportWriter = null;
			StreamWriter progicielWriter = null;
			StreamWriter exportWriter = null;
			StreamReader reader = null;
			StreamWriter tmpWriter = null;
			try
			{
				string workDir = Config.sDirWks;
				converter = new Any2ansi();
				BDLib db = new BDLib(connectionString);
				// Param is reset and RSSEXPERTS dropped before the import recreates it;
				// CreateRssScript only writes a script file.
				db.doREQ_ACT("UPDATE Param SET CodeCat = NULL;");
				db.doREQ_ACT("DROP TABLE RSSEXPERTS;");
				CreateRssScript();
				long readCount = 0L;
				long ignoredCount = 0L;
				long errorCount = 0L;
				if (converter.any2ansi(InputFile, workDir + "##Tmp##", workDir + "##Tmp1##", bIgnoreVide: true, RssMinLineLength, RssMaxLineLength, ref readCount, ref ignoredCount, ref errorCount) != 0)
				{
					throw new OException("Erreur de conversion de fichier : " + InputFile);
				}
				// As in the billing step, a file with no usable lines stops processing here.
				if (ignoredCount + errorCount == readCount)
				{
					throw new OException(StringLookup.Get(85762) + InputFile);
				}
				reader = new StreamReader(workDir + "##Tmp##", Encoding.Default);
				tmpWriter = new StreamWriter(workDir + "##Tmp2##", append: false, Encoding.Default);
				rssLine = string.Empty;
				fieldCount = 0;
				int lineNumber = 0;
				while ((rssLine = reader.ReadLine()) != null)
				{
					lineNumber++;
					if (rssLine.Length != 0)
					{
						fields = rssLine.Split(';');
						fieldCount = fields.GetLength(0);
						// A line with 2 fields gets one semicolon appended, giving 3 fields.
						if (fieldCount < RssFieldCount)
						{
							rssLine += "".PadRight(RssFieldCount - fieldCount, ';');
							rssLine += "";
							rssLine += "";
						}
						else
						{
							// Only the first three fields are kept; fields and fieldCount still
							// hold the original split.
							if (fieldCount > RssFieldCount)
							{
								string truncated = string.Empty;
								for (int i = 0; i < 2; i++)
								{
									truncated = truncated + fields[i] + ";";
								}
								truncated += fields[2];
								rssLine = truncated;
								rssLine += " ";
								rssLine += "";
							}
							else
							{
								rssLine += "";
								rssLine += "";
							}
						}
						// The first field is tested first, and the second field only when the
						// first is empty.
						if (fieldCount >= 1)
						{
							if (fields[0] != "")
							{
								rssLine += "";
								rssLine += "";
							}
							else if (fieldCount >= 2)
							{
								if (fields[1] != "")
								{
									rssLine += "";
									rssLine += "";
								}
								else
								{
									rssLine += " ";
									rssLine += "";
								}
							}
							else
							{
								rssLine += "";
							}
						}
						else
						{
							rssLine += "";
						}
						// As for billing lines, the 1-based physical line number is appended last.
						rssLine = rssLine + ";" + lineNumber;
						tmpWriter.WriteLine(rssLine);
					}
				}
				tmpWriter.Close();
				reader.Close();
				try
				{
					db.ImporterFichier(workDir + "##Tmp2##", "RSSEXPERTS", 1);
				}
				catch (Exception ex)
				{
					throw new OException("Erreur d'import dans la table temporaire pour le fichier : " + InputFile, ex);
				}
				// The temporary columns receive the mapped diagnosis codes, so the original CD2
				// and CD4 stay readable during the update below.
				db.doREQ_ACT("ALTER TABLE RSSEXPERTS ADD CD2_temp Text(3), CD4_temp Text(3);");
				// Both codes are looked up among 'Diag' correspondences; when no match exists, IIF
				// keeps the original code.
				db.doREQ_ACT("UPDATE\r\n  (RSSEXPERTS\r\n    LEFT JOIN\r\n    (SELECT [Nom base], [Nouveau code] FROM [Correspondances CMS/AGRAF migration] WHERE [type d'élément] = 'Diag') AS CD2\r\n    ON RSSEXPERTS.CD2 = CD2.[Nom base])\r\n  LEFT JOIN\r\n    (SELECT [Nom base], [Nouveau code] FROM [Correspondances CMS/AGRAF migration] WHERE [type d'élément] = 'Diag') AS CD4\r\n    ON RSSEXPERTS.CD4 = CD4.[Nom base]\r\nSET\r\n  RSSEXPERTS.CD2_temp = IIF(CD2.[Nouveau code] Is Null, RSSEXPERTS.CD2, CD2.[Nouveau code]),\r\n  RSSEXPERTS.CD4_temp = IIF(CD4.[Nouveau code] Is Null, RSSEXPERTS.CD4, CD4.[Nouveau code]);");
				// Codes are trimmed and fitted to three characters: "7" becomes "700" and "A12345"
				// becomes "A12". For the configured genre, a leading Z or z is dropped, so "Z12"
				// becomes "12". Ages above 9999 become '9999', ages 31 to 9999 keep their last two
				// characters, ages 10 to 30 are padded to 2 characters and smaller ones to 4 ("5"
				// becomes "0005"). Unknown exit modes become '', and unknown destinations become
				// '0'.
				db.doREQ_ACT("UPDATE RSSEXPERTS SET\r\n\r\n  CD2_temp = CASE WHEN LEN(TRIM(CD2_temp)) < 3 THEN LEFT(TRIM(CD2_temp) + '000', 3) ELSE LEFT(TRIM(CD2_temp), 3) END,\r\n\r\n  CD4_temp = CASE WHEN LEN(TRIM(CD4_temp)) < 3 THEN LEFT(TRIM(CD4_temp) + '000', 3) ELSE LEFT(TRIM(CD4_temp), 3) END,\r\n\r\n  CD2 = IIF(cGenre = (SELECT [No Sexe] FROM [Correspondances CMS/AGRAF]\r\n                        WHERE [Type d'éléments] = 'BALM'\r\n                          AND [Elements1] = 'PSEUDO_SEX_CODE_FEMALE'),\r\n            IIF(LEFT(CD2_temp, 1) = 'Z' OR LEFT(CD2_temp, 1) = 'z',\r\n                RIGHT(CD2_temp, 2),\r\n                CD2_temp),\r\n            CD2_temp),\r\n  CD3 = IIF(cActiventree = ?TRUE? OR (NOT (cActiventree <> '' AND cActiventree IS NOT NULL)), '01', '0'),\r\n  cAgeMere = CASE WHEN fResponsable IS NULL THEN NULL WHEN fResponsable = 1 THEN cAge2 ELSE cAge END,\r\n  cHasarencephalie = nHasarencephalie,\r\n  cLaticAutor = cLaticAutor,\r\n  entree_AGE = CASE\r\n      WHEN entree_AGE IS NULL THEN ''\r\n      WHEN entree_AGE > 9999 THEN '9999'\r\n      WHEN entree_AGE > 30 THEN RIGHT(ENTREE_AGE, 2)\r\n      WHEN entree_AGE > 9 THEN LPAD(ENTREE_AGE, 2, '0')\r\n      ELSE LPAD(entree_AGE, 4, '0') END,\r\n\r\n  cModesort = CASE cmodesort\r\n    WHEN '0' THEN '6'\r\n    WHEN '1' THEN '6'\r\n    WHEN '2' THEN '4'\r\n    WHEN '3' THEN '4'\r\n    WHEN '4' THEN '4'\r\n    WHEN '5' THEN '5'\r\n    WHEN '6' THEN '4'\r\n    WHEN '7' THEN '6'\r\n    WHEN '8' THEN '6'\r\n    WHEN '9' THEN '9' ELSE '' END,\r\n\r\n  cModeentree = CASE\r\n    WHEN cmodeentree IS NULL THEN ''\r\n    WHEN cmodeentree = '0' THEN '6'\r\n    WHEN cmodeentree = '1' THEN '6'\r\n    WHEN cmodeentree = '2' THEN '2'\r\n    WHEN cmodeentree = '3' THEN '1'\r\n    WHEN cmodeentree = '4' THEN 'C'\r\n    WHEN cmodeentree = '6' THEN 'G'\r\n    WHEN cmodeentree = '7' THEN 'S'\r\n    WHEN cmodeentree = '8' THEN '7'\r\n    WHEN cmodeentree = '9' THEN '9' ELSE '' END,\r\n\r\n  cmodeorigine = CASE\r\n    WHEN cmodeorigine IS NULL THEN ''\r\n    WHEN cmodeorigine = '0' THEN '8'\r\n    WHEN cmodeorigine = '2' THEN '1' ELSE '8' END,\r\n\r\n  cmodedest = CASE cmodedest\r\n    WHEN '0' THEN '0'\r\n    WHEN '1' THEN '2'\r\n    WHEN '2' THEN '6'\r\n    WHEN '3' THEN '3'\r\n    WHEN '4' THEN '4'\r\n    WHEN '5' THEN '5'\r\n    WHEN '6' THEN '5'\r\n    WHEN '7' THEN '6'\r\n    WHEN '8' THEN '6'\r\n    WHEN '9' THEN '9' ELSE '0' END,\r\n\r\n  CODE = certf + cpostal + '/'");
				db.doREQ_ACT(StringLookup.Get(87554));
				db.doREQ_ACT(StringLookup.Get(88046));
				db.doREQ_ACT(StringLookup.Get(88678));
				// The detail file is filled from a looked-up query, one formatted line per row,
				// and deleted below when no row was written.
				exportWriter = new StreamWriter(workDir + "Details_Testxpert.txt", append: false, Encoding.Default);
				string query = StringLookup.Get(89262);
				OleDbCommand command = null;
				OleDbDataReader dataReader = null;
				OleDbConnection connection = null;
				exportedCount = 0;
				try
				{
					connection = new OleDbConnection(connectionString);
					command = new OleDbCommand(query, connection);
					connection.Open();
					dataReader = command.ExecuteReader();
					while (dataReader.Read())
					{
						// Institution comes from the batch identifier, not from the row; the
						// reference column "L" is padded to ten digits.
						exportWriter.WriteLine(StringLookup.Get(89630), new object[]
						{
							Institution,
							Month.PadLeft(2, '0'),
							Year.PadLeft(4, '0'),
							dataReader["L"].ToString().PadLeft(10, '0'),
							dataReader[StringLookup.Get(89688)].ToString()
						});
						exportedCount++;
					}
				}
				finally
				{
					dataReader?.Close();
					command?.Dispose();
					if (connection != null && connection.State == ConnectionState.Open)
					{
						connection.Close();
					}
				}
				exportWriter.Close();
				exportWriter = null;
				if (exportedCount == 0)
				{
					File.Delete(workDir + "Details_Testxpert.txt");
				}
				// The stay-file section is appended after the billing report, or starts a new file
				// when none exists.
				reportWriter = new StreamWriter(workDir + "Rapport.txt", append: true, Encoding.Default);
				reportWriter.WriteLine();
				reportWriter.WriteLine("Rapport de récupération des informations RSS il contient les informations suivantes :");
				reportWriter.WriteLine("   Nom du fichier par défaut Testxpert_export.acs contenant tous les séjours selon la noation de RomsAcsFormat, fichier exploitable dans Testxpert.");
				reportWriter.WriteLine("   Une copie du fichier par defaut nommée Testxpert_progiciel pour la conservation des informations du progiciel.");
				reportWriter.WriteLine();
				query = StringLookup.Get(90296);
				try
				{
					connection = new OleDbConnection(connectionString);
					command = new OleDbCommand(query, connection);
					connection.Open();
					dataReader = command.ExecuteReader();
					int category1 = 0;
					int category2 = 0;
					int category3 = 0;
					int category4 = 0;
					int category5 = 0;
					int inconsistentCount = 0;
					rssTotal = 0;
					// As in the billing report, each row overwrites the counters, so only the last
					// row counts.
					while (dataReader.Read())
					{
						category1 = (dataReader.IsDBNull(0) ? 0 : Convert.ToInt32(dataReader["MaCount"]));
						category2 = (dataReader.IsDBNull(1) ? 0 : Convert.ToInt32(dataReader["MaCount1"]));
						category3 = (dataReader.IsDBNull(2) ? 0 : Convert.ToInt32(dataReader["MaCount2"]));
						category4 = (dataReader.IsDBNull(3) ? 0 : Convert.ToInt32(dataReader["MaCount3"]));
						category5 = (dataReader.IsDBNull(4) ? 0 : Convert.ToInt32(dataReader["MaCount4"]));
						rssTotal = (dataReader.IsDBNull(5) ? 0 : Convert.ToInt32(dataReader["MaCount5"]));
					}
					// A stay counts as inconsistent when CD1 or CD3 is empty, or when the genre is
					// empty, or when the death code is not '0' or '1' (or is null) and the age is
					// also empty; AND binds tighter than OR here.
					object countResult = db.doREQ_SEL("SELECT COUNT(1) FROM RSSEXPERTS AS r WHERE r.CD1 = '' OR r.CD3 = '' OR ((r.cDecesActes NOT IN ('0', '1') OR r.cDecesActes IS NULL) AND r.entree_AGE = '' OR r.cGenre = '');");
					if (countResult != null)
					{
						inconsistentCount = (int)countResult;
					}
					// Remaining stays are the exported count minus the inconsistent count, and the
					// share with inconsistencies uses the total from the count query.
					reportWriter.WriteLine("Nombre de séjour total........: " + exportedCount + " / " + rssTotal + " soit " + (exportedCount * 100d / rssTotal).ToString(StringLookup.Get(91486)) + "% des enregistrements");
					reportWriter.WriteLine("Nombre de séjours restant....: " + (exportedCount - inconsistentCount) + " car les autres ont une incohérence");
					reportWriter.WriteLine();
					reportWriter.WriteLine("Nombre de séjours avec incohérence : " + (rssTotal - exportedCount) + " soit " + ((rssTotal - exportedCount) * 100d / rssTotal).ToString(StringLookup.Get(91806)) + "% des enregistrements RSS");
					reportWriter.WriteLine();
					reportWriter.WriteLine();
					reportWriter.WriteLine("Recenssement des séjours par population");
					reportWriter.WriteLine("   Il faut savoir que les séjours sont exportés même s'ils ont une population à 0");
					reportWriter.WriteLine();
					reportWriter.WriteLine("Recensement par catégorie de séjours");
					// Categories are reported with codes 41 to 45, and only those with a non-zero
					// count get a line.
					if (category1 > 0)
					{
						reportWriter.WriteLine("  {0, 4} soit {2}% des séjours en catégorie {1}.", category1.ToString(), 41.ToString(), (category1 * 100d / rssTotal).ToString(StringLookup.Get(92524)));
					}
					if (category2 > 0)
					{
						reportWriter.WriteLine("  {0, 4} soit {2}% des séjours en catégorie {1}.", category2.ToString(), 42.ToString(), (category2 * 100d / rssTotal).ToString(StringLookup.Get(92634)));
					}
					if (category3 > 0)
					{
						reportWriter.WriteLine("  {0, 4} soit {2}% des séjours en catégorie {1}.", category3.ToString(), 43.ToString(), (category3 * 100d / rssTotal).ToString(StringLookup.Get(92744)));
					}
					if (category4 > 0)
					{
						reportWriter.WriteLine("  {0, 4} soit {2}% des séjours en catégorie {1}.", category4.ToString(), 44.ToString(), (category4 * 100d / rssTotal).ToString(StringLookup.Get(92854)));
					}
					if (category5 > 0)
					{
						reportWriter.WriteLine("  {0, 4} soit {2}% des séjours en catégorie {1}.", category5.ToString(), 45.ToString(), (category5 * 100d / rssTotal).ToString(StringLookup.Get(92964)));
					}
					if (category1 == 0 && category2 == 0 && category3 == 0 && category4 == 0 && category5 == 0)
					{
						reportWriter.WriteLine("  Aucun séjour à prendre en compte");
					}
					reportWriter.WriteLine();
				}
				finally
				{
					dataReader?.Close();
					command?.Dispose();
					if (connection != null && connection.State == ConnectionState.Open)
					{
						connection.Close();
					}
				}
				// The per-stay file is always recreated with a header line, even when the query
				// returns no rows.
				progicielWriter = new StreamWriter(workDir + "Testxpert_progiciel.acs", append: false, Encoding.Default);
				progicielWriter.WriteLine("Etablissement;Annee;Mois;Id;certf;cpostal;cPatSexe");
				// Annee_mois keeps the first six characters of year, month and day joined, so
				// "2014", "03" and "15" give "201403".
				query = "SELECT certf, cpostal, cGenre, Entree_AGE, CD1, CD3, cmodesort, cmodeentree, cmodeorigine, cmodedest, [ID], cEtablissement, LEFT(cDatSortAn & cDatSortMois & cDatSortJour, 6) as Annee_mois FROM RSSEXPERTS;";
				try
				{
					connection = new OleDbConnection(connectionString);
					command = new OleDbCommand(query, connection);
					connection.Open();
					dataReader = command.ExecuteReader();
					string line = string.Empty;
					int codeCount = 0;
					while (dataReader.Read())
					{
						line = string.Empty;
						codeCount = 0;
						// Column names HS_Out, HC_Out, AM_Out, MCO and NN1 map to codes 41 to 45,
						// under the same non-null and equals-1 rule as the billing sequences.
						for (int column = 0; column < dataReader.FieldCount; column++)
						{
							string code = string.Empty;
							string columnName = dataReader.GetName(column);
							if (columnName == "HS_Out")
							{
								code = 41.ToString();
							}
							else if (columnName == "HC_Out")
							{
								code = 42.ToString();
							}
							else if (columnName == "AM_Out")
							{
								code = 43.ToString();
							}
							else if (columnName == "MCO")
							{
								code = 44.ToString();
							}
							else if (columnName == "NN1")
							{
								code = 45.ToString();
							}
							if (code != string.Empty && !dataReader.IsDBNull(column) && (int)dataReader.GetValue(column) == 1)
							{
								line = line + "-" + code;
								codeCount++;
							}
						}
						// Each line becomes ID;Entree_AGE;cGenre;count followed by the codes, with
						// the age and genre read by ordinals 3 and 2.
						line = codeCount + line;
						line = (dataReader.IsDBNull(2) ? "" : dataReader["cGenre"]) + ";" + line;
						line = (dataReader.IsDBNull(3) ? "" : dataReader["Entree_AGE"]) + ";" + line;
						line = Convert.ToInt32(dataReader["ID"]) + ";" + line;
						progicielWriter.WriteLine(line);
					}
				}
				finally
				{
					dataReader?.Close();
					command?.Dispose();
					if (connection != null && connection.State == ConnectionState.Open)
					{
						connection.Close();
					}
				}
			}
			catch (Exception ex)
			{
				throw new OException("Erreur lors du traitement des fichiers : " + Environment.NewLine + ex.Message, ex);
			}
			finally
			{
				reportWriter?.Close();
				progicielWriter?.Close();
				exportWriter?.Close();
				reader?.Close();
				tmpWriter?.Close();
			}
		}

		/// <summary>
		/// Writes a CREATE TABLE script for GCR into the working directory, overwriting any earlier
		/// copy; most column lines come from the lookup.
		/// </summary>
		private void CreateGcrScript()
		{
			StreamWriter writer = null;
			try
			{
				writer = new StreamWriter(Config.sDirWks + "CreateGCR.txt", append: false, Encoding.Default);
				writer.WriteLine("/*********************************************************************/");
				writer.WriteLine("/**** Table des sejours facturés : code population 0 et 9 exclus ****/");
				writer.WriteLine("/*********************************************************************/");
				writer.WriteLine("CREATE TABLE [GCR]");
				writer.WriteLine("   ([cBatch]               Text(255), ");
				writer.WriteLine("    [cEtablissement]       Long, ");
				writer.WriteLine("    [cCodePopulation]      Integer, ");
				writer.WriteLine("    [AFacturer]            Long, ");
				writer.WriteLine("    [cModeEntreeMut]       Text(20), ");
				writer.WriteLine("    [cModeOrigineMut]      Text(20), ");
				writer.WriteLine("    [cPoidsNaissanceMut]   Text(20), ");
				writer.WriteLine("    [EntreeAge]            Text(20), ");
				writer.WriteLine("    [cLiteAutorMut]        Text(20), ");
				writer.WriteLine("    [cModeSortieDestMut]   Text(20), ");
				writer.WriteLine("    [cMotifIsoMut]         Text(20), ");
				writer.WriteLine("    [cNbParJourHospiMut]   Text(20), ");
				writer.WriteLine("    [liReference]          Text(50), ");
				writer.WriteLine("    [CodeCat]              Long ");
				writer.WriteLine(StringLookup.Get(94810));
				writer.WriteLine(StringLookup.Get(94872));
				writer.WriteLine(StringLookup.Get(94928));
				writer.WriteLine(StringLookup.Get(94988));
				writer.WriteLine(StringLookup.Get(95042));
				writer.WriteLine(StringLookup.Get(95098));
				writer.WriteLine(StringLookup.Get(95160));
				writer.WriteLine(StringLookup.Get(95220));
				writer.WriteLine(StringLookup.Get(95268));
				writer.WriteLine(StringLookup.Get(95326));
				writer.WriteLine(StringLookup.Get(95390));
				writer.WriteLine(StringLookup.Get(95464));
				writer.WriteLine(StringLookup.Get(95518));
				writer.WriteLine(StringLookup.Get(95592));
				writer.WriteLine(StringLookup.Get(95668));
				writer.WriteLine(StringLookup.Get(95746));
				writer.WriteLine("  );");
				// Closing here flushes the script; the Close in finally covers the path where a
				// write throws.
				writer.Close();
			}
			finally
			{
				writer?.Close();
			}
		}

		/// <summary>
		/// Checks fields 7 to 9 in order and stops at the first problem. "3", "-1", "4" returns 1
		/// at field 8. With only 8 fields and valid values, field 9 is missing and -1 is returned.
		/// An empty field fails TryParse and gives 1.
		/// </summary>
		private int CheckNumericFields()
		{
			int value = 0;
			int result = 0;
			for (int position = 7; position <= 9; position++)
			{
				if (fieldCount >= position)
				{
					if (!int.TryParse(fields[position - 1], out value))
					{
						result = 1;
						break;
					}
					if (value < 0)
					{
						result = 1;
						break;
					}
					continue;
				}
				result = -1;
				break;
			}
			return result;
		}

		/// <summary>
		/// Checks fields 10 to 21. Empty fields are skipped, and each other field must parse as 0,
		/// 1, 2 or 3: "2" passes while "5" or "x" return 1. With 15 fields and valid values,
		/// position 16 is missing and -1 is returned. Fields beyond the 21st are never checked.
		/// </summary>
		private int CheckCodeFields()
		{
			int value = 0;
			int result = 0;
			for (int position = 10; position <= ExpectedFieldCount; position++)
			{
				if (fieldCount >= position)
				{
					if (!(fields[position - 1] != ""))
					{
						continue;
					}
					if (!int.TryParse(fields[position - 1], out value))
					{
						result = 1;
						break;
					}
					if (value == 0 || value == 1 || value == 2 || value == 3)
					{
						continue;
					}
					result = 1;
					break;
				}
				result = -1;
				break;
			}
			return result;
		}

		/// <summary>
		/// Writes a CREATE TABLE script for RSSEXPERTS into the working directory, overwriting any
		/// earlier copy.
		/// </summary>
		private void CreateRssScript()
		{
			StreamWriter writer = null;
			try
			{
				writer = new StreamWriter(Config.sDirWks + "CreateRSS.txt", append: false, Encoding.Default);
				writer.WriteLine("/*****************************************************/");
				writer.WriteLine("/******   Table des séjours pour le progiciel    *****/");
				writer.WriteLine("/*****************************************************/");
				writer.WriteLine("CREATE TABLE [RSSEXPERTS]");
				writer.WriteLine("   ([nHasarencephalie]     Text(20), ");
				writer.WriteLine("    [cLaticAutor]          Text(20), ");
				writer.WriteLine("    [cEtablissement]       Long, ");
				writer.WriteLine("    [cPMSI_FinessPMSI]     Text(30), ");
				writer.WriteLine("    [cPMSI_NumAnnee]       Long, ");
				writer.WriteLine("    [cGenre]               Text(20), ");
				writer.WriteLine(");");
				writer.Close();
			}
			finally
			{
				writer?.Close();
			}
		}

		/// <summary>
		/// Runs one grouped query over dbo_GCR and writes one line per row to the export file, with
		/// counts of codes 20 to 24 expanded into a code list. The file is removed when the query
		/// returns nothing.
		/// </summary>
		private void WriteProgicielExport()
		{
			StreamWriter writer = null;
			OleDbConnection connection = null;
			OleDbCommand command = null;
			OleDbDataReader dataReader = null;
			string workDir = Config.sDirWks;
			// Stays true until the first row is read, which decides the deletion below.
			bool empty = true;
			try
			{
				writer = new StreamWriter(workDir + "Testxpert_export.acs", append: false, Encoding.Default);
				string query = "SELECT T1.monoses AS MONO75, T2.mono_075 AS MONO73, T3.Code71 AS MONO71, T10.Code74, T11.Code76, T0.dates, T0.cetps , T0.batch , T0.cPoids, T0.cLaita, T0.cLat, T0.cRea From (((SELECT iif(Count(idGHM ) > 0 , idGHM , Null) AS monoses, liGHMersion , CD1 , cBatch , DateEntreePrevue AS dates, cEtablissement AS cetps,cBatch  AS BATCH, cPoidsNaissanceMut AS cPoids, cLiteAutorMut AS cLaita, cMotifIsoMut AS cLat, cNbParJourHospiMut AS cRea, CD3 FROM dbo_GCR WHERE CD3 = '30' GROUP BY liGHMersion , CD1 , CD3 , cBatch , DateEntreePrevue, cEtablissement, cBatch, cPoidsNaissanceMut, cLiteAutorMut, cModeOrigineMut, cMotifIsoMut, cNbParJourHospiMut ) As T1 LEFT JOIN (SELECT iif(Count(idGHM ) > 0 , idGHM , Null) AS mono_075, liGHMersion , CD1 , cBatch , DateEntreePrevue AS dates, cEtablissement AS cetps FROM dbo_GCR WHERE CD3 = '30' GROUP BY liGHMersion , CD1 , CD3 , cBatch , DateEntreePrevue, cEtablissement ) As T2 ON (T2.dates = T1.dates) AND (T2.cBatch = T1.batch)) As T3 LEFT JOIN ((SELECT liGHMersion , CD1 , CD3 , cBatch , DateEntreePrevue AS dates1, count(idGHM ) as nbr75, cEtablissement AS cetps1, cBatch AS bath FROM dbo_GCR WHERE CD3 <> '30' GROUP BY liGHMersion , CD1 , CD3 , cBatch , DateEntreePrevue, cEtablissement, cBatch ) As T4 LEFT JOIN ((SELECT idGHM AS Code74, iif(RIGHT(idGHM, 1) = 'J', RIGHT(idGHM, 2), Nothing) AS cdjh, liGHMersion AS liGHM74, CD1 AS CD74, cBatch AS batch74, DateEntreePrevue AS dates74, cEtablissement AS cetps74 FROM dbo_GCR WHERE CD3 <> '30') As T10 LEFT JOIN (SELECT idGHM AS Code76, NOM_597 AS CodePoids, liGHMersion AS liGHM76, CD1 AS CD76, cBatch AS batch75, DateEntreePrevue AS dates75, cEtablissement AS cetps75 FROM dbo_GCR WHERE CD3 <> '30') As T11 ON (((T10.cetps74 = T11.cetps75) AND (T10.CD74 = T11.CD76)) AND (T10.dates74 = T11.dates75)) AND (T10.liGHM74 = T11.liGHM76)) As T6 ON ((((T4.cetps1 = T6.cetps74) AND (T4.CD1 = T6.CD74)) AND (T4.dates1 = T6.dates74)) AND (T4.liGHMersion = T6.liGHM74)) AND (T6.cdjh IS NULL)) As T0 ON (((T3.monoses = T0.Code74) AND (T3.liGHMersion = T0.liGHM74)) AND (T3.CD1 = T0.CD74)) AND (T3.batch74 = T0.batch) ORDER BY 5;";
				try
				{
					connection = new OleDbConnection(connectionString);
					command = new OleDbCommand(query, connection);
					connection.Open();
					dataReader = command.ExecuteReader();
					string codes = string.Empty;
					int count20 = 0;
					int count21 = 0;
					int count22 = 0;
					int count23 = 0;
					int count24 = 0;
					int total = 0;
					while (dataReader.Read())
					{
						empty = false;
						codes = string.Empty;
						// Each count is checked for null by ordinal 2 to 6 but read by a looked-up
						// column name; a null count counts as 0.
						count20 = (dataReader.IsDBNull(2) ? 0 : Convert.ToInt32(dataReader[StringLookup.Get(97484)]));
						for (int i = 0; i < count20; i++)
						{
							codes = codes + StringLookup.Get(97498) + 20.ToString();
						}
						count21 = (dataReader.IsDBNull(3) ? 0 : Convert.ToInt32(dataReader[StringLookup.Get(97504)]));
						for (int i = 0; i < count21; i++)
						{
							codes = codes + StringLookup.Get(97520) + 21.ToString();
						}
						count22 = (dataReader.IsDBNull(4) ? 0 : Convert.ToInt32(dataReader[StringLookup.Get(97526)]));
						for (int i = 0; i < count22; i++)
						{
							codes = codes + StringLookup.Get(97550) + 22.ToString();
						}
						count23 = (dataReader.IsDBNull(5) ? 0 : Convert.ToInt32(dataReader[StringLookup.Get(97556)]));
						for (int i = 0; i < count23; i++)
						{
							codes = codes + StringLookup.Get(97572) + 23.ToString();
						}
						count24 = (dataReader.IsDBNull(6) ? 0 : Convert.ToInt32(dataReader[StringLookup.Get(97578)]));
						for (int i = 0; i < count24; i++)
						{
							codes = codes + StringLookup.Get(97602) + 24.ToString();
						}
						// The total is written in front of the repeated codes. Counts 2, 0, 1, 0,
						// 0 give "3" followed by code 20 twice and code 22 once, each preceded by
						// its looked-up separator.
						total = count20 + count21 + count22 + count23 + count24;
						codes = total.ToString() + codes;
						// Month and Year are left-padded to 2 and 4 digits and the Id to ten
						// digits before the looked-up format string is applied.
						writer.WriteLine(StringLookup.Get(97608), new object[]
						{
							dataReader["Etablissement"],
							Month.PadLeft(2, '0'),
							Year.PadLeft(4, '0'),
							dataReader["Id"].ToString().PadLeft(10, '0'),
							codes
						});
					}
				}
				finally
				{
					dataReader?.Close();
					command?.Dispose();
					if (connection != null && connection.State == ConnectionState.Open)
					{
						connection.Close();
					}
				}
				writer.Close();
				writer = null;
				// The export file is deleted when nothing is written to it.
				if (empty)
				{
					File.Delete(workDir + "Testxpert_export.acs");
				}
			}
			finally
			{
				writer?.Close();
			}
		}

		/// <summary>
		/// Sorts by name with culture-aware string comparison, character by character, so
		/// "Facturation10.txt" sorts before "Facturation2.txt".
		/// </summary>
		private static int CompareByName(FileInfo first, FileInfo second)
		{
			return first.Name.CompareTo(second.Name);
		}
	}
}
