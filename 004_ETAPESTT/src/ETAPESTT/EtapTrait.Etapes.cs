/*
 * Turns input files into checked work files and runs a chain of external checking steps, moving
 * files between the work, log and application folders held in OCnfCur. CreaFicEpur passes each
 * kind of input through any2ansi with its own length limits, and some kinds through a further
 * format check. AppelFactureNewBis runs an RSF control and gathers its result files into one file.
 * RunStartupChecks runs steps two to four in order. The class fields g_Fact and rsfFileName link
 * the methods: AppelFactureNewBis stores rsfFileName before VerifierRSF, and RunControlAndArchive
 * later hands it on with other files from earlier stages. The remaining methods copy files line by
 * line to add or drop a header or to rebuild blank records.
 */
using Ini;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Utilite;

namespace ETAPESTT
{
	public partial class EtapTrait
	{
		/// <summary>
		/// Cleans one input file with any2ansi and gives back, through sFicSortie, the path of the
		/// cleaned file.
		/// </summary>
		public long CreaFicEpur(string sFicEntree, out string sFicSortie, string sParam)
		{
			long readCount = 0L;
			long ignoredCount = 0L;
			long errorCount = 0L;
			int minLength = 0;
			int maxLength = 0;
			string logFile = "";
			string outputFile = "";
			// This first value only serves as a prefix for outputFile; sFicSortie is overwritten
			// with outputFile before the method returns, so an unmatched sParam gives back an
			// empty path.
			sFicSortie = OCnfCur.sDirWks + StringTable.StringTable.Get(69550);
			QUATEVIA.API.PP.UTILS.Any2ansi any2ansi = new QUATEVIA.API.PP.UTILS.Any2ansi();
			// Each kind of input sets its own output name, log file and the two line-length limits
			// passed to any2ansi; an unmatched sParam keeps both limits at zero and empty file
			// names.
			if (sParam == StringTable.StringTable.Get(69566))
			{
				outputFile = sFicSortie + StringTable.StringTable.Get(69604);
				logFile = OCnfCur.sDirLog + StringTable.StringTable.Get(69622);
				minLength = 143;
				maxLength = 27723;
			}
			else if (sParam == StringTable.StringTable.Get(69576))
			{
				// Unlike the first and last branches, this branch and the next two put
				// GetTtFileName() between the work prefix and the suffix.
				outputFile = sFicSortie + GetTtFileName() + StringTable.StringTable.Get(69662);
				logFile = OCnfCur.sDirLog + StringTable.StringTable.Get(69694);
				// Minimum and maximum are equal here and in the next two branches, so the range
				// passed to any2ansi is a single value, 28 in this case.
				minLength = 28;
				maxLength = 28;
			}
			else if (sParam == StringTable.StringTable.Get(69584))
			{
				outputFile = sFicSortie + GetTtFileName() + StringTable.StringTable.Get(69738);
				logFile = OCnfCur.sDirLog + StringTable.StringTable.Get(69772);
				minLength = 92;
				maxLength = 92;
			}
			else if (sParam == StringTable.StringTable.Get(65588))
			{
				outputFile = sFicSortie + GetTtFileName() + StringTable.StringTable.Get(69818);
				logFile = OCnfCur.sDirLog + StringTable.StringTable.Get(69852);
				minLength = 105;
				maxLength = 105;
			}
			else if (sParam == StringTable.StringTable.Get(69594))
			{
				outputFile = sFicSortie + StringTable.StringTable.Get(69898);
				logFile = OCnfCur.sDirLog + StringTable.StringTable.Get(69916);
				minLength = 10;
				maxLength = 300;
			}
			try
			{
				FileInfo fileInfo = new FileInfo(sFicEntree);
				// The three counters are filled by reference and read after the try block.
				any2ansi.any2ansi(fileInfo.FullName, outputFile, logFile, true, minLength, maxLength, ref readCount, ref ignoredCount, ref errorCount);
				// The checked copy is written to a separate file and then renamed over outputFile,
				// so callers always find the checked version under the first name. The static
				// rssEnMajuscules flag is reset before each call because its value is shared.
				if (sParam == StringTable.StringTable.Get(69566))
				{
					string checkedRssFile = OCnfCur.sDirWks + StringTable.StringTable.Get(69964);
					CtrlFormatRSS.CtrlRSS.rssEnMajuscules = false;
					CtrlFormatRSS.CtrlRSS.CtrlFichierFormatRSS(outputFile, checkedRssFile, OCnfCur.sDirLog + StringTable.StringTable.Get(69994));
					Utilite.Util.Rename(checkedRssFile, outputFile);
				}
				if (sParam == StringTable.StringTable.Get(69594))
				{
					string checkedRsfFile = OCnfCur.sDirWks + StringTable.StringTable.Get(70040);
					CtrlFormatRSS.CtrlRSS.CtrlFichierFormatRSF(outputFile, checkedRsfFile);
					Utilite.Util.Rename(checkedRsfFile, outputFile);
				}
			}
			catch (Exception ex)
			{
				// After any failure a message box names sParam, and readCount is cleared so the
				// caller gets -1.
				string message = StringTable.StringTable.Get(70070) + sParam;
				message = message + Environment.NewLine + Environment.NewLine + ex.Message;
				MessageBox.Show(message);
				readCount = 0L;
			}
			sFicSortie = outputFile;
			// Returns -1 both when nothing was read and when every record read was rejected for its
			// length; otherwise it returns the number of records rejected, which may be 0; a
			// failure caught above clears the read count, so it returns -1 too.
			if (readCount == 0L || readCount == errorCount)
			{
				return -1L;
			}
			return errorCount;
		}

