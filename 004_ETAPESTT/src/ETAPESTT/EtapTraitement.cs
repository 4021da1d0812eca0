/*
 * Loads flat text files into tables of the database named by OTraitCur.sDataConnexion, reshapes
 * them with SQL, and writes chosen columns back out as fixed-layout text lines. RunTraitExport and
 * ProcessTraitPipeline run the steps in order, because each export reads a table that an earlier
 * import filled and then overwrites the file that import came from. Each export method writes to a
 * "_v.txt" side file that replaces the target only after all rows are written. File names are
 * built from the shared sFINESS, sANNEE and sPERIODE fields.
 */
using System;
using System.IO;
using System.Text;
using System.Data.OleDb;
using commun;
using configuration;
using System.Windows.Forms;
using System.Text.RegularExpressions;


namespace ETAPESTT
{
  public partial class EtapTrait
  {
    /// <summary>
    /// Rebuilds sTable from the delimited file at sRepFichier. It describes four text columns in
    /// import.ini, recreates the table, imports the file, collapses duplicate keys and drops rows
    /// without an NDA.
    /// </summary>
    private void ImportFileToTable(string sRepFichier, string sTable)
    {
      QUATEVIA.API.PP.UTILS.BD.BDLib bdlib = null;
      StreamWriter swINI = null;

      try
      {
        FileInfo f = new FileInfo(sRepFichier);
        swINI = new StreamWriter(OCnfCur.sDirApp + "\\import.ini", false, Encoding.Default);

        //on charge ce fichier dans une table access
        bdlib = new QUATEVIA.API.PP.UTILS.BD.BDLib(OTraitCur.sDataConnexion);
        
        // The section header is the bare file name. The columns are listed with the same names and
        // in the same order as the table created below.
        swINI.WriteLine("[" + f.Name + "]");
        swINI.WriteLine("Format=Delimited(*)");
        swINI.WriteLine("Col1=IPP text");
        swINI.WriteLine("Col2=NDA text");
        swINI.WriteLine("Col3=MODE_SORTIE text");
        swINI.WriteLine("Col4=RACINEFICHIER text");
        swINI.WriteLine("CharacterSet=65001");
        // Closing here flushes the description to disk before any table work starts. The Close in
        // the finally then has no further effect.
        swINI.Close();

        // Dropping the table first means rows from an earlier run never mix with this file's rows.
        if (bdlib.TableExists(sTable)) 
        {
           bdlib.doREQ_ACT("DROP TABLE " + sTable);
        }//if (bdlib.TableExists(sTable))

        bdlib.doREQ_ACT("create TABLE " + sTable + " ([IPP] TEXT(20), [NDA] TEXT(20), [MODE_SORTIE] text(1),[RACINEFICHIER] TEXT(32))");
      
        bdlib.ImporterFichier(sRepFichier, sTable, 1);     //importation text dans table access 
        
        //on vérifie que le fichier inséré existe
        if (!bdlib.TableExists(sTable))
        {
          // Reached when the import left no table behind. The catch below turns this into an
          // OException.
          throw new Exception("Le fichier [" + sTable + "]");
        }//if (!bdlib.TableExists(sTable))       

        //Supprimer les doublons : une ligne gardée par ipp, nda, mode_sortie
        if (bdlib.TableExists(sTable + "_T"))
        {
           // Clears a work table left by an earlier failed run, since CREATE TABLE fails on an
           // existing name.
           bdlib.doREQ_ACT("DROP TABLE " + sTable + "_T");
        }
        bdlib.doREQ_ACT("create TABLE " + sTable + "_T ([IPP] TEXT(20), [NDA] TEXT(20), [MODE_SORTIE] text(1),[RACINEFICHIER] TEXT(32))");
        // Keeps one row per IPP, NDA and MODE_SORTIE, with the smallest RACINEFICHIER. Rows (1, 5,
        // A, 'R2') and (1, 5, A, 'R1') collapse to (1, 5, A, 'R1'), while (1, 5, B, 'R3') stays
        // separate.
        bdlib.doREQ_ACT("INSERT INTO " + sTable + "_T SELECT ipp, nda, mode_sortie, MIN(racinefichier) AS racinefichier FROM " + sTable + " group by ipp,nda, mode_sortie");
        // The table is emptied and refilled rather than dropped, so sTable keeps its column
        // definitions. SELECT * relies on the work table having the same column order.
        bdlib.doREQ_ACT("DELETE FROM " + sTable);
        bdlib.doREQ_ACT("INSERT INTO " + sTable + " SELECT * FROM " + sTable + "_T");
        bdlib.doREQ_ACT("DROP TABLE " + sTable + "_T");

        //supprimer les lignes dont la NDA est non renseignée
        bdlib.doREQ_ACT("DELETE FROM " + sTable + " WHERE NDA = '' OR NDA is null");

        //on supprime le fichier ini
        File.Delete(f.Directory + "\\import.ini");
      }
      catch (Exception Ex)
      {
        throw new OException("Erreur import fichier de séjour non autorisés." + Environment.NewLine +
            Ex.Message, Ex.InnerException);
      }
      finally
      {
        //fermer le fichier ini
        if (swINI != null)
        {
          swINI.Close();
          swINI.Dispose();
        }//if (swINI!=null)

        bdlib = null;
      }
    }//private void ImportFileToTable(...)

