/*
 * Reduces two fixed-width text files, passed as RSF and RSS, to key files with line numbers, loads
 * those into database tables and runs statements over them before exporting the result.
 * TraitPreRSFsansRSS sets the order: ExtractRsfKeys and NumberRssLines write key files into the
 * work directory OCnfCur.sDirWks, and ImportKeyFileToTable writes a description file next to each
 * key file and imports it through BDLib. Fixed statements then run, followed by the export and
 * append steps. Database calls use the connection string in OTraitCur.sDataConnexion, and file
 * reads and writes use Encoding.Default.
 */
namespace ETAPESTT
{
    using QUATEVIA.API.PP.UTILS.BD;
    using commun;
    using configuration;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Text;
    using Utilite;

    public partial class EtapTrait
    {
        /// <summary>
        /// Writes one fixed-width record built from slices of line, but only when line starts with
        /// the marker string; null and other lines write nothing. A marked line must hold at least
        /// 93 characters, since the last slice read is positions 85 to 92.
        /// </summary>
        private void WriteFormattedRecord(string line, string code, System.IO.StreamWriter output)
        {
            string blank = string.Empty;
            string filler = string.Empty;
            string zeros = string.Empty;
            string recordType = string.Empty;
            if (line != null && line.Substring(0, 1) == StringTable.StringTable.Get(52150))
            {
                recordType = StringTable.StringTable.Get(65796);
                filler = string.Empty.PadLeft(36, ' ');
                zeros = string.Empty.PadLeft(9, '0');
                // Layout in order: 9 spaces, a constant, the record type, a constant, positions 1
                // to 9, a constant, the record type again, the 20-character key at 10 to 29, 30
                // spaces, positions 68 to 75, the single character at 30, 6 spaces, positions 77
                // to 84, 2 spaces, positions 85 to 92, 21 spaces, nine zeros, a constant padded to
                // 8, code padded to 8, and 36 spaces. PadRight only widens, so a code longer than
                // 8 characters lengthens the record.
                output.WriteLine(blank.PadLeft(9, ' ') + StringTable.StringTable.Get(41468) + recordType + StringTable.StringTable.Get(65804) + line.Substring(1, 9) +
                StringTable.StringTable.Get(60830) + recordType + line.Substring(10, 20).PadLeft(20, ' ') + blank.PadLeft(30, ' ') + line.Substring(68, 8) +
                line.Substring(30, 1) + blank.PadLeft(6, ' ') + line.Substring(77, 8) + blank.PadLeft(2, ' ') + line.Substring(85, 8) + blank.PadLeft(21, ' ') + zeros + StringTable.StringTable.Get(46714).PadRight(8, ' ') +
                code.PadRight(8, ' ') + filler);
            }
        }