		/// <summary>
		/// Empties or creates the result folder, runs VerifierRSF on sFicFacture, appends nine
		/// result files to a file named in the ini file, then moves one result file to a second
		/// ini-configured path.
		/// </summary>
		public void AppelFactureNewBis(string sFicFacture)
		{
			string sFicResultSSEntete = OCnfCur.sDirWks + StringTable.StringTable.Get(70154);
			IniFile iniFile = new IniFile(OCnfCur.IniFile);
			QUATEVIA.API.PP.MCO.AGRAF.ControlRSF controlRSF = new QUATEVIA.API.PP.MCO.AGRAF.ControlRSF();
			// g_Fact is the result file given to the control; EnsureFactProcessed assigns the same
			// value.
			g_Fact = OCnfCur.sDirApp + StringTable.StringTable.Get(33412);
			// Clearing the folder removes only files, so results from an earlier run cannot be
			// appended again by the ConcatFic calls below.
			if (Directory.Exists(sFicResultSSEntete))
			{
				string[] files = Directory.GetFiles(sFicResultSSEntete);
				foreach (string path in files)
				{
					File.Delete(path);
				}
			}
			else
			{
				Directory.CreateDirectory(sFicResultSSEntete);
			}
			// The writer is opened in append mode, so results from earlier runs stay in the target
			// file unless it is removed elsewhere; it is created just before the try, so a failure
			// while clearing the directory leaves nothing open.
			StreamWriter streamWriter = new StreamWriter(iniFile.IniReadValue(StringTable.StringTable.Get(70166), StringTable.StringTable.Get(70180)), append: true, Encoding.Default);
			try
			{
				controlRSF.FormatDescDir = OCnfCur.sDirFmt;
				controlRSF.OutputDir = sFicResultSSEntete;
				controlRSF.ReferenceDir = OCnfCur.sDirRef;
				controlRSF.TemporyDir = OCnfCur.sDirWks;
				// Kept in a field because RunControlAndArchive later passes it as RSF_FileName, so
				// this method must run first.
				rsfFileName = sFicFacture;
				controlRSF.FileToControl = sFicFacture;
				controlRSF.ResultFile = g_Fact;
				controlRSF.VerifierRSF();
				// The order of these calls sets the order of the sections in the target file,
				// since every call writes through the same appending writer.
				Util.ConcatFic(sFicResultSSEntete + StringTable.StringTable.Get(70208), streamWriter);
				Util.ConcatFic(sFicResultSSEntete + StringTable.StringTable.Get(70250), streamWriter);
				Util.ConcatFic(sFicResultSSEntete + StringTable.StringTable.Get(70280), streamWriter);
				Util.ConcatFic(sFicResultSSEntete + StringTable.StringTable.Get(70310), streamWriter);
				Util.ConcatFic(sFicResultSSEntete + StringTable.StringTable.Get(70340), streamWriter);
				Util.ConcatFic(sFicResultSSEntete + StringTable.StringTable.Get(70370), streamWriter);
				Util.ConcatFic(sFicResultSSEntete + StringTable.StringTable.Get(70400), streamWriter);
				Util.ConcatFic(sFicResultSSEntete + StringTable.StringTable.Get(70430), streamWriter);
				Util.ConcatFic(sFicResultSSEntete + StringTable.StringTable.Get(70460), streamWriter);
				Util.Rename(sFicResultSSEntete + StringTable.StringTable.Get(70490), iniFile.IniReadValue(StringTable.StringTable.Get(70166), StringTable.StringTable.Get(70528)));
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// The finally block closes the writer on both success and failure, so the target
				// file is released either way.
				if (streamWriter != null)
				{
					streamWriter.Close();
				}
			}
		}

