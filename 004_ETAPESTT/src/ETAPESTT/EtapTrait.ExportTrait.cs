/*
 * Splits a fixed-column text file into corrected and sorted parts, then gives the result the
 * output name built from string-table suffix 52126. Both export methods follow one flow. A query
 * lists line numbers; the input lines before each number go to a _FINAL.TXT file, and each
 * numbered line is rewritten with a 472 code and a running block counter into _CONTROLE.TXT.
 * _CONTROLE.TXT is then reread and cut into blocks that each open with a V line, and every block
 * is written to one category file, some of which are appended to _FINAL.TXT before it is renamed.
 * AppendTraitFiles reads the category files of a source path back and adds their lines, through
 * WriteFormattedRecord, to a copy of another file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUATEVIA.API.PP.UTILS.BD;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using OleDB = System.Data.OleDb;
using Utilite;

namespace ETAPESTT
{
    public partial class EtapTrait
    {

       /// <summary>
       /// Uses four categories, indexed 0 to 3 by iLigneEcrit: _P_S_CO, _M_S_CO, _675 and _674.
       /// Every temporary file is named by appending a suffix to sPathFichier. Any exception is
       /// wrapped in commun.OException with the original kept as inner exception, after the finally
       /// block has released every handle.
       /// </summary>
       private  void ExportTraitFile(string sPathFichier)
        {
            StreamReader oSSRIN = null;
            StreamWriter oSSRIN_FINAL = null;
            StreamWriter oSSRIN_CONTROLE = null;
            StreamWriter oSSRIN_M_S_CO = null;
            StreamWriter oSSRIN_P_S_CO = null;
            StreamWriter oSSRIN_675 = null;
            StreamWriter oSSRIN_674 = null;

            OleDbConnection OConnection = null;
            OleDbCommand OCommand = null;


            // 1-based number of the next input line to read. It rises above 1 only if the query
            // returned at least one row, and the finally block relies on that.
            int cpt = 1;
            // Set only after both phases and all appends have completed, so a failure anywhere
            // leaves it false.
            bool bFini = false;
            try
            {
                // Every reader and writer in this file uses Encoding.Default, so text is read back
                // with the same encoding it was written in.
                oSSRIN = new StreamReader(sPathFichier, System.Text.Encoding.Default); 


                #region "Suppression du fichier "

                // Leftovers from an earlier run are removed; the writers below recreate all six
                // files empty.
                if (File.Exists(sPathFichier + "_FINAL.TXT"))  File.Delete(sPathFichier + "_FINAL.TXT");
                if (File.Exists(sPathFichier + "_CONTROLE.TXT")) File.Delete(sPathFichier + "_CONTROLE.TXT");
                if (File.Exists(sPathFichier + "_M_S_CO.TXT")) File.Delete(sPathFichier + "_M_S_CO.TXT");
                if (File.Exists(sPathFichier + "_P_S_CO.TXT")) File.Delete(sPathFichier + "_P_S_CO.TXT");
                if (File.Exists(sPathFichier + "_675.TXT")) File.Delete(sPathFichier + "_675.TXT");
                if (File.Exists(sPathFichier + "_674.TXT")) File.Delete(sPathFichier + "_674.TXT");

                #endregion


                #region "Creation des fichiers "

                oSSRIN_FINAL = new StreamWriter(sPathFichier + "_FINAL.TXT", false, System.Text.Encoding.Default);
                oSSRIN_CONTROLE = new StreamWriter(sPathFichier + "_CONTROLE.TXT", false, System.Text.Encoding.Default);
                oSSRIN_M_S_CO = new StreamWriter(sPathFichier + "_M_S_CO.TXT", false, System.Text.Encoding.Default);
                oSSRIN_P_S_CO = new StreamWriter(sPathFichier + "_P_S_CO.TXT", false, System.Text.Encoding.Default);
                oSSRIN_675 = new StreamWriter(sPathFichier + "_675.TXT", false, System.Text.Encoding.Default);
                oSSRIN_674 = new StreamWriter(sPathFichier + "_674.TXT", false, System.Text.Encoding.Default);

                #endregion


                #region "Requete SQL"

                // The connection string comes from OTraitCur.sDataConnexion, and the query text is
                // string-table entry 65430.
                BDLib oBDlib = new BDLib(OTraitCur.sDataConnexion);
                OConnection = new OleDbConnection(OTraitCur.sDataConnexion);
                OCommand = new OleDbCommand();
                OConnection.Open();
                OCommand.Connection = OConnection;
                OCommand.CommandText = StringTable.StringTable.Get(65430);
                // Each row must carry a PROP_VALEUR value that Convert.ToInt32 accepts, naming a
                // 1-based input line to correct.
                OleDbDataReader odr = OCommand.ExecuteReader();

                #endregion

                try
                {
                    #region "DebutTraitement"

                    string sLigne = "";
                    string sNouvLigne = "";
                    int iLigne = 0;
                    while (odr.Read())
                    {
                        while (cpt < Convert.ToInt32(odr["PROP_VALEUR"]))
                        {
                            // Past the end of the input ReadLine returns null. The Substring calls
                            // below then throw, and the error ends up in the catch block.
                            sLigne =oSSRIN.ReadLine() ;
                            oSSRIN_FINAL.WriteLine(sLigne);
                            cpt++;                  
                        }

                        //Correction ...PARAMETRES COMMUN
                        sLigne =oSSRIN.ReadLine();

                        // Counts V lines among the corrected lines only, so a V line and the lines
                        // after it share one number. For example, corrected lines V, C, S, V get
                        // 1, 1, 1, 2.
                        if (sLigne.Substring(0, 1) == "V") { iLigne = iLigne + 1; }
                        // Keeps characters 0 to 9, inserts "472" and the counter as 16 digits (7
                        // becomes 0000000000000007), then appends the input from character 30 on.
                        // A line shorter than 30 characters throws ArgumentOutOfRangeException.
                        sNouvLigne = sLigne.Substring(0, 10) + "472" + iLigne.ToString().PadLeft(16, '0') + sLigne.Substring(30);
                        oSSRIN_CONTROLE.WriteLine(sNouvLigne);

                        cpt++;
                    }
                    // Closed here to flush it before it is reopened for reading below; closing it
                    // again in finally does nothing.
                    oSSRIN_CONTROLE.Close();

                    // The reader now stands after the last corrected line, and is passed with the
                    // final writer to StreamreaderToStreamwriter.
                    StreamreaderToStreamwriter(oSSRIN, oSSRIN_FINAL);

                    StreamReader oSSRIN_MS = new StreamReader(sPathFichier + "_CONTROLE.TXT", System.Text.Encoding.Default);
                    StringBuilder sTexteEcrire = new StringBuilder("");
                    sTexteEcrire.Remove(0, sTexteEcrire.Length);
                    // Category of the current block: 0 P_S_CO, 1 M_S_CO, 2 _675, 3 _674. The value
                    // it holds when the next V line arrives decides where the whole buffered block
                    // goes.
                    int iLigneEcrit = 0;

                    while ((sLigne = oSSRIN_MS.ReadLine()) != null)
                    {
                        // A V line closes the previous block. At the first V the buffer is empty,
                        // so writing it adds nothing.
                        if (sLigne.Substring(0, 1) == "V")//ENTETE
                        {
                            switch (iLigneEcrit)
                            {
                                case 0:
                                    oSSRIN_P_S_CO.Write(sTexteEcrire.ToString());
                                    break;
                                case 1:
                                    oSSRIN_M_S_CO.Write(sTexteEcrire.ToString());
                                    break;
                                case 2:
                                    oSSRIN_675.Write(sTexteEcrire.ToString());
                                    break;
                                case 3:
                                    oSSRIN_674.Write(sTexteEcrire.ToString());
                                    break;
                            }

                            iLigneEcrit = 0;
                            sTexteEcrire.Remove(0, sTexteEcrire.Length);
                            // The header line is always buffered, whatever category the block ends
                            // in.
                            sTexteEcrire.Append(sLigne + Environment.NewLine);
                        }
                        else if (sLigne.Substring(0, 1) == "C" || iLigneEcrit == 1)
                        {
                            // Category 1 is sticky: once set, every later non-V line of the block
                            // enters this branch and stays 1. The short-circuit skips the
                            // Substring calls then. Codes are read at positions 78 to 80 of the
                            // rewritten line.
                            if (iLigneEcrit == 1
                                || sLigne.Substring(78, 3) == "GOT" || sLigne.Substring(78, 3) == "GO5"
                                || sLigne.Substring(78, 3) == "610" || sLigne.Substring(78, 3) == "REF"
                                || sLigne.Substring(78, 3) == "GHS" || sLigne.Substring(78, 3) == "RSS"
                                || sLigne.Substring(78, 3) == "675" || sLigne.Substring(78, 3) == "67C")
                            {
                                iLigneEcrit = 1;
                            }
                            else if (sLigne.Substring(78, 1) == "Z")
                            {
                                // A Z at position 78 of a C line sends the block to _674.
                                iLigneEcrit = 3;
                            }
                            else if (iLigneEcrit == 2)
                                iLigneEcrit = 0;
                        }
                        else if (sLigne.Substring(0, 1) == "S")
                        {
                            // S line: 675 or 67C at positions 71 to 73 gives 1; GO at 57 to 58
                            // followed by 522 at 59 to 61 gives 2; otherwise 3 is kept and any
                            // other value drops to 0.
                            if (sLigne.Substring(71, 3) == "675"
                                || sLigne.Substring(71, 3) == "67C")
                            {
                                iLigneEcrit = 1;
                            }
                            else if (sLigne.Substring(57, 2) == "GO"
                               && sLigne.Substring(59, 3) == "522")
                            {
                                iLigneEcrit = 2;
                            }
                            else if (iLigneEcrit != 3 && iLigneEcrit != 1)
                                iLigneEcrit = 0;
                        }
                        else
                        {
                            // Other lines: J or X continue a category-2 run, 3 is kept, and
                            // anything else drops to 0.
                            if (iLigneEcrit == 2
                                && (sLigne.Substring(0, 1) == "J"
                                || sLigne.Substring(0, 1) == "X"))
                            {
                                iLigneEcrit = 2;
                            }
                            else if (iLigneEcrit == 3)
                            {
                                iLigneEcrit = 3;
                            }
                            else
                                iLigneEcrit = 0;
                        }
                        // Lines handled in category 0 are not buffered. Example: V, S with GO522
                        // (2), J (2), then L (0). The buffer holds V, S and J, and at the next V
                        // it goes to P_S_CO without L.
                        if (iLigneEcrit == 1 || iLigneEcrit == 2 || iLigneEcrit == 3)
                        {
                            sTexteEcrire.Append(sLigne + Environment.NewLine);
                        }
                    }
                    oSSRIN_MS.Close();

                    // The last block has no V after it, so it is flushed here with the category it
                    // ended in.
                    switch (iLigneEcrit)
                    {
                        case 0:
                            oSSRIN_P_S_CO.Write(sTexteEcrire.ToString());
                            break;
                        case 1:
                            oSSRIN_M_S_CO.Write(sTexteEcrire.ToString());
                            break;
                        case 2:
                            oSSRIN_675.Write(sTexteEcrire.ToString());
                            break;
                        case 3:
                            oSSRIN_674.Write(sTexteEcrire.ToString());
                            break;
                    }


                    #region "Fin Traitement"

                    // Each category writer is closed to flush it before its file is read back. The
                    // appends go in the order M_S_CO, 675, 674 after the uncorrected lines; P_S_CO
                    // stays only in its own file.
                    if (oSSRIN_M_S_CO != null)  oSSRIN_M_S_CO.Close();

                    if (File.Exists(sPathFichier + "_M_S_CO.TXT"))
                    {
                        oSSRIN_MS = new StreamReader(sPathFichier + "_M_S_CO.TXT", System.Text.Encoding.Default);
                        StreamreaderToStreamwriter(oSSRIN_MS, oSSRIN_FINAL);
                        oSSRIN_MS.Close();
                    }

                    if (oSSRIN_675 != null) oSSRIN_675.Close();

                    if (File.Exists(sPathFichier + "_675.TXT"))
                    {
                        oSSRIN_MS = new StreamReader(sPathFichier + "_675.TXT", System.Text.Encoding.Default);
                        StreamreaderToStreamwriter(oSSRIN_MS, oSSRIN_FINAL);
                        oSSRIN_MS.Close();
                    }

                    if (oSSRIN_674 != null) oSSRIN_674.Close();

                    if (File.Exists(sPathFichier + "_674.TXT"))
                    {
                        oSSRIN_MS = new StreamReader(sPathFichier + "_674.TXT", System.Text.Encoding.Default);
                        StreamreaderToStreamwriter(oSSRIN_MS, oSSRIN_FINAL);
                        oSSRIN_MS.Close();
                    }

                    #endregion

                    #endregion
                }
                finally
                {
                    // The data reader is closed here, before the outer finally disposes the
                    // command and connection.
                    if (odr != null) odr.Close();
                }
                bFini = true;
            }
            catch (Exception ex)
            {
                throw new commun.OException("Erreur :  VerifieSeparationLigne_Method" + Environment.NewLine + ex.Message, ex);
            }
            finally
            {
                // Writers closed earlier are closed again without effect, since a second Close on
                // a StreamWriter does nothing.
                if (OCommand != null)    OCommand.Dispose();
                if (OConnection != null) OConnection.Dispose();


                if (oSSRIN != null)  oSSRIN.Close();
                // FINAL must be closed here so that the rename below can move the file.
                if (oSSRIN_FINAL != null)  oSSRIN_FINAL.Close();
                if (oSSRIN_CONTROLE != null) oSSRIN_CONTROLE.Close();
                if (oSSRIN_M_S_CO != null)  oSSRIN_M_S_CO.Close();
                if (oSSRIN_P_S_CO != null) oSSRIN_P_S_CO.Close();
                if (oSSRIN_675 != null) oSSRIN_675.Close();
                if (oSSRIN_674 != null) oSSRIN_674.Close();

                // The previous output is removed on every run. This lets Copy and Rename below
                // create it, and leaves no output after an exception.
                if (File.Exists(sPathFichier + StringTable.StringTable.Get(52126)))
                {
                    File.Delete(sPathFichier + StringTable.StringTable.Get(52126));
                }
                // When cpt is still 1, no common-parameter line was processed, so the input is
                // copied unchanged to the output name. Otherwise the built final file is renamed
                // to it. After an exception nothing is given the output name.
                if (bFini && cpt == 1)
                {
                    File.Copy(sPathFichier, sPathFichier + StringTable.StringTable.Get(52126));
                }
                else if (bFini)
                {
                    Utilite.Util.Rename(sPathFichier + "_FINAL.TXT", sPathFichier + StringTable.StringTable.Get(52126));
                }
            }

        }



        /// <summary>
        /// Same first phase as ExportTraitFile, but blocks are split only between _675 and _674,
        /// and both are appended to _FINAL.TXT.
        /// </summary>
        private  void ExportTraitFileCompact(string csFichierSSR)
        {
            StreamReader oSSRIN = null;
            StreamWriter oSSRIN_FINAL = null;
            StreamWriter oSSRIN_CONTROLE = null;
            StreamWriter oSSRIN_675 = null;
            StreamWriter oSSRIN_674 = null;

            OleDbConnection OConnection = null;
            OleDbCommand OCommand = null;

            int cpt = 1;
            bool bFini = false;

            try
            {
                oSSRIN = new StreamReader(csFichierSSR, System.Text.Encoding.Default);


                #region "Suppression du fichier "

                    // The _M_S_CO and _P_S_CO files are deleted but not recreated here. After this
                    // method, AppendTraitFiles finds no _M_S_CO file for the same path.
                    if (File.Exists(csFichierSSR + "_FINAL.TXT")) File.Delete(csFichierSSR + "_FINAL.TXT");
                    if (File.Exists(csFichierSSR + "_CONTROLE.TXT")) File.Delete(csFichierSSR + "_CONTROLE.TXT");
                    if (File.Exists(csFichierSSR + "_M_S_CO.TXT")) File.Delete(csFichierSSR + "_M_S_CO.TXT");
                    if (File.Exists(csFichierSSR + "_P_S_CO.TXT")) File.Delete(csFichierSSR + "_P_S_CO.TXT");
                    if (File.Exists(csFichierSSR + "_675.TXT")) File.Delete(csFichierSSR + "_675.TXT");
                    if (File.Exists(csFichierSSR + "_674.TXT")) File.Delete(csFichierSSR + "_674.TXT");

                #endregion



                #region"Creation du fichier "

                    // Only the four files this variant writes are recreated, each starting empty.
                    oSSRIN_FINAL = new StreamWriter(csFichierSSR + "_FINAL.TXT", false, System.Text.Encoding.Default);
                    oSSRIN_CONTROLE = new StreamWriter(csFichierSSR + "_CONTROLE.TXT", false, System.Text.Encoding.Default);

                    oSSRIN_675 = new StreamWriter(csFichierSSR + "_675.TXT", false, System.Text.Encoding.Default);
                    oSSRIN_674 = new StreamWriter(csFichierSSR + "_674.TXT", false, System.Text.Encoding.Default);

                #endregion



                #region "DebutTraitement"

                BDLib oBDlib = new BDLib(OTraitCur.sDataConnexion);
                OConnection = new OleDbConnection(OTraitCur.sDataConnexion);
                OCommand = new OleDbCommand();
                OConnection.Open();
                OCommand.Connection = OConnection;
                OCommand.CommandText = StringTable.StringTable.Get(65430);
                // Same query, entry 65430, with the same line-number rule as in ExportTraitFile.
                OleDbDataReader odr = OCommand.ExecuteReader();

                try
                {
                    int iLigne = 0;
                    string sLigne = "";
                    string sNouvLigne = "";
                    while (odr.Read())
                    {
                        while (cpt < Convert.ToInt32(odr["PROP_VALEUR"]))
                        {
                            sLigne =oSSRIN.ReadLine() ;
                            oSSRIN_FINAL.WriteLine(sLigne);
                            cpt++;                  
                        }

                        //Correction ...PARAMETRES COMMUN
                        sLigne =oSSRIN.ReadLine();

                        if (sLigne.Substring(0, 1) == "V") { iLigne = iLigne + 1; }
                        // Same rewrite as in ExportTraitFile: characters 10 to 29 give way to
                        // "472" and the 16-digit block counter.
                        sNouvLigne = sLigne.Substring(0, 10) + "472" + iLigne.ToString().PadLeft(16, '0') + sLigne.Substring(30);
                        oSSRIN_CONTROLE.WriteLine(sNouvLigne);

                        cpt++;
                    }
                    oSSRIN_CONTROLE.Close();

                    // As before, the reader sits after the last corrected line when it is passed
                    // on with the final writer.
                    StreamreaderToStreamwriter(oSSRIN, oSSRIN_FINAL);

                    StreamReader oSSRIN_LU = new StreamReader(csFichierSSR + "_CONTROLE.TXT", System.Text.Encoding.Default);
                    StringBuilder  sTexteEcrire = new StringBuilder("");
                    sTexteEcrire.Remove(0, sTexteEcrire.Length);
                    // Here 0 only means that a header has just been read; 2 sends the block to
                    // _675 and 3 sends it to _674.
                    int iLigneEcrit = 0;
                    while ((sLigne = oSSRIN_LU.ReadLine()) != null)
                    {
                        if (sLigne.Substring(0, 1) == "V")
                        {
                            // A block still at 0 when the next V comes, such as a header followed
                            // directly by another header, is written to no file.
                            switch (iLigneEcrit)
                            {
                                case 2:
                                    oSSRIN_675.Write(sTexteEcrire.ToString());
                                    break;
                                case 3:
                                    oSSRIN_674.Write(sTexteEcrire.ToString());
                                    break;
                            }

                            iLigneEcrit = 0;
                            sTexteEcrire.Remove(0, sTexteEcrire.Length);
                            sTexteEcrire.Append(sLigne + Environment.NewLine);
                        }
                        else if (sLigne.Substring(0, 1) == "C")
                        {
                            // Any C line sends the block to _674. Category 3 then stays, because
                            // neither the S branch nor the last branch leaves it.
                            iLigneEcrit = 3;
                        }
                        else if (sLigne.Substring(0, 1) == "S")
                        {
                            // An S line with GO at 57 to 58 and 522 at 59 to 61 selects _675 only
                            // while the block is not yet at 3.
                            if (sLigne.Substring(57, 2) == "GO"
                                && sLigne.Substring(59, 3) == "522"
                                && iLigneEcrit != 3)
                            {
                                iLigneEcrit = 2;
                            }
                            else
                                iLigneEcrit = 3;
                        }
                        else
                        {
                            // Only J or X lines keep a _675 run going. Example: V, S with GO522,
                            // J, X goes to _675, but V, S with GO522, J, L goes whole to _674
                            // because L sets 3.
                            if (iLigneEcrit == 2
                                && (sLigne.Substring(0, 1) == "J"
                              || sLigne.Substring(0, 1) == "X")){
                                iLigneEcrit = 2;
                            }
                            else
                                iLigneEcrit = 3;
                        }
                        // Every non-header line is buffered, since its category is always 2 or 3
                        // after the checks above.
                        if (iLigneEcrit == 2 || iLigneEcrit == 3)
                        {
                            sTexteEcrire.Append(sLigne + Environment.NewLine);
                        }
                    }
                    oSSRIN_LU.Close();

                    // The final block has no closing V, so it is flushed here.
                    switch (iLigneEcrit)
                    {
                        case 2:
                            oSSRIN_675.Write(sTexteEcrire.ToString());
                            break;
                        case 3:
                            oSSRIN_674.Write(sTexteEcrire.ToString());
                            break;
                    }

                    // Closed to flush before being read back; _675 blocks are appended to FINAL
                    // before _674 blocks.
                    if (oSSRIN_675 != null) oSSRIN_675.Close();

                    if (File.Exists(csFichierSSR + "_675.TXT"))
                    {
                        oSSRIN_LU = new StreamReader(csFichierSSR + "_675.TXT", System.Text.Encoding.Default);
                        StreamreaderToStreamwriter(oSSRIN_LU, oSSRIN_FINAL);
                        oSSRIN_LU.Close();
                    }

                    if (oSSRIN_674 != null) oSSRIN_674.Close();

                    if (File.Exists(csFichierSSR + "_674.TXT"))
                    {
                        oSSRIN_LU = new StreamReader(csFichierSSR + "_674.TXT", System.Text.Encoding.Default);
                        StreamreaderToStreamwriter(oSSRIN_LU, oSSRIN_FINAL);
                        oSSRIN_LU.Close();
                    }
                }
                finally
                {
                    if (odr != null) odr.Close();
                }
                #endregion
                // Reached only when both phases and the appends have completed.
                bFini = true;
            }
            catch (Exception ex)
            {
                throw new commun.OException("Erreur :  VerifieSeparationLigne_Method" + Environment.NewLine + ex.Message, ex);
            }
            finally
            {
               if (OCommand != null) OCommand.Dispose();
               if (OConnection != null) OConnection.Dispose();

               if (oSSRIN != null) oSSRIN.Close();
               if (oSSRIN_FINAL != null) oSSRIN_FINAL.Close();
               if (oSSRIN_CONTROLE != null) oSSRIN_CONTROLE.Close();
               if (oSSRIN_675 != null) oSSRIN_675.Close();
               if (oSSRIN_674 != null) oSSRIN_674.Close();

               // As in ExportTraitFile, the old output is removed before any copy or rename.
               if (File.Exists(csFichierSSR + StringTable.StringTable.Get(52126)))
               {
                   File.Delete(csFichierSSR + StringTable.StringTable.Get(52126));
               }
               // Same fallback as in ExportTraitFile: if no common-parameter line was read, the
               // untouched input is copied; after an exception nothing is.
               if (bFini && cpt == 1)
               {
                   File.Copy(csFichierSSR, csFichierSSR + StringTable.StringTable.Get(52126));
               }
               else if (bFini)
               {
                   Utilite.Util.Rename(csFichierSSR + "_FINAL.TXT", csFichierSSR + StringTable.StringTable.Get(52126));
               }
            }
        }

      



        /// <summary>
        /// Copies csPathFichierERN to the same path plus the 52126 suffix, then appends the lines
        /// of the source's _M_S_CO, _675 and _674 files in that order. Each line goes through
        /// WriteFormattedRecord with the string-table entry for its category (65748, 65764, 65780).
        /// Missing category files are skipped, and _P_S_CO is never read.
        /// </summary>
        private void AppendTraitFiles(string csPathFichierERN, string csPathFichierSource, bool cbSSR)
        {
            StreamReader sConsommationRead = null;
            StreamWriter wSupNCritereMedecin = null;
            string sRead = string.Empty;
            string sWrite = StringTable.StringTable.Get(65748);

            try
            {
                // File.Delete does nothing when the file is absent. Removing it lets File.Copy,
                // which does not overwrite, succeed on reruns.
                File.Delete(csPathFichierERN + StringTable.StringTable.Get(52126));
                File.Copy(csPathFichierERN, csPathFichierERN + StringTable.StringTable.Get(52126));



                // AppendText opens the copy for appending, so the records follow the copied
                // content.
                wSupNCritereMedecin = File.AppendText(csPathFichierERN + StringTable.StringTable.Get(52126));

                if (File.Exists(csPathFichierSource + "_M_S_CO.TXT"))
                {
                    // Any earlier reader is closed before the variable is reused; at this first
                    // file it is still null.
                    if (sConsommationRead != null) sConsommationRead.Close();
                    sConsommationRead = new StreamReader(csPathFichierSource + "_M_S_CO.TXT", System.Text.Encoding.Default);
                    sWrite = StringTable.StringTable.Get(65748);

                    while ((sRead = sConsommationRead.ReadLine()) != null)
                    {
                        WriteFormattedRecord(sRead, sWrite, wSupNCritereMedecin);
                    }
                }

                if (File.Exists(csPathFichierSource + "_675.TXT"))
                {
                    if (sConsommationRead != null) sConsommationRead.Close();
                    sConsommationRead = new StreamReader(csPathFichierSource + "_675.TXT", System.Text.Encoding.Default);
                    sWrite = StringTable.StringTable.Get(65764);
                    while ((sRead = sConsommationRead.ReadLine()) != null)
                    {
                        WriteFormattedRecord(sRead, sWrite, wSupNCritereMedecin);
                    }

                }

                if (File.Exists(csPathFichierSource + "_674.TXT"))
                {
                    if (sConsommationRead != null) sConsommationRead.Close();

                    sConsommationRead = new StreamReader(csPathFichierSource + "_674.TXT", System.Text.Encoding.Default);

                    // Lines of the _674 file are paired with entry 65780.
                    sWrite = StringTable.StringTable.Get(65780);
                    while ((sRead = sConsommationRead.ReadLine()) != null)
                    {
                        WriteFormattedRecord(sRead, sWrite, wSupNCritereMedecin);
                    }
                }
            }
            catch
            {
                // Rethrows with the original stack trace; the finally block still closes both
                // streams.
                throw;
            }
            finally
            {
                // Closing the writer flushes the appended records to the output file.
                if (wSupNCritereMedecin != null) wSupNCritereMedecin.Close();
                if (sConsommationRead != null) sConsommationRead.Close();

            }
        }



    }
}