    /// <summary>
    /// Post-processes the GENRSA err and log files. Each is loaded into its own table, rewritten
    /// from that table, then archived.
    /// </summary>
    private void RunTraitExport()
    {
      try
      {
        // The error file must be loaded into QuateviaSSTblJSN61 here, before
        // ExportFixedWidthRecords below overwrites it from that table.
        ImportLogAndTable(OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\genrsa.err", "QuateviaSSTblJSN61");
        // The period's _v.txt file is copied to the fixed name fSION.txt, replacing any earlier
        // copy, and that copy is loaded into DOSSIER_UM.
        File.Copy(OCnfCur.sDirApp + "\\" + sFINESS + "_" + sANNEE + "_" + sPERIODE + "_v.txt", OCnfCur.sDirApp + "\\fSION.txt", true);//renommer fichier
        ImportFileToTable(OCnfCur.sDirApp + "\\fSION.txt", "DOSSIER_UM");                                  //importer fichier

        ExportFixedWidthRecords(OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\genrsa.err", "QuateviaSSTblJSN61");
        // The log file goes through the same load-then-rewrite pair, with its own table and the
        // other line layout.
        ImportLogAndTable(OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\genrsa.log", "QuateviaSSTblJSN62");
        ExportDelimitedRecords(OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\genrsa.log", "QuateviaSSTblJSN62");

        // Without the overwrite flag, File.Copy throws if an archive with this name already exists
        // in OCnfCur.sDirSauvOut.
        File.Copy(OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\genrsa.log", OCnfCur.sDirSauvOut + "\\" + sFINESS + "_" + sANNEE + "_" + sPERIODE + "_s.txt");
        File.Copy(OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\genrsa.err", OCnfCur.sDirSauvOut + "\\" + sFINESS + "_" + sANNEE + "_" + sPERIODE + "_v.txt");
      }
      catch
      {
        // Rethrows unchanged, so the caller sees the original exception and stack trace.
        throw;
      }
    }//private void RunTraitExport()

    #region =====================================================

    /// <summary>
    /// Rewrites sFichier with one line per distinct IPP and NDA pair of sTable, sorted by IPP then
    /// NDA.
    /// </summary>
    private void ExportFixedWidthRecords(string sFichier, string sTable)
    {
      StreamWriter sw = null;
      OleDbConnection cnacc = null;
      OleDbCommand cmdacc = null;
      OleDbDataReader r = null;
      try
      {
        sw = new StreamWriter(sFichier + "_v.txt", false, Encoding.Default);

        QUATEVIA.API.PP.UTILS.BD.BDLib bdlib = new QUATEVIA.API.PP.UTILS.BD.BDLib(OTraitCur.sDataConnexion);
        cnacc = new OleDbConnection(OTraitCur.sDataConnexion);
        cmdacc = new OleDbCommand();
        cnacc.Open();
        cmdacc.Connection = cnacc;
        cmdacc.CommandText = @"SELECT DISTINCT ALL IPP, NDA FROM " + sTable + " ORDER BY IPP, NDA";
        r = cmdacc.ExecuteReader();
        while (r.Read())
        {
          // Each line is sFINESS, sPERIODE and sANNEE run together, then IPP padded right to 10
          // characters, then NDA. IPP "123" becomes "123" plus seven spaces. PadRight never
          // truncates, so a longer IPP pushes NDA further right.
          sw.WriteLine("{0}{1}{2}{3}{4}", sFINESS, sPERIODE, sANNEE, r["IPP"].ToString().PadRight(10, ' '), r["NDA"].ToString());
        }
        sw.Close();
        if (r != null) r.Close();

        // Runs only after every row is written, so a failure while reading leaves the old sFichier
        // in place.
        if (File.Exists(sFichier)) File.Delete(sFichier);
        Utilite.Util.Rename(sFichier + "_v.txt", sFichier);
      }
      catch (Exception ex)
      {
        throw new OException(ex.Message, ex.InnerException);
      }
      finally
      {
        if (sw != null)
        {
          sw.Close();
          sw.Dispose();
        }
        if (cmdacc != null) cmdacc.Dispose();
        if (cnacc != null) cnacc.Dispose();
        if (r != null) r.Dispose();
      }
    }//private void ExportFixedWidthRecords(...)

    /// <summary>
    /// Follows the same flow as ExportFixedWidthRecords, but with a different line layout.
    /// </summary>
    private void ExportDelimitedRecords(string fichint, string TabIn)
    {
      StreamWriter stOut = null;
      OleDbConnection cnacc = null;
      OleDbCommand cmdacc = null;
      OleDbDataReader r = null;
      try
      {
        stOut = new StreamWriter(fichint + "_v.txt", false, Encoding.Default);

        QUATEVIA.API.PP.UTILS.BD.BDLib bdlib = new QUATEVIA.API.PP.UTILS.BD.BDLib(OTraitCur.sDataConnexion);
        cnacc = new OleDbConnection(OTraitCur.sDataConnexion); ;
        cmdacc = new OleDbCommand();
        cnacc.Open();
        cmdacc.Connection = cnacc;

        cmdacc.CommandText = "SELECT DISTINCT ALL IPP, NDA FROM " + TabIn + " ORDER BY IPP, NDA";

        r = cmdacc.ExecuteReader();

        while (r.Read())
        {
          // Each line starts with the literal "20", then sFINESS, IPP padded right to 10, then
          // NDA. This layout has no period or year.
          stOut.WriteLine("20{0}{1}{2}", sFINESS, r["IPP"].ToString().PadRight(10, ' '), r["NDA"].ToString());
        }
        stOut.Close();
        if (r != null) r.Close();

        if (File.Exists(fichint)) File.Delete(fichint);
        Utilite.Util.Rename(fichint + "_v.txt", fichint);
      }
      catch (Exception ex)
      {
        throw new OException(ex.Message, ex.InnerException);
      }
      finally
      {
        if (stOut != null)
        {
          stOut.Close();
          stOut.Dispose();
        }
        if (cmdacc != null) cmdacc.Dispose();
        if (cnacc != null) cnacc.Dispose();
        if (r != null) r.Dispose();
      }
    }//private void ExportDelimitedRecords(...)

    /// <summary>
    /// Runs the external GENRSA routine on FicRss and FicRsf with fixed paths from OCnfCur, then
    /// turns its return code into an error or an archive copy.
    /// </summary>
    private void RunGenrsa(string FicRss, string FicRsf)
    {
      string sVersionLogiciel = OCnfCur.RenvoiVersionLogiciel();//Version du logiciel
      try
      {
        // The err and log paths passed here are the same files that RunTraitExport loads
        // afterwards.
        int iret = GENRSA1.AppelDllExternes.goGenrsa(FicRss,                                           //fichier à traiter
          OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\quatevia.mse",      //fichier msg
          OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\genrsa.err",    //fichier err
          OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\genrsa.log",    //fichier log
          1,
          OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\rel44Corig1.gnm",//fichier gnm
          OCnfCur.sDirApp + "\\GENERRESG\\genprog\\usr\\rel44Corig2.gnf",//fichier gnf
          OCnfCur.sDirTab + "\\",                                            //répertoire des tables de Genrsa
          OCnfCur.sDirWks + "\\GENRSA\\",
          2,
          sVersionLogiciel,
          FicRsf,
          OCnfCur.sDirWks + "\\listeUM_curfich.csv",
          OCnfCur.sDirWks + "\\listeUM_msupprim.csv",                  //fichier metasupprim  
          OCnfCur.sDirLog + "\\LOGLSTUM.txt",                           //Fichier de log 
          g_FicSejNonAutor                                                  //Fichier séjours non autorisés
        );//iret

        // Only codes 1, 2 and 6 count as failures. Any other value takes the default branch.
        switch (iret)
        {
          case 1://Problème ouverture d'un fichier
            throw new Exception("Problème ouverture d'un fichier");
          case 2://Problème syntaxique V1 V2 Au
            throw new Exception("Problème syntaxique V1 V2 Au");
          case 6://Séjours non autorisés
            throw new Exception("Les séjours ne sont pas autorisés");
          default:
            // On success, the work copy of listeUM_msupprim.csv is archived to OCnfCur.sDirSauvIn
            // as FINESS_ANNEE_PERIODE.CSV, replacing any earlier archive.
            File.Copy(OCnfCur.sDirWks + "\\listeUM_msupprim.csv", OCnfCur.sDirSauvIn + "\\" + sFINESS + "_" + sANNEE + "_" + sPERIODE + ".CSV", true);
            break;
        }//switch (iret)
      }
      catch (Exception ex)
      {
        // Mapped codes, exceptions from the call and copy failures all reach the caller as an
        // OException with this prefix.
        throw new OException("Erreur traitement GENRSA." + Environment.NewLine + ex.Message, ex.InnerException);
      }
    }//private void RunGenrsa(...) 

    /// <summary>
    /// Loads traFile into DOSSIER_UM, reports on it, loads the corrections built from requete,
    /// applies them, writes the table back over traFile and numbers its lines. The table is filled
    /// before it is reported on or updated, and exported only after the updates. fichint is used
    /// only by the report.
    /// </summary>
    private void ProcessTraitPipeline(string fichint, string traFile, string requete)
    {
      ImporterTRA(traFile, "DOSSIER_UM"); //on charge les données dans une table Access

      WriteTraitReport(fichint, traFile, "DOSSIER_UM");

      //on recupère les corrections 
      ImportKeyFileToTable(BuildRestitutionFile(requete), "Corrections");

      ApplyTraitUpdates("DOSSIER_UM", "Corrections");

      ExportTraitRows(traFile, "DOSSIER_UM");

      PrependLineNumbers(traFile);
    }//private void ProcessTraitPipeline(...)


    /// <summary>
    /// Writes every distinct row of TabIn to fichint_v.txt, then swaps that file in for fichint.
    /// </summary>
    private void ExportTraitRows(string fichint, string TabIn)
    {
      // The writer is opened before the try; the finally closes it when reading fails.
      StreamWriter stOut = new StreamWriter(fichint + "_v.txt", false, Encoding.Default);
      QUATEVIA.API.PP.UTILS.BD.BDLib bdlib = new QUATEVIA.API.PP.UTILS.BD.BDLib(OTraitCur.sDataConnexion);
      OleDbConnection cnacc = new OleDbConnection(OTraitCur.sDataConnexion);
      OleDbCommand cmdacc = new OleDbCommand();
      try
      {
        cnacc.Open();
        cmdacc.Connection = cnacc;

        cmdacc.CommandText = @"SELECT DISTINCT ALL * FROM " + TabIn;

        OleDbDataReader r = cmdacc.ExecuteReader();

        try
        {
          while (r.Read())
          {
            // Each line is "84", NDA padded right to 20, FINESS as stored, IPP padded right to 20,
            // RACINE padded left to 8 and LIBTYPE padded left to 6. RACINE "123" becomes five
            // spaces then "123". A missing column makes the indexer throw.
            stOut.WriteLine("84{0}{1}{2}{3}{4}",
              r["NDA"].ToString().PadRight(20, ' '),
              r["FINESS"].ToString(),
              r["IPP"].ToString().PadRight(20, ' '),
              r["RACINE"].ToString().PadLeft(8, ' '),
              r["LIBTYPE"].ToString().PadLeft(6, ' ')
              );
          }//while (r.Read())
        }
        catch (Exception ex)
        { throw ex; }
        finally
        { if (r != null) r.Close(); }

      }
      catch (Exception ex)
      {
        // A read or write failure leaves here, before the delete below, so fichint stays
        // untouched.
        throw new OException("Erreur exportation fichier de séjours non autorisés." + Environment.NewLine + ex.Message, ex.InnerException);
      }
      finally
      {
        if (cmdacc != null) cmdacc.Dispose();
        if (cnacc != null) cnacc.Dispose();
        stOut.Close();
      }

      stOut.Close();

      // Reached only when every row was written. The old file is removed and the side file takes
      // its name.
      if (File.Exists(fichint))
      {
        File.Delete(fichint);
      }//if (File.Exists(fichint))

      Utilite.Util.Rename(fichint + "_v.txt", fichint);
    }//private void ExportTraitRows(...)
    #endregion


    /// <summary>
    /// Returns whether NumericPattern matches laValeur; that pattern alone decides whether a
    /// partial match is enough. A null argument makes Regex.Match throw.
    /// </summary>
    public static bool IsNumeric(string laValeur)
    {
      Match m = NumericPattern.Match(laValeur);
      return m.Success;
    }//public static bool IsNumeric(string laValeur)

  }//public class EtapTrait
}//namespace ETAPESTT