		/// <summary>
		/// Runs step one with g_Fact as its result file and raises an OException when the step
		/// reports a nonzero status.
		/// </summary>
		private void EnsureFactProcessed(string sFicFacture)
		{
			g_Fact = OCnfCur.sDirApp + StringTable.StringTable.Get(33412);
			if (!AppFact(OCnfCur.sDirApp, g_Fact))
			{
				throw new commun.OException(StringTable.StringTable.Get(70550));
			}
		}

		/// <summary>
		/// Reduces the status from lance_etape1 to a boolean: 0 gives true, and any other value,
		/// such as 3, gives false with the code discarded.
		/// </summary>
		public bool AppFact(string sEtapFolder, string sFact)
		{
			CEtape1 cEtape = new CEtape1();
			int status = cEtape.lance_etape1(sEtapFolder + StringTable.StringTable.Get(26506), sFact, StringTable.StringTable.Get(70656), StringTable.StringTable.Get(65674));
			if (status != 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gives CtlSejOqn the files made by earlier stages, including RsaFile, AnoFile, RssFile,
		/// g_FicRsfa, rsfFileName and currentOutputFile, then runs ProcessControl.
		/// </summary>
		private void RunControlAndArchive()
		{
			QUATEVIA.API.PP.MCO.AGRAF.CtlSejOqn ctlSejOqn = new QUATEVIA.API.PP.MCO.AGRAF.CtlSejOqn();
			try
			{
				ctlSejOqn.ConnectionString = OTraitCur.sDataConnexion;
				ctlSejOqn.FormatDescDir = OCnfCur.sDirFmt;
				ctlSejOqn.RefDir = OCnfCur.sDirRef;
				ctlSejOqn.WorkingDirectory = OCnfCur.sDirWks;
				ctlSejOqn.LogDirectory = OCnfCur.sDirLog;
				ctlSejOqn.RSA_FileName = RsaFile;
				ctlSejOqn.ANO_FileName = AnoFile;
				ctlSejOqn.RSS_FileName = RssFile;
				ctlSejOqn.RSFA_FileName = g_FicRsfa;
				ctlSejOqn.RSF_FileName = rsfFileName;
				ctlSejOqn.TRA_FileName = currentOutputFile;
				ctlSejOqn.ProcessControl();
			}
			catch (Exception ex)
			{
				// The new exception keeps only the message text of the failure, not the failure
				// itself as an inner exception.
				throw new Exception(StringTable.StringTable.Get(70676) + Environment.NewLine + ex.Message);
			}
			finally
			{
				// Runs even when ProcessControl fails, so the three log and work files are still
				// moved to the paths read from the ini file.
				IniFile iniFile = new IniFile(OCnfCur.IniFile);
				Util.Rename(OCnfCur.sDirLog + StringTable.StringTable.Get(70738), iniFile.IniReadValue(StringTable.StringTable.Get(70166), StringTable.StringTable.Get(70788)));
				Util.Rename(OCnfCur.sDirLog + StringTable.StringTable.Get(70810), iniFile.IniReadValue(StringTable.StringTable.Get(70166), StringTable.StringTable.Get(70862)));
				Util.Rename(OCnfCur.sDirWks + StringTable.StringTable.Get(65846), iniFile.IniReadValue(StringTable.StringTable.Get(70166), StringTable.StringTable.Get(70890)));
			}
		}

		/// <summary>
		/// Copies the input to a fixed work file. The first line is kept only when its trimmed
		/// length is over 59, so a 40-character first line is dropped and an 80-character one is
		/// kept.
		/// </summary>
		public string CreaFicSsEnTete(string sFicEntree)
		{
			FileInfo inputInfo = new FileInfo(sFicEntree);
			FileInfo outputInfo = new FileInfo(OCnfCur.sDirWks + StringTable.StringTable.Get(70922));
			StreamWriter streamWriter = new StreamWriter(outputInfo.FullName, append: false, Encoding.Default);
			StreamReader streamReader = new StreamReader(inputInfo.FullName, Encoding.Default);
			try
			{
				string line = streamReader.ReadLine();
				if (line.Trim() != string.Empty && line.Trim().Length > 59)
				{
					streamWriter.WriteLine(line);
				}
				while ((line = streamReader.ReadLine()) != null)
				{
					streamWriter.WriteLine(line);
				}
			}
			catch (NullReferenceException)
			{
				return outputInfo.FullName;
			}
			finally
			{
				streamWriter.Close();
				streamReader.Close();
			}
			return outputInfo.FullName;
		}

		/// <summary>
		/// Copies the input, replacing each record whose characters 47 to 124 are all blank with a
		/// rebuilt record that carries sPeriodeVide and sAnneeVide.
		/// </summary>
		public string CreaFicRssVidesOK(string sFicEntree, string sAnneeVide, string sPeriodeVide)
		{
			FileInfo inputInfo = new FileInfo(sFicEntree);
			FileInfo outputInfo = new FileInfo(OCnfCur.sDirWks + StringTable.StringTable.Get(70964));
			StreamWriter streamWriter = new StreamWriter(outputInfo.FullName, append: false, Encoding.Default);
			StreamReader streamReader = new StreamReader(inputInfo.FullName, Encoding.Default);
			// One table value of the period is swapped for another before any record is built.
			if (sPeriodeVide == StringTable.StringTable.Get(60830))
			{
				sPeriodeVide = StringTable.StringTable.Get(71008);
			}
			try
			{
				string line = "";
				string blank = "";
				while ((line = streamReader.ReadLine()) != null)
				{
					// Substring(47, 78) needs at least 125 characters; a shorter line throws, and
					// the bare catch returns the path with only the lines written so far.
					if (line.Substring(47, 78).Trim().Length == 0)
					{
						// The rebuilt record keeps characters 15 to 23 and 27 to 46 of the old
						// line between fixed texts and space runs. The period is left-padded with
						// zeros to two characters, so "3" becomes "03", and the year follows it
						// directly.
						streamWriter.WriteLine(blank.PadLeft(9, ' ') + StringTable.StringTable.Get(71016) + line.Substring(15, 9) + StringTable.StringTable.Get(71032) + line.Substring(27, 20).PadLeft(20, ' ') + blank.PadLeft(55, ' ') + StringTable.StringTable.Get(71042) + sPeriodeVide.PadLeft(2, '0') + sAnneeVide + blank.PadLeft(21, ' ') + StringTable.StringTable.Get(71050) + blank.PadLeft(44, ' '));
					}
					else
					{
						streamWriter.WriteLine(line);
					}
				}
			}
			catch
			{
				return outputInfo.FullName;
			}
			finally
			{
				streamWriter.Close();
				streamReader.Close();
			}
			return outputInfo.FullName;
		}

		/// <summary>
		/// Writes sEnTete as the first line unless it is blank, copies the headerless file after
		/// it, then deletes that headerless file.
		/// </summary>
		public string CreaFicDefEntete(string sDossierTemp, string sFicSsEnTete, string sEnTete)
		{
			string s = string.Empty;
			FileInfo outputInfo = new FileInfo(sDossierTemp + StringTable.StringTable.Get(71088));
			FileInfo inputInfo = new FileInfo(sDossierTemp + StringTable.StringTable.Get(26506) + sFicSsEnTete);
			StreamReader streamReader = new StreamReader(inputInfo.FullName, Encoding.Default);
			StreamWriter streamWriter = new StreamWriter(outputInfo.FullName, append: false, Encoding.Default);
			if (sEnTete.Trim() != "")
			{
				streamWriter.WriteLine(sEnTete);
			}
			while ((s = streamReader.ReadLine()) != null)
			{
				streamWriter.WriteLine(s);
			}
			// Both streams are closed before the input is deleted, since its reader still holds
			// the file open until then.
			streamReader.Close();
			streamWriter.Close();
			inputInfo.Delete();
			return outputInfo.FullName;
		}

		/// <summary>
		/// Step two runs only when a fixed file exists; without it the user only gets a warning and
		/// the later steps still run.
		/// </summary>
		private void RunStartupChecks()
		{
			IniFile iniFile = new IniFile(OCnfCur.IniFile);
			try
			{
				if (File.Exists(StringTable.StringTable.Get(71116)))
				{
					int status = PrepareAndRunStep2(OCnfCur.sDirApp);
					// Statuses 1 to 4 each stop the run with their own OException, and for 2 to 4
					// a warning box comes first. Any other status continues, with a warning when
					// an ini setting differs from the expected table value.
					switch (status)
					{
					case 1:
						throw new commun.OException(StringTable.StringTable.Get(71136));
					case 2:
						MessageBox.Show(StringTable.StringTable.Get(71238) + Environment.NewLine + StringTable.StringTable.Get(71444), StringTable.StringTable.Get(32646), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						throw new commun.OException(StringTable.StringTable.Get(71546));
					case 3:
						MessageBox.Show(StringTable.StringTable.Get(71590) + Environment.NewLine + StringTable.StringTable.Get(71444), StringTable.StringTable.Get(32646), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						throw new commun.OException(StringTable.StringTable.Get(71808));
					case 4:
						MessageBox.Show(StringTable.StringTable.Get(71868) + Environment.NewLine + StringTable.StringTable.Get(72064) + Environment.NewLine + StringTable.StringTable.Get(71444), StringTable.StringTable.Get(32646), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						throw new commun.OException(StringTable.StringTable.Get(72222));
					default:
						{
							string setting = iniFile.IniReadValue(StringTable.StringTable.Get(72356), StringTable.StringTable.Get(72370));
							if (setting != StringTable.StringTable.Get(60830))
							{
								MessageBox.Show(StringTable.StringTable.Get(72384), StringTable.StringTable.Get(32646), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							}
							break;
						}
					}
				}
				else
				{
					MessageBox.Show(StringTable.StringTable.Get(72538), StringTable.StringTable.Get(32646), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				// Because of the short-circuit, step four is skipped when step three fails; either
				// failure stops the run.
				if (!RunStep3(OCnfCur.sDirApp) || !RunStep4(OCnfCur.sDirApp))
				{
					throw new commun.OException(StringTable.StringTable.Get(72692));
				}
				ReformatDateLines(OCnfCur.sDirApp + StringTable.StringTable.Get(33384), iniFile.IniReadValue(StringTable.StringTable.Get(70166), StringTable.StringTable.Get(72802)));
			}
			catch (Exception ex)
			{
				// Every failure above, including the OExceptions thrown here, is wrapped again
				// with a leading message, and only the inner exception of the caught error is
				// passed on.
				throw new commun.OException(StringTable.StringTable.Get(72826) + Environment.NewLine + ex.Message, ex.InnerException);
			}
		}

		/// <summary>
		/// Overwrites sFileOut with each line of sFileIn, formatted with the first three
		/// dot-separated parts of GetTtFileName(). The name must have at least three parts, or the
		/// indexing throws.
		/// </summary>
		private void ReformatDateLines(string sFileIn, string sFileOut)
		{
			StreamWriter streamWriter = new StreamWriter(sFileOut, append: false, Encoding.Default);
			StreamReader streamReader = new StreamReader(sFileIn, Encoding.Default);
			string[] parts = GetTtFileName().Split('.');
			StringBuilder stringBuilder = new StringBuilder("");
			stringBuilder.Append(streamReader.ReadLine());
			// Stops at end of file, because Append of a null line adds nothing, and also at the
			// first blank or whitespace-only line, so any lines after it are not copied.
			while (stringBuilder.ToString().Trim() != "")
			{
				// The third part is left-padded with zeros to two characters, so "5" becomes "05".
				streamWriter.WriteLine(StringTable.StringTable.Get(72840), parts[0], parts[1], parts[2].PadLeft(2, '0'), stringBuilder.ToString());
				stringBuilder.Remove(0, stringBuilder.Length);
				stringBuilder.Append(streamReader.ReadLine());
			}
			streamReader.Close();
			streamWriter.Close();
		}

		/// <summary>
		/// Builds step two's input file from a header line and a copy of a second file, then
		/// returns the status code from lance_etape2.
		/// </summary>
		private int PrepareAndRunStep2(string sEtapFolder)
		{
			CEtape2 cEtape = new CEtape2();
			StreamWriter streamWriter = new StreamWriter(sEtapFolder + StringTable.StringTable.Get(32830), append: false, Encoding.Default);
			StreamReader streamReader = new StreamReader(sEtapFolder + StringTable.StringTable.Get(32852), Encoding.Default);
			try
			{
				// A blank sEntete is replaced by a fixed table header, so the file always starts
				// with one header line.
				if (sEntete.Trim() == string.Empty)
				{
					streamWriter.WriteLine(StringTable.StringTable.Get(72868));
				}
				else
				{
					streamWriter.WriteLine(sEntete);
				}
				StreamreaderToStreamwriter(streamReader, streamWriter);
				// The writer is closed before lance_etape2 runs, so the step reads the complete
				// file.
				streamWriter.Close();
				return cEtape.lance_etape2(sEtapFolder + StringTable.StringTable.Get(26506), StringTable.StringTable.Get(72986), StringTable.StringTable.Get(70656), StringTable.StringTable.Get(73006), StringTable.StringTable.Get(73024));
			}
			catch (commun.OException ex)
			{
				throw new commun.OException(StringTable.StringTable.Get(73044) + Environment.NewLine + ex.Message);
			}
			finally
			{
				streamReader.Close();
			}
		}

		/// <summary>
		/// Returns the boolean result of step three, run in the application folder with two fixed
		/// table arguments.
		/// </summary>
		private bool RunStep3(string sEtapFolder)
		{
			CEtape3 cEtape = new CEtape3();
			return cEtape.lance_etape3(sEtapFolder + StringTable.StringTable.Get(26506), StringTable.StringTable.Get(73066), StringTable.StringTable.Get(73086));
		}

		/// <summary>
		/// Returns the boolean result of step four, built the same way as RunStep3.
		/// </summary>
		private bool RunStep4(string sEtapFolder)
		{
			CEtape4 cEtape = new CEtape4();
			return cEtape.lance_etape4(sEtapFolder + StringTable.StringTable.Get(26506), StringTable.StringTable.Get(73106), StringTable.StringTable.Get(73138));
		}
	}
}