        private string ExtractRsfKeys(string sourceFile)
        {
            string keysFile = this.OCnfCur.sDirWks + StringTable.StringTable.Get(65814);
            string markedFile = this.OCnfCur.sDirWks + StringTable.StringTable.Get(65846);
            System.IO.StreamReader reader = new StreamReader(sourceFile, Encoding.Default);
            System.IO.StreamWriter keysWriter = new StreamWriter(keysFile, false, Encoding.Default);
            System.IO.StreamWriter markedWriter = new StreamWriter(markedFile, false, Encoding.Default);
            try
            {
                string line = string.Empty;
                int lineNumber = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    if (line.Trim() != string.Empty)
                    {
                        // A first line of exactly 59 characters is left out but still counted, so
                        // the next line is numbered 2.
                        if (!(line.Length == 59 &&
                                lineNumber == 1))
                        {
                            // Shorter lines are dropped because the key ends at position 29;
                            // marked lines also need 59 characters for the slice at positions 50
                            // to 58.
                            if (line.Length >= 30)
                            {
                                keysWriter.WriteLine(line.Substring(10, 20) + lineNumber);
                                if (line.Substring(0, 1) == StringTable.StringTable.Get(52150))
                                {
                                    markedWriter.WriteLine(line.Substring(10, 20) + StringTable.StringTable.Get(65892) +
                                    line.Substring(50, 9));
                                }
                            }
                        }
                    }
                }

                return keysFile;
            }
            catch
            {
                // Any read, write or slicing error is replaced by a fixed message; the caught
                // exception and its message are not passed on.
                throw new OException(StringTable.StringTable.Get(65898) + System.Environment.NewLine);
            }
            finally
            {
                // Both writers and the reader are closed on every path, so the key file is
                // complete before its path reaches the caller.
                if (keysWriter != null)
                {
                    keysWriter.Close();
                }

                if (markedWriter != null)
                {
                    markedWriter.Close();
                }

                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Same pass as ExtractRsfKeys, applied to the RSS file. A first line of exactly 57
        /// characters is left out, and only one output file is written; its path is returned.
        /// </summary>
        private string NumberRssLines(string sourceFile)
        {
            string outputFile = this.OCnfCur.sDirWks + StringTable.StringTable.Get(65996);
            System.IO.StreamReader reader = new StreamReader(sourceFile, Encoding.Default);
            System.IO.StreamWriter writer = new StreamWriter(outputFile, false, Encoding.Default);
            try
            {
                string line = string.Empty;
                int lineNumber = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    if (line.Trim() != string.Empty)
                    {
                        if (!(line.Length == 57 &&
                                lineNumber == 1))
                        {
                            if (line.Length >= 47)
                            {
                                // Lines under 47 characters are skipped, because the key is taken
                                // from positions 27 to 46. The number is the physical line, blank
                                // lines included.
                                writer.WriteLine(line.Substring(27, 20) + lineNumber);
                            }
                        }
                    }
                }

                return outputFile;
            }
            catch
            {
                // As in ExtractRsfKeys, the caught error is dropped in favour of a fixed message.
                throw new OException(StringTable.StringTable.Get(66028) + System.Environment.NewLine);
            }
            finally
            {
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
        /// Runs five fixed statements through BDLib, the third ending with targetTable. It then
        /// reads rows from a query built around sourceTable on a separate OleDb connection and
        /// issues one statement per row against targetTable. The setup statements come first, and
        /// the query runs only after all of them have succeeded.
        /// </summary>
        private void ApplyTraitUpdates(string targetTable, string sourceTable)
        {
            QUATEVIA.API.PP.UTILS.BD.BDLib bd = new QUATEVIA.API.PP.UTILS.BD.BDLib(this.OTraitCur.sDataConnexion);
            System.Data.OleDb.OleDbConnection connection = new OleDbConnection(this.OTraitCur.sDataConnexion);
            System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand();
            try
            {
                bd.doREQ_ACT(StringTable.StringTable.Get(66112));
                bd.doREQ_ACT(StringTable.StringTable.Get(66154));
                bd.doREQ_ACT(StringTable.StringTable.Get(66234) + targetTable);
                bd.doREQ_ACT(StringTable.StringTable.Get(66334));
                bd.doREQ_ACT(StringTable.StringTable.Get(66420));
                connection.Open();
                command.Connection = connection;
                // sourceTable is spliced into the query text three times, between constant
                // fragments.
                command.CommandText = StringTable.StringTable.Get(66496) + sourceTable + StringTable.StringTable.Get(66594) +
                sourceTable + StringTable.StringTable.Get(66642) + sourceTable + StringTable.StringTable.Get(66678);
                System.Data.OleDb.OleDbDataReader reader = command.ExecuteReader();
                try
                {
                    string value = string.Empty;
                    while (reader.Read())
                    {
                        value = reader[StringTable.StringTable.Get(65142)].ToString();
                        // Single quotes in the value are doubled so it stays one SQL string
                        // literal; a value O'NEIL becomes O''NEIL. These per-row statements go
                        // through BDLib while the reader still holds the OleDb connection open.
                        bd.doREQ_ACT(StringTable.StringTable.Get(35650) + targetTable + StringTable.StringTable.Get(66766) +
                        value.Replace("'", "''") + StringTable.StringTable.Get(3228));
                    }
                }
                catch (System.Exception innerEx)
                {
                    throw innerEx;
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The new exception keeps the caught message but carries the caught exception's
                // InnerException, not the exception itself.
                throw new OException(StringTable.StringTable.Get(65220) + System.Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }

                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Rewrites filePath in place, prefixing each line with its number formatted by a format
        /// string from StringTable. Counting starts at 1 and includes blank lines. The numbered
        /// lines go to a sibling file named filePath plus a suffix, which then replaces the
        /// original through delete and rename.
        /// </summary>
        private void PrependLineNumbers(string filePath)
        {
            System.IO.StreamReader reader = new StreamReader(filePath, Encoding.Default);
            System.IO.StreamWriter writer = new StreamWriter(filePath + StringTable.StringTable.Get(65000), false, Encoding.Default);
            string line = reader.ReadLine();
            int lineNumber = 1;
            while (line != null)
            {
                writer.WriteLine(lineNumber.ToString(StringTable.StringTable.Get(66812)) + line);
                lineNumber = lineNumber + 1;
                line = reader.ReadLine();
            }

            // Both streams are closed before the delete and rename, so neither file is still held
            // open at that point.
            reader.Close();
            writer.Close();
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            Utilite.Util.Rename(filePath + StringTable.StringTable.Get(65000), filePath);
        }

        /// <summary>
        /// Runs a select into a table, then writes a heading and the row count into the log at
        /// sLogSejDblTra, overwriting any earlier log. With zero rows it returns normally. With one
        /// or more rows it writes explanations and fileName to the log, lists every row in the
        /// error file sLogSejDblTraErr, and then throws, so any row found stops the caller.
        /// </summary>
        private void WriteTraitReport(string fileName, string traFile, string tableName)
        {
            System.Data.DataTable dataTable = new System.Data.DataTable();
            System.IO.StreamWriter logWriter = new StreamWriter(this.sLogSejDblTra, false, Encoding.Default);
            try
            {
                QUATEVIA.API.PP.UTILS.BD.BDLib bDLib = new QUATEVIA.API.PP.UTILS.BD.BDLib(this.OTraitCur.sDataConnexion);
                dataTable = bDLib.doREQ_SEL_DT(StringTable.StringTable.Get(66836), StringTable.StringTable.Get(67020));
                logWriter.WriteLine();
                logWriter.WriteLine();
                logWriter.WriteLine(StringTable.StringTable.Get(67030));
                logWriter.WriteLine();
                logWriter.WriteLine(StringTable.StringTable.Get(67174), dataTable.Rows.Count);
                logWriter.WriteLine();
                if (dataTable.Rows.Count > 0)
                {
                    System.IO.StreamWriter streamWriter = new StreamWriter(this.sLogSejDblTraErr, false, Encoding.Default);
                    try
                    {
                        logWriter.WriteLine(StringTable.StringTable.Get(67242));
                        logWriter.WriteLine(fileName);
                        logWriter.WriteLine();
                        logWriter.WriteLine(StringTable.StringTable.Get(67378));
                        logWriter.WriteLine(StringTable.StringTable.Get(67504));
                        logWriter.WriteLine();
                        logWriter.WriteLine(StringTable.StringTable.Get(67594));
                        logWriter.WriteLine(StringTable.StringTable.Get(67726));
                        logWriter.WriteLine(StringTable.StringTable.Get(67898));
                        streamWriter.WriteLine(StringTable.StringTable.Get(68120));
                        foreach (System.Data.DataRow dataRow in dataTable.Rows)
                        {
                            // Each error line joins two columns of the row with the same separator
                            // ExtractRsfKeys uses.
                            streamWriter.WriteLine(dataRow[StringTable.StringTable.Get(65142)].ToString() + StringTable.StringTable.Get(65892) + dataRow[StringTable.StringTable.Get(65174)].ToString());
                        }

                        // Reaching this throw means rows were found; the outer handler wraps it
                        // again, putting its own message before this one.
                        throw new OException(StringTable.StringTable.Get(68154) + System.Environment.NewLine);
                    }
                    catch (System.Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        streamWriter.Close();
                    }
                }
            }
            catch (System.Exception ex2)
            {
                throw new OException(StringTable.StringTable.Get(68358) + System.Environment.NewLine + ex2.Message, ex2.InnerException);
            }
            finally
            {
                // The table and the log writer are released whether or not rows were found.
                dataTable.Dispose();
                logWriter.Close();
            }
        }

        /// <summary>
        /// Imports sNomFicAImporter into table sNomTable. It first writes a ten-line description
        /// file in the same directory, whose first line names the import file. It then drops any
        /// existing table of that name, imports through BDLib, and runs one further statement on
        /// the new table. The description file is deleted in finally, on success or failure.
        /// </summary>
        public void ImporterTRA(string sNomFicAImporter, string sNomTable)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(sNomFicAImporter);
            System.IO.StreamWriter sw = new StreamWriter(file.Directory + StringTable.StringTable.Get(26512), false, Encoding.Default);
            QUATEVIA.API.PP.UTILS.BD.BDLib bd = new QUATEVIA.API.PP.UTILS.BD.BDLib(this.OTraitCur.sDataConnexion);
            sw.WriteLine(StringTable.StringTable.Get(26538) + file.Name + StringTable.StringTable.Get(26544));
            sw.WriteLine(StringTable.StringTable.Get(26550));
            sw.WriteLine(StringTable.StringTable.Get(63550));
            sw.WriteLine(StringTable.StringTable.Get(26634));
            sw.WriteLine(StringTable.StringTable.Get(26666));
            sw.WriteLine(StringTable.StringTable.Get(63590));
            sw.WriteLine(StringTable.StringTable.Get(68412));
            sw.WriteLine(StringTable.StringTable.Get(68466));
            sw.WriteLine(StringTable.StringTable.Get(68524));
            sw.WriteLine(StringTable.StringTable.Get(68576));
            sw.Close();
            try
            {
                if (bd.TableExists(sNomTable))
                {
                    bd.doREQ_ACT(StringTable.StringTable.Get(34732) + sNomTable);
                }

                bd.ImporterFichier(sNomFicAImporter, sNomTable, 1);
                // The import is followed by an existence check, so an import that leaves no table
                // becomes an error naming the table.
                if (!bd.TableExists(sNomTable))
                {
                    throw new Exception(StringTable.StringTable.Get(63278) + sNomTable + StringTable.StringTable.Get(26544));
                }

                bd.doREQ_ACT(StringTable.StringTable.Get(63444) + sNomTable +
                StringTable.StringTable.Get(63488));
            }
            catch (System.Exception ex)
            {
                throw new OException(StringTable.StringTable.Get(63508) + System.Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                System.IO.File.Delete(file.Directory + StringTable.StringTable.Get(26512));
            }
        }

        /// <summary>
        /// Returns true only when a select on sNomTab yields at least one row. nbOK receives the
        /// row count, or 0 when no table comes back; an empty result gives false with nbOK set to
        /// 0.
        /// </summary>
        public bool VerifTabValid(string sNomTab, ref int nbOK)
        {
            System.Data.DataTable dataTable;
            QUATEVIA.API.PP.UTILS.BD.BDLib bDLib = new QUATEVIA.API.PP.UTILS.BD.BDLib(this.OTraitCur.sDataConnexion);
            dataTable = bDLib.doREQ_SEL_DT(StringTable.StringTable.Get(68622) + sNomTab, sNomTab);
            if (dataTable != null)
            {
                nbOK = dataTable.Rows.Count;
            }
            else
            {
                nbOK = 0;
            }

            if (dataTable == null)
            {
                return false;
            }

            if (dataTable.Rows.Count > 0)
            {
                dataTable.Dispose();
                return true;
            }

            dataTable.Dispose();
            return false;
        }

        /// <summary>
        /// Order matters here. Both key tables are rebuilt from the work files before the four
        /// statements run over them. Then bDialyse picks the compact or the full export of sFicRsf,
        /// and AppendTraitFiles runs last in both cases.
        /// </summary>
        public void TraitPreRSFsansRSS(string sFicRss, string sFicRsf, bool bDialyse)
        {
            try
            {
                // Each import drops and recreates its table, so nothing from an earlier run
                // remains in it.
                this.ImportKeyFileToTable(this.ExtractRsfKeys(sFicRsf), StringTable.StringTable.Get(68654));
                this.ImportKeyFileToTable(this.NumberRssLines(sFicRss), StringTable.StringTable.Get(68686));
                QUATEVIA.API.PP.UTILS.BD.BDLib bDLib = new QUATEVIA.API.PP.UTILS.BD.BDLib(this.OTraitCur.sDataConnexion);
                bDLib.doREQ_ACT(StringTable.StringTable.Get(68718));
                bDLib.doREQ_ACT(StringTable.StringTable.Get(68778));
                bDLib.doREQ_ACT(StringTable.StringTable.Get(68908));
                bDLib.doREQ_ACT(StringTable.StringTable.Get(69368));
                if (bDialyse)
                {
                    this.ExportTraitFileCompact(sFicRsf);
                }
                else
                {
                    this.ExportTraitFile(sFicRsf);
                }
                this.AppendTraitFiles(sFicRss, sFicRsf, bDialyse);
            }
            catch (System.Exception ex)
            {
                throw new OException(StringTable.StringTable.Get(63508) + System.Environment.NewLine + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Same import as ImporterTRA, except that the description file has seven lines, the last
        /// differing from ImporterTRA's. One more statement also runs on the table before the final
        /// statement, which both methods share.
        /// </summary>
        private void ImportKeyFileToTable(string filePath, string tableName)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
            System.IO.StreamWriter schemaWriter = new StreamWriter(fileInfo.Directory + StringTable.StringTable.Get(26512), false, Encoding.Default);
            QUATEVIA.API.PP.UTILS.BD.BDLib bd = new QUATEVIA.API.PP.UTILS.BD.BDLib(this.OTraitCur.sDataConnexion);
            schemaWriter.WriteLine(StringTable.StringTable.Get(26538) + fileInfo.Name + StringTable.StringTable.Get(26544));
            schemaWriter.WriteLine(StringTable.StringTable.Get(26550));
            schemaWriter.WriteLine(StringTable.StringTable.Get(63550));
            schemaWriter.WriteLine(StringTable.StringTable.Get(26634));
            schemaWriter.WriteLine(StringTable.StringTable.Get(26666));
            schemaWriter.WriteLine(StringTable.StringTable.Get(63590));
            schemaWriter.WriteLine(StringTable.StringTable.Get(69496));
            schemaWriter.Close();
            try
            {
                if (bd.TableExists(tableName))
                {
                    bd.doREQ_ACT(StringTable.StringTable.Get(34732) + tableName);
                }

                bd.ImporterFichier(filePath, tableName, 1);
                if (!bd.TableExists(tableName))
                {
                    throw new System.Exception(StringTable.StringTable.Get(63278) + tableName + StringTable.StringTable.Get(26544));
                }

                bd.doREQ_ACT(StringTable.StringTable.Get(63370) + tableName + StringTable.StringTable.Get(63388));
                bd.doREQ_ACT(StringTable.StringTable.Get(63444) + tableName + StringTable.StringTable.Get(63488));
            }
            catch (System.Exception ex)
            {
                throw new OException(StringTable.StringTable.Get(63508) + System.Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                System.IO.File.Delete(fileInfo.Directory + StringTable.StringTable.Get(26512));
            }
        }
    }
}
