/*
 * Turns a positional input file into extract files and text reports for one finess, year and
 * month, in a full and a simple variant that share one pipeline. Each export clears its earlier
 * outputs in the output folder, converts the input through Any2ansi, rewrites one field of every
 * line with NormalizeInputFile, runs the native any2csvcpt conversion, imports the result through
 * AccesBD, and then runs a fixed series of string-table SQL statements before reading rows back
 * through OleDb. The usual failures come back as integer codes rather than exceptions. The static
 * connection string set by the constructor is shared by every export method and every instance.
 * PrepareReference and ImportUcdFile place a reference file in a working folder and can load it
 * into a named table.
 */
namespace PmsiExport
{
    using StringTable = global::StringTable.StringTable;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Data.OleDb;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Reflection.Emit;
    using System.Windows.Forms;
    using System.IO;

//
// Classe PmsiExporter
//
  internal class PmsiExporter
  {
  // membres privés
    private static string connectionString = null;

  // API

    [DllImport("any2csv", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    private static extern int any2csvcpt(string NFichier, string NSortie, string PSortie, string NFORMAT_TAB);

    [DllImport("any2csv", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    private static extern int any2csv(string NFichier, string NSortie, string PSortie, string NFORMAT_TAB);

 // constructeur
    public PmsiExporter(string sDataConnexion)
    {
      // connectionString is static, so each new PmsiExporter replaces the connection string for
      // every existing instance too. The exports and ImportUcdFile read it whenever they build
      // their AccesBD or OleDbConnection objects.
      connectionString = sDataConnexion;
    }

 // Suppression des anciens fichiers de sortie du rapport complet
    private static bool DeleteFullReportFiles(string pSortie)
    {
      // File.Delete does not throw for a missing file, so a first run in an empty folder still
      // returns true. False comes only from a delete that throws, and deletes done before that one
      // stay done. The names are the ANSI copy and its log, the file imported into the database,
      // and the text report of ExportFullReport.
      try{
          File.Delete(pSortie + StringTable.Get(90));
	  File.Delete(pSortie + StringTable.Get(120));
	  File.Delete(pSortie + StringTable.Get(158));
	  File.Delete(pSortie + StringTable.Get(186));
                     return true;
         }
         catch(Exception)
         {
                return false;
         }
    }

 // Suppression des anciens fichiers de sortie du rapport simple
    private static bool DeleteSimpleReportFiles(string pSortie)
    {
      // Same rule as DeleteFullReportFiles, applied to the names ExportSimpleReport uses: its ANSI
      // copy and log, the file it imports, and its report.
      try{
          File.Delete(pSortie + StringTable.Get(222));
	  File.Delete(pSortie + StringTable.Get(252));
	  File.Delete(pSortie + StringTable.Get(290));
	  File.Delete(pSortie + StringTable.Get(318));
                     return true;
         }
         catch(Exception)
         {
                return false;
         }
    }

 // fonction de Production de l'Import CGxA
    public int ExportFullReport(string finess, string year, string month, string INimport, string UCD, string rep_sortie)
    {
      // NbLu, NbIgnore and NbAnom are filled by reference by the ANSI conversion. NbUCD and
      // NbUCDSansTarif feed the totals at the top of the report.
      long NbLu=0, NbIgnore=0, NbAnom=0;
      long nbSection0 = 0;
      long nbSection1 = 0;
      long nbSection2 = 0;
      int NbUCD=0, NbUCDSansTarif=0;
      // Suppression anciens fichiers dans répertoire de sortie
      if (DeleteFullReportFiles(rep_sortie) == false)
         return 7;
      // A null INimport does not take this branch. It reaches File.Exists, which returns false for
      // null, so the method returns 1.
      if (INimport == string.Empty)
      {
	// These are the names of the two extract files written later. They are not in the deletion
	// list, so a file left by an earlier run keeps its content, and only a missing one is created
	// empty.
	EnsureFileExists(rep_sortie + StringTable.Get(354));
	EnsureFileExists(rep_sortie + StringTable.Get(396));
        return 0;
      }
      // API pour conversion fichier donnees d'entree en ansi
      QUATEVIA.API.PP.UTILS.Any2ansi any2ansiAPI = new QUATEVIA.API.PP.UTILS.Any2ansi();
      // Verif existence  fichier entree
      if (File.Exists(INimport) == false)
          return 1;
      // Verif existence  fichier UCD
      if (File.Exists(UCD) == false)
          return 2;
      // ficAnsi and ficAnsiLog reuse names that DeleteFullReportFiles has just cleared.
      // ficNormalise is not cleared there; it is overwritten when NormalizeInputFile opens it.
      string ficAnsi = rep_sortie + StringTable.Get(90);
      string ficAnsiLog = rep_sortie + StringTable.Get(120);
      string ficNormalise = rep_sortie + StringTable.Get(446);
      // Codes so far: 7 when old outputs cannot be deleted, 1 for a missing input file, 2 for a
      // missing UCD file, and 3 when this conversion returns anything but zero.
      if (any2ansiAPI.any2ansi(INimport, ficAnsi, ficAnsiLog, true,105,105,ref NbLu,ref NbIgnore,ref NbAnom) != 0)
          return 3;
      // When the ignored lines and anomalies counted by the conversion add up exactly to the lines
      // it read, the run stops with -1 before the database is touched.
      if (NbIgnore+NbAnom == NbLu)
	return -1;
      // Normalisation must run before the CSV conversion, because the conversion reads ficNormalise
      // rather than the raw ANSI file.
      NormalizeInputFile(ficAnsi, ficNormalise);

      // The native call reads the normalised file and writes into rep_sortie, and a nonzero result
      // gives code 4. The next step imports rep_sortie plus entry 158 from that same folder.
      if (any2csvcpt(ficNormalise, StringTable.Get(486), rep_sortie, UCD)!=0)
          return 4;
      QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(connectionString);
      // A false import result gives code 5. No output file has been opened yet at this point.
      if (!accBD.ImporterFichier(rep_sortie + StringTable.Get(158), StringTable.Get(512), 1)) // 1 pour pas blinder clé primaire
          return 5;
      // From here the action queries run in a fixed order, each against the table state the
      // earlier ones left, and their results are not checked. An exception from any of them
      // outside the later try blocks leaves the method instead of becoming a return code.
      accBD.doREQ_ACT(StringTable.Get(530));
      accBD.doREQ_ACT(StringTable.Get(578));
      accBD.doREQ_ACT(StringTable.Get(938));
      accBD.doREQ_ACT(StringTable.Get(1058));
      accBD.doREQ_ACT(StringTable.Get(1182));
      accBD.doREQ_ACT(StringTable.Get(1688));
      accBD.doREQ_ACT(StringTable.Get(1816));
      accBD.doREQ_ACT(StringTable.Get(1946));
      accBD.doREQ_ACT(StringTable.Get(2080));
	// This OleDbConnection is separate from AccesBD. At this stage it is opened only around each
	// scalar read and closed again straight after.
	OleDbConnection conn;
	conn = new OleDbConnection(connectionString);
	string sql = StringTable.Get(2212);
	conn.Open();
	OleDbCommand cmd = new OleDbCommand(sql, conn);
	// NbUCD is the first total in the report, and the third total is derived from it by
	// subtraction.
	NbUCD = Convert.ToInt32(cmd.ExecuteScalar());
	conn.Close();
      accBD.doREQ_ACT(StringTable.Get(2272));
    string req0 = StringTable.Get(2320);
    req0 += StringTable.Get(2580);
      accBD.doREQ_ACT(req0);
    // Doubling single quotes keeps finess inside the SQL literal; for example O'B becomes O''B. A
    // null finess is treated as empty.
    string sSql = (finess ?? string.Empty).Replace("'", "''");
    // Entry 2726 starts several composed statements here and below, each completed by different
    // string-table parts. The pieces are joined with no separator, so any spacing they need lives
    // inside the entries.
    req0 = StringTable.Get(2726);
    req0 += StringTable.Get(2970);
     // The escaped finess is placed between entry 3194 and entry 3228. Entry 3228 closes the value
     // in every statement that splices finess, in both exports.
     req0 += StringTable.Get(3194) + sSql + StringTable.Get(3228);
      accBD.doREQ_ACT(req0);
      accBD.doREQ_ACT(StringTable.Get(3234) + sSql + StringTable.Get(3228));
    req0 = StringTable.Get(2726);
    req0 += StringTable.Get(3320);
    req0 += StringTable.Get(3546);
      accBD.doREQ_ACT(req0);
      accBD.doREQ_ACT(StringTable.Get(3596));
      // Failures of these three statements are caught and ignored, so the run goes on either way.
      // No other statement in this series is guarded like this.
      try
      {
	  accBD.doREQ_ACT(StringTable.Get(3698));
	  accBD.doREQ_ACT(StringTable.Get(3744));
	  accBD.doREQ_ACT(StringTable.Get(3784));
      }
      catch
      {
      }
      accBD.doREQ_ACT(StringTable.Get(3832));
      accBD.doREQ_ACT(StringTable.Get(3946));
      accBD.doREQ_ACT(StringTable.Get(4174));
	accBD.doREQ_ACT(StringTable.Get(5022));
    req0 = StringTable.Get(2726);
    req0 += StringTable.Get(5712);
    req0 += StringTable.Get(5938);
      accBD.doREQ_ACT(req0);
      accBD.doREQ_ACT(StringTable.Get(6252));
      accBD.doREQ_ACT(StringTable.Get(6618));
	accBD.doREQ_ACT(StringTable.Get(6740));
	accBD.doREQ_ACT(StringTable.Get(6928));
	req0 = StringTable.Get(2726);
    req0 += StringTable.Get(7070);
	req0 += StringTable.Get(7296);
      accBD.doREQ_ACT(req0);
      // Requete d'ajout correcte de la borne basse :  
      req0 = Quatevia.Pmsi.Agraf.Utils.reqBorneBasseMed();
      // The lower-bound statement comes from Utils rather than the string table. It runs after the
      // composed statement above and before the upper-bound statements.
      accBD.doREQ_ACT(req0);
       
    req0 = StringTable.Get(2726);
    req0 += StringTable.Get(7704);
     // reqWhereBorneHaute receives entry 7930, month and year, and its text completes the
     // statement begun with entry 2726. Entry 7930 is also read as a column name when report rows
     // are written.
     req0 += Quatevia.Pmsi.Agraf.Utils.reqWhereBorneHaute(StringTable.Get(7930), month, year);
      accBD.doREQ_ACT(req0);
      // Both upper-bound statements receive month and year exactly as the caller passed them. Zero
      // padding is applied only when the extract lines are written.
      req0 = Quatevia.Pmsi.Agraf.Utils.reqBorneHaute(StringTable.Get(7948) ,StringTable.Get(7930), month, year);
      accBD.doREQ_ACT(req0);

      accBD.doREQ_ACT(StringTable.Get(7974));
	  accBD.doREQ_ACT(StringTable.Get(8018));
	  accBD.doREQ_ACT(StringTable.Get(8140));
	  accBD.doREQ_ACT(StringTable.Get(8312));
	  accBD.doREQ_ACT(StringTable.Get(8492));
	  accBD.doREQ_ACT(StringTable.Get(8626));
	req0 = StringTable.Get(2726);
	req0 += StringTable.Get(8764);
	req0 += StringTable.Get(8990);
	req0 += StringTable.Get(9188);
      accBD.doREQ_ACT(req0);

      accBD.doREQ_ACT(Quatevia.Pmsi.Agraf.Utils.reqDelExistenceCodesUCD());
	  accBD.doREQ_ACT(StringTable.Get(9494));
	  accBD.doREQ_ACT(StringTable.Get(9592));

	  accBD.doREQ_ACT(StringTable.Get(9640));

	  accBD.doREQ_ACT(StringTable.Get(10026));
      
      accBD.doREQ_ACT(StringTable.Get(11002));
      req0 = StringTable.Get(11140);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(11450);
      accBD.doREQ_ACT(req0);
       // This first count is overwritten further down after more updates have run, and the report
       // uses only the later value.
       sql = StringTable.Get(11632);
	conn.Open();
	cmd = new OleDbCommand(sql, conn);
	NbUCDSansTarif = Convert.ToInt32(cmd.ExecuteScalar());
	conn.Close();
      req0 = StringTable.Get(11700);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(11834);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(11966);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(12092);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(12218);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(12348);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(12474);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(12598);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(12738);
      accBD.doREQ_ACT(req0);
      req0 = StringTable.Get(12874);
      accBD.doREQ_ACT(req0);
      accBD.doREQ_ACT(StringTable.Get(12922));
    req0 = StringTable.Get(13308);
    req0 += StringTable.Get(13564);
    req0 += StringTable.Get(13830);
    req0 += StringTable.Get(14080);
      accBD.doREQ_ACT(req0);
	  req0 = StringTable.Get(14240);
	  accBD.doREQ_ACT(req0);
	req0 = StringTable.Get(14546);
	accBD.doREQ_ACT(req0);
	accBD.doREQ_ACT(StringTable.Get(14728));
	accBD.doREQ_ACT(StringTable.Get(14864));
	accBD.doREQ_ACT(StringTable.Get(14998));
	accBD.doREQ_ACT(StringTable.Get(15126));
	accBD.doREQ_ACT(StringTable.Get(15254));
	accBD.doREQ_ACT(StringTable.Get(15386));
	accBD.doREQ_ACT(StringTable.Get(15514));
      // écriture du fichier de sortie
      StreamWriter sw = new StreamWriter(rep_sortie + StringTable.Get(354), false, Encoding.Default);
      accBD.doREQ_ACT(StringTable.Get(15640));
      conn.Open();
	sql = StringTable.Get(11632);
	cmd = new OleDbCommand(sql, conn);
	NbUCDSansTarif = Convert.ToInt32(cmd.ExecuteScalar());
	conn.Close();
	// The section counts are read on one open connection. Each count decides further down whether
	// its section of the report is written at all.
	conn.Open();
	sql = StringTable.Get(15804);
	cmd = new OleDbCommand(sql, conn);
	nbSection0 = Convert.ToInt32(cmd.ExecuteScalar());
	
	sql = StringTable.Get(15914);
	cmd = new OleDbCommand(sql, conn);
	nbSection1 = Convert.ToInt32(cmd.ExecuteScalar());
	
	sql = StringTable.Get(16024);
	cmd = new OleDbCommand(sql, conn);
	nbSection2 = Convert.ToInt32(cmd.ExecuteScalar());
	
	int nbSection3 = 0;
	int nbSection4 = 0;

	sql = StringTable.Get(16134);
	cmd = new OleDbCommand(sql, conn);
	nbSection3 = Convert.ToInt32(cmd.ExecuteScalar());

	sql = StringTable.Get(16244);
	cmd = new OleDbCommand(sql, conn);
	nbSection4 = Convert.ToInt32(cmd.ExecuteScalar());

	int nbSection5 = 0;
	int nbSection6 = 0;

	sql = StringTable.Get(16354);
	cmd = new OleDbCommand(sql, conn);
	nbSection5 = Convert.ToInt32(cmd.ExecuteScalar());

	sql = StringTable.Get(16464);
	cmd = new OleDbCommand(sql, conn);
	nbSection6 = Convert.ToInt32(cmd.ExecuteScalar());
	conn.Close();
	sql = StringTable.Get(16838);
	// conn now refers to a new connection object, because the one used for the counts was closed
	// just before. This new one is the connection the finally block closes at the end.
	conn = new OleDbConnection(connectionString);
	cmd = new OleDbCommand(sql, conn);
	conn.Open();
	// This reader stays on the connection that is still open, and the second output file's query
	// below reuses that same connection.
	OleDbDataReader dr = cmd.ExecuteReader();
	int enr = 0;
	string sAnneeLue = string.Empty;
	string tmp1 = string.Empty;
	string tmp2 = string.Empty;
	// anneeLue starts at -1 and is reassigned from each row before use.
	int anneeLue = -1;
	while (dr.Read())
	{
		enr = enr + 1;
		// Capping at 9999 keeps the year within four digits once padded: 2023 gives "2023", 7
		// gives "0007" and 12345 gives "9999". Negative values take the other branch.
		anneeLue = System.Math.Min(9999, System.Convert.ToInt32(dr[StringTable.Get(17040)]));
		// Both branches read the two following columns the same way. Only the year text differs: a
		// negative year is replaced by a fixed string-table value.
		if (anneeLue >= 0)
		{
		  sAnneeLue = anneeLue.ToString().PadLeft(4,'0');
		  // PadLeft only lengthens, so "3" becomes "03" while a value of two or more characters is
		  // written as it is.
		  tmp1 = dr[StringTable.Get(17054)].ToString().PadLeft(2,'0');
		  tmp2 = dr[StringTable.Get(17066)].ToString();
		}
		else
		{
		  sAnneeLue = StringTable.Get(17080);
		  tmp1 = dr[StringTable.Get(17054)].ToString().PadLeft(2,'0');
		  tmp2 = dr[StringTable.Get(17066)].ToString();
		}
		// Each field is padded to a fixed width, with zeros for most columns and spaces, 13 wide,
		// for the column named by entry 17262. Padding never truncates, so an over-long value
		// shifts the fields after it. An empty value in the column named by entry 17318 is
		// replaced by entry 17340.
		sw.WriteLine(StringTable.Get(17092), finess, year.PadLeft(4,'0'), month.PadLeft(2,'0'), dr[StringTable.Get(17234)].ToString().PadLeft(10,'0'), dr[StringTable.Get(17248)].ToString().PadLeft(6,'0'), dr[StringTable.Get(17262)].ToString().PadLeft(13,' '), dr[StringTable.Get(17280)].ToString().PadLeft(10,'0'), dr[StringTable.Get(17300)].ToString().PadLeft(10,'0'), tmp1, tmp2, sAnneeLue, dr[StringTable.Get(17318)].ToString()==""?StringTable.Get(17340):dr[StringTable.Get(17318)].ToString(), dr[StringTable.Get(17346)].ToString().PadLeft(1,' '));
	}
	dr.Close();
	sw.Close();
      // Ouverture fichier pour aller avec fichier ucd
      StreamWriter sout = new StreamWriter(rep_sortie + StringTable.Get(396), false, Encoding.Default);
      accBD.doREQ_ACT(StringTable.Get(17370));
	sql = StringTable.Get(17526);
	cmd = new OleDbCommand(sql, conn);
	dr = cmd.ExecuteReader();
	enr = 0;
	sAnneeLue = string.Empty;
	tmp1 = string.Empty;
	tmp2 = string.Empty;
	anneeLue = -1;
	while (dr.Read())
	{
		enr = enr + 1;
		anneeLue = System.Math.Min(9999, System.Convert.ToInt32(dr[StringTable.Get(17040)]));
		if (anneeLue >= 0)
		{
		  sAnneeLue = anneeLue.ToString().PadLeft(4,'0');
		  tmp1 = dr[StringTable.Get(17054)].ToString().PadLeft(2,'0');
		  tmp2 = dr[StringTable.Get(17066)].ToString();
		}
		else
		{
		  sAnneeLue = StringTable.Get(17080);
		  tmp1 = dr[StringTable.Get(17054)].ToString().PadLeft(2,'0');
		  tmp2 = dr[StringTable.Get(17066)].ToString();
		}

		// Same layout as the first extract except for the format entry and the column named by
		// entry 17262, which is padded to 9 characters here instead of 13.
		sout.WriteLine(StringTable.Get(17714), finess, year.PadLeft(4,'0'), month.PadLeft(2,'0'), dr[StringTable.Get(17234)].ToString().PadLeft(10,'0'), dr[StringTable.Get(17248)].ToString().PadLeft(6,'0'), dr[StringTable.Get(17262)].ToString().PadLeft(9,' '), dr[StringTable.Get(17280)].ToString().PadLeft(10,'0'), dr[StringTable.Get(17300)].ToString().PadLeft(10,'0'), tmp1, tmp2, sAnneeLue, dr[StringTable.Get(17318)].ToString()==""?StringTable.Get(17340):dr[StringTable.Get(17318)].ToString(), dr[StringTable.Get(17346)].ToString().PadLeft(1,' '));
	}
	dr.Close();
	sout.Close();

      // From here, a failure in writing or in any report query returns code 6. The finally block
      // then closes the writers, the report, the reader, the command and the open connection.
      StreamWriter swRapport = new StreamWriter(rep_sortie + StringTable.Get(186), false, Encoding.Default);
      try
      {
	   // Entry 17856 is the separator line repeated around each heading, and entry 18548 is the
	   // line written just before each block of rows.
	   swRapport.WriteLine(StringTable.Get(17856));
	   swRapport.WriteLine(StringTable.Get(18022));
	   swRapport.WriteLine(StringTable.Get(17856));
	   swRapport.WriteLine(StringTable.Get(17856));
	   swRapport.WriteLine(StringTable.Get(18188) + NbUCD);
	   swRapport.WriteLine(StringTable.Get(18270) + NbUCDSansTarif);
	   // The third total is derived, not queried: with NbUCD at 120 and NbUCDSansTarif at 15 it
	   // prints 105.
	   swRapport.WriteLine(StringTable.Get(18326) + (NbUCD-NbUCDSansTarif));
	   swRapport.WriteLine(StringTable.Get(17856));
	   swRapport.WriteLine(StringTable.Get(17856));
	   swRapport.WriteLine(StringTable.Get(18382));
	   swRapport.WriteLine(StringTable.Get(17856));
	   swRapport.WriteLine(StringTable.Get(18548));
	// These statements run after the header is written and before the first listing. They are
	// inside the try, so a failure here gives code 6 with a partial report.
	accBD.doREQ_ACT(StringTable.Get(18698));
	accBD.doREQ_ACT(StringTable.Get(18808));
	accBD.doREQ_ACT(StringTable.Get(18926));
	accBD.doREQ_ACT(StringTable.Get(19030));
	accBD.doREQ_ACT(StringTable.Get(19146));
	accBD.doREQ_ACT(StringTable.Get(19258));
	accBD.doREQ_ACT(StringTable.Get(19366));
	accBD.doREQ_ACT(StringTable.Get(19474));
	accBD.doREQ_ACT(StringTable.Get(19578));
	accBD.doREQ_ACT(StringTable.Get(19686));
	// The first listing always runs, whatever the section counts; only the sections below depend
	// on their counts.
	cmd.CommandText = StringTable.Get(19802);
	dr = cmd.ExecuteReader();
         while(dr.Read())
           {
	     // Every listing in this report uses format entry 20142 with the same seven columns in the
	     // same order.
	     swRapport.WriteLine(StringTable.Get(20142), dr[StringTable.Get(20200)].ToString(),  dr[StringTable.Get(20216)].ToString(), dr[StringTable.Get(20238)].ToString(), dr[StringTable.Get(7930)].ToString(), dr[StringTable.Get(17262)].ToString(), dr[StringTable.Get(20258)].ToString(), dr[StringTable.Get(17300)].ToString());
           }
           // Sections are written only when their count is positive. Their order here puts
           // nbSection6 before nbSection3, nbSection4 and nbSection5, so reordering these blocks
           // changes the report layout.
           if(nbSection0 > 0)
           {
		swRapport.WriteLine("");
		swRapport.WriteLine(StringTable.Get(17856));
		swRapport.WriteLine(StringTable.Get(20274));
		swRapport.WriteLine(StringTable.Get(17856));
		swRapport.WriteLine(StringTable.Get(18548));
             // Each section closes whatever reader is still open before giving the command new
             // text. This also covers the first listing's reader when earlier sections were
             // skipped.
             dr.Close();
             cmd.CommandText = StringTable.Get(20440);
             dr = cmd.ExecuteReader();
	      while(dr.Read())
	      {
	     swRapport.WriteLine(StringTable.Get(20142), dr[StringTable.Get(20200)].ToString(),  dr[StringTable.Get(20216)].ToString(), dr[StringTable.Get(20238)].ToString(), dr[StringTable.Get(7930)].ToString(), dr[StringTable.Get(17262)].ToString(), dr[StringTable.Get(20258)].ToString(), dr[StringTable.Get(17300)].ToString());
	      }
             dr.Close();
	   }
           if(nbSection1 > 0)
           {
                  swRapport.WriteLine("");
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(20536));
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(18548));
             dr.Close();
             cmd.CommandText = StringTable.Get(20702);
             dr = cmd.ExecuteReader();
	      while(dr.Read())
	      {
	     swRapport.WriteLine(StringTable.Get(20142), dr[StringTable.Get(20200)].ToString(),  dr[StringTable.Get(20216)].ToString(), dr[StringTable.Get(20238)].ToString(), dr[StringTable.Get(7930)].ToString(), dr[StringTable.Get(17262)].ToString(), dr[StringTable.Get(20258)].ToString(), dr[StringTable.Get(17300)].ToString());
                  }
             dr.Close();
           }
           if(nbSection2 > 0)
           {
                  swRapport.WriteLine("");
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(20798));
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(18548));
             dr.Close();
             cmd.CommandText = StringTable.Get(20964);
             dr = cmd.ExecuteReader();
	      while(dr.Read())
	      {
	     swRapport.WriteLine(StringTable.Get(20142), dr[StringTable.Get(20200)].ToString(),  dr[StringTable.Get(20216)].ToString(), dr[StringTable.Get(20238)].ToString(), dr[StringTable.Get(7930)].ToString(), dr[StringTable.Get(17262)].ToString(), dr[StringTable.Get(20258)].ToString(), dr[StringTable.Get(17300)].ToString());
                  }
             dr.Close();
           }
           // This section has two title lines, entries 21060 and 21226, where the others have one.
           if(nbSection6 > 0)
           {
                  swRapport.WriteLine("");
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(21060));
                  swRapport.WriteLine(StringTable.Get(21226));
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(18548));
             dr.Close();
             cmd.CommandText = StringTable.Get(21392);
             dr = cmd.ExecuteReader();
	      while(dr.Read())
	      {
	     swRapport.WriteLine(StringTable.Get(20142), dr[StringTable.Get(20200)].ToString(),  dr[StringTable.Get(20216)].ToString(), dr[StringTable.Get(20238)].ToString(), dr[StringTable.Get(7930)].ToString(), dr[StringTable.Get(17262)].ToString(), dr[StringTable.Get(20258)].ToString(), dr[StringTable.Get(17300)].ToString());
	      }
             dr.Close();
	   }
           if(nbSection3 > 0)
           {
                  swRapport.WriteLine("");
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(21744));
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(18548));
             dr.Close();
             cmd.CommandText = StringTable.Get(21910);
             dr = cmd.ExecuteReader();
	      while(dr.Read())
	      {
	     swRapport.WriteLine(StringTable.Get(20142), dr[StringTable.Get(20200)].ToString(),  dr[StringTable.Get(20216)].ToString(), dr[StringTable.Get(20238)].ToString(), dr[StringTable.Get(7930)].ToString(), dr[StringTable.Get(17262)].ToString(), dr[StringTable.Get(20258)].ToString(), dr[StringTable.Get(17300)].ToString());
                  }
             dr.Close();
           }
           if(nbSection4 > 0)
           {
                  swRapport.WriteLine("");
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(22006));
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(18548));
             dr.Close();
             cmd.CommandText = StringTable.Get(22172);
             dr = cmd.ExecuteReader();
	      while(dr.Read())
	      {
	     swRapport.WriteLine(StringTable.Get(20142), dr[StringTable.Get(20200)].ToString(),  dr[StringTable.Get(20216)].ToString(), dr[StringTable.Get(20238)].ToString(), dr[StringTable.Get(7930)].ToString(), dr[StringTable.Get(17262)].ToString(), dr[StringTable.Get(20258)].ToString(), dr[StringTable.Get(17300)].ToString());
                  }
             dr.Close();
           }
           if(nbSection5 > 0)
           {
                  swRapport.WriteLine("");
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(22268));
                  swRapport.WriteLine(StringTable.Get(17856));
                  swRapport.WriteLine(StringTable.Get(18548));
             dr.Close();
             cmd.CommandText = StringTable.Get(22434);
             dr = cmd.ExecuteReader();
	      while(dr.Read())
	      {
	     swRapport.WriteLine(StringTable.Get(20142), dr[StringTable.Get(20200)].ToString(),  dr[StringTable.Get(20216)].ToString(), dr[StringTable.Get(20238)].ToString(), dr[StringTable.Get(7930)].ToString(), dr[StringTable.Get(17262)].ToString(), dr[StringTable.Get(20258)].ToString(), dr[StringTable.Get(17300)].ToString());
	      }
	   }

	   // The last section's reader is still open here; it is closed in the finally block.
	   swRapport.Close();
      }
      catch
      {
	  // fermer fichier de sortie
	  swRapport.Close();
	  // Code 6 is returned after the finally block has run. Both extract files are complete by
	  // then; only the report may be partial.
	  return 6;
      }
      finally
      {
	     if (sw != null)
		sw.Close();
	    if (sout != null)
		sout.Close();
	    if (swRapport != null)
		swRapport.Close();
	    if (dr != null)
		dr.Close();
	    if (cmd != null)
	        cmd.Dispose();
	    if (conn != null && conn.State == System.Data.ConnectionState.Open)
		conn.Close();

      }
      // Code 0 means both extract files and the report were written.
      return 0;
  }
 
 // fonction de Production de l'Import CGxD
  public int ExportSimpleReport(string finess, string year, string month, string INimport, string UCD, string rep_sortie)
  {
      // Follows ExportFullReport up to the database import, with its own names and conversion
      // arguments. It then runs a shorter statement series, writes one extract file and writes a
      // report with a single listing.
      long NbLu=0, NbIgnore=0, NbAnom=0;
      // Suppression anciens fichiers dans répertoire de sortie
      if (DeleteSimpleReportFiles(rep_sortie) == false)
         return 7;
      // Only one extract file is ensured here. As in the full export, that file is not in the
      // deletion list, so an existing one keeps its content.
      if (INimport == string.Empty)
      {
	EnsureFileExists(rep_sortie + StringTable.Get(22962));
        return 0;
      }
      // API pour conversion fichier donnees d'entree en ansi
      QUATEVIA.API.PP.UTILS.Any2ansi any2ansiAPI = new QUATEVIA.API.PP.UTILS.Any2ansi();
      // Verif existence  fichier entree
      if (File.Exists(INimport) == false)
          return 1;
      // Verif existence  fichier UCD
      if (File.Exists(UCD) == false)
          return 2;
      string ficAnsi = rep_sortie + StringTable.Get(222);
      string ficAnsiLog = rep_sortie + StringTable.Get(252);
      string ficNormalise = rep_sortie + StringTable.Get(22998);
      if (any2ansiAPI.any2ansi(INimport, ficAnsi, ficAnsiLog, true,92,92,ref NbLu,ref NbIgnore,ref NbAnom) != 0)
          return 3;
      // The same all-rejected rule as the full export returns -1 before the database is touched.
      if (NbIgnore+NbAnom == NbLu)
	return -1;
      // Normalisation again runs before the native conversion, which is given the normalised file
      // rather than the ANSI copy.
      NormalizeInputFile(ficAnsi, ficNormalise);
      if (any2csvcpt(ficNormalise, StringTable.Get(23038), rep_sortie, UCD)!=0)
          return 4;
      QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(connectionString);
      // The codes match ExportFullReport and are checked in the same order: 7, then 0 for empty
      // input, 1, 2, 3, -1, 4 and 5.
      if (!accBD.ImporterFichier(rep_sortie + StringTable.Get(290), StringTable.Get(23064), 1)) // 1 pour pas blinder clé primaire
          return 5;
      // These statements run in order, with no result checks and outside any try block, so an
      // exception from one leaves the method.
      accBD.doREQ_ACT(StringTable.Get(23082));
      accBD.doREQ_ACT(StringTable.Get(23130));
	accBD.doREQ_ACT(StringTable.Get(23348));
	accBD.doREQ_ACT(StringTable.Get(23438));
	accBD.doREQ_ACT(StringTable.Get(23612));
	accBD.doREQ_ACT(StringTable.Get(23740));
	accBD.doREQ_ACT(StringTable.Get(23868));
	// The quote escaping matches the full report, so single quotes in finess are doubled here too.
	string sSql = (finess ?? string.Empty).Replace("'", "''");
	accBD.doREQ_ACT(StringTable.Get(24000) + sSql + StringTable.Get(3228));
      accBD.doREQ_ACT(StringTable.Get(24086));
	accBD.doREQ_ACT(StringTable.Get(24184));
      // écriture du fichier de sortie
      StreamWriter sw = new StreamWriter(rep_sortie + StringTable.Get(22962), false, Encoding.Default);
	string sql = StringTable.Get(24600);
	OleDbConnection conn=new OleDbConnection(connectionString);
	OleDbCommand cmd=new OleDbCommand(sql, conn);
	conn.Open();
	OleDbDataReader dr = cmd.ExecuteReader();
	int enr = 0;
      while(dr.Read())
      {
	         enr = enr + 1;
		 // Each line has five fields: finess as given, year padded to four zeros ("23" gives
		 // "0023"), month padded to two ("3" gives "03"), a value padded to 10 zeros, and a value
		 // padded to 15 with spaces.
		 sw.WriteLine(StringTable.Get(24924), finess, year.PadLeft(4,'0'), month.PadLeft(2,'0'), dr[StringTable.Get(24962)].ToString().PadLeft(10,'0'),dr[StringTable.Get(24976)].ToString().PadLeft(15,' '));
      }
	dr.Close();
	sw.Close();
      StreamWriter swRapport = new StreamWriter(rep_sortie + StringTable.Get(318), false, Encoding.Default);
      try
      {
	   swRapport.WriteLine(StringTable.Get(24988));
	   swRapport.WriteLine(StringTable.Get(25128));
	   swRapport.WriteLine(StringTable.Get(24988));
	   swRapport.WriteLine(StringTable.Get(25262));
	// These statements run after the report header and before the single listing. A failure here
	// or in the listing returns code 6.
	accBD.doREQ_ACT(StringTable.Get(25366));
	accBD.doREQ_ACT(StringTable.Get(25478));
	accBD.doREQ_ACT(StringTable.Get(25598));
	accBD.doREQ_ACT(StringTable.Get(25702));
	accBD.doREQ_ACT(StringTable.Get(25818));
	accBD.doREQ_ACT(StringTable.Get(25930));
	cmd.CommandText = StringTable.Get(26026);
	dr = cmd.ExecuteReader();
	   while(dr.Read())
	   {
		 swRapport.WriteLine(StringTable.Get(26448), dr[StringTable.Get(26490)].ToString(), dr[StringTable.Get(20200)].ToString(), dr[StringTable.Get(20216)].ToString(), dr[StringTable.Get(20238)].ToString(), dr[StringTable.Get(24976)].ToString());
	   }
	   swRapport.WriteLine("");
	   swRapport.Close();
	   // Returning 0 from inside the try still runs the finally block, which closes the report,
	   // reader, command and connection.
	   return 0;
      }
      catch
      {
	  // fermer fichier de sortie
	  swRapport.Close();
	  return 6;
      }
      finally
      {
	    if (swRapport != null)
		swRapport.Close();
	    if (dr != null)
		dr.Close();
	    if (cmd != null)
	        cmd.Dispose();
	    if (conn != null && conn.State == System.Data.ConnectionState.Open)
		conn.Close();
      }
}

    // Méthode pour créer un fichier Vide
    public static void EnsureFileExists(string fileName)
    {
	// An existing file is left untouched, content included. Otherwise an empty file is created and
	// closed at once.
	if (File.Exists(fileName) == false)
	{
          StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
	  sw.Flush();
	  sw.Close();
	}
    }
    // fonction de Production pour le fichier UCD
    public void PrepareReference(string sRepTravail, string sReference, string sTable)
    {
      // The reference file is laid in the working folder beside the files the conversion reads,
      // replacing a copy left there; when a table is named it is loaded into it as the UCD file
      // is.
      if (sTable == string.Empty)
      {
        // The copy overwrites a file of the same name. The target is the working folder plus entry
        // 26506 plus the reference file's own name.
        File.Copy(sReference, sRepTravail + StringTable.Get(26506) + new FileInfo(sReference).Name, true);
      }
      else
      {
        // A null sTable also lands here, since only string.Empty takes the copy branch. The table
        // name is passed on unchanged.
        ImportUcdFile(sRepTravail, sReference, sTable);
      }
    }

    /// <summary>
    /// Copies the UCD file into the working folder and writes a companion file whose first line
    /// carries the copied file's name. It then imports the copy into sTable with the same third
    /// argument the exports use. Any failure, including a failed import, is rethrown wrapped in a
    /// string-table message.
    /// </summary>
    public void ImportUcdFile(string sRepTravail, string UCD, string sTable)
    {
	StreamWriter sw=null;
	try
	{
          QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(connectionString);
          System.IO.FileInfo fileInfoUCD = new System.IO.FileInfo(UCD);
	  // Unlike the copy in PrepareReference, this one does not overwrite, so a file of the same
	  // name already in the working folder makes the method throw.
	  File.Copy(UCD, sRepTravail + StringTable.Get(26506) +  fileInfoUCD.Name);
	  // The companion file at entry 26512 is written and closed before the import starts. The
	  // finally block covers a write that throws before that close.
	  sw = new StreamWriter(sRepTravail + StringTable.Get(26512), false, Encoding.Default);
	  sw.WriteLine(StringTable.Get(26538) + fileInfoUCD.Name + StringTable.Get(26544));
	  sw.WriteLine(StringTable.Get(26550));
	  sw.WriteLine(StringTable.Get(26592));
	  sw.WriteLine(StringTable.Get(26634));
	  sw.WriteLine(StringTable.Get(26666));
	  sw.WriteLine(StringTable.Get(26704));
	  sw.WriteLine(StringTable.Get(26762));
	  sw.WriteLine(StringTable.Get(26822));
	  sw.WriteLine(StringTable.Get(26880));
	  sw.WriteLine(StringTable.Get(26924));
	  sw.WriteLine(StringTable.Get(26968));
	  sw.WriteLine(StringTable.Get(27012));
	  sw.WriteLine(StringTable.Get(27056));
	  sw.WriteLine(StringTable.Get(27100));
	  sw.WriteLine(StringTable.Get(27144));
	  sw.WriteLine(StringTable.Get(27190));
	  sw.WriteLine(StringTable.Get(27236));
	  sw.WriteLine(StringTable.Get(27282));
	  sw.WriteLine(StringTable.Get(27330));
	  sw.WriteLine(StringTable.Get(27378));
	  sw.Close();
	  // A false import result becomes an exception naming the copied file's path, and the catch
	  // below then wraps it once more.
	  if (accBD.ImporterFichier(sRepTravail + StringTable.Get(26506) + fileInfoUCD.Name, sTable, 1) == false) // 1 pour pas blinder
	  {
		  throw new Exception(StringTable.Get(27426) + sRepTravail + StringTable.Get(26506) + fileInfoUCD.Name + StringTable.Get(27540));
 	  }
	}
	catch (Exception _e)
	{
		// The original exception is kept as InnerException, so the path message from a failed
		// import sits one level down.
		throw new Exception(StringTable.Get(27546), _e);
	}
	finally
	{
	    if (sw != null)
		sw.Close();
	}
    }

    // fonction d'uniformisation des fichiers en entrée
    private void NormalizeInputFile(string pIn, string pOut)
    {
	StreamReader sr = null;
	StreamWriter sw = null;
	string ligne = string.Empty;
	string noAdminSej;
	int NbUCD = 0;
	try
	{
	  sr = new StreamReader(pIn, Encoding.Default);
	  sw = new StreamWriter(pOut, false, Encoding.Default);
	  // Every input line gives exactly one output line, in the same order, and an empty input
	  // gives an empty output file.
	  while ((ligne = sr.ReadLine()) != null)
	  {
	  NbUCD = NbUCD + 1;
	  // Characters 11 to 30 hold the stay's administrative number, 20 characters. It is trimmed,
	  // uppercased and padded back to 20, so the line length does not change; for example, "  ab"
	  // followed by spaces becomes "AB" plus 18 spaces. A line shorter than 31 characters throws, and the error is reported
	  // with the input path.
	  noAdminSej = ligne.Substring(Quatevia.Pmsi.Agraf.Constants.Positions.noAdminSej,Quatevia.Pmsi.Agraf.Constants.Tailles.noAdminSej).Trim().ToUpper().PadRight(Quatevia.Pmsi.Agraf.Constants.Tailles.noAdminSej,' ');
	  // Uppercasing the whole line already covers the field. Removing and reinserting it adds only
	  // the move of leading blanks to the field's end, at the same width.
	  ligne = ligne.ToUpper();
	  ligne = ligne.Remove(Quatevia.Pmsi.Agraf.Constants.Positions.noAdminSej,Quatevia.Pmsi.Agraf.Constants.Tailles.noAdminSej);
	  ligne = ligne.Insert(Quatevia.Pmsi.Agraf.Constants.Positions.noAdminSej,noAdminSej);
	  sw.WriteLine(ligne);
	  }
	}
	catch(Exception _e)
	{
		// Any failure is rethrown with the input path appended to a string-table message. The
		// output file keeps the lines written before the failure.
		throw new Exception(StringTable.Get(27640) + pIn , _e);
	}
	finally
	{
	    if (sr != null)
		sr.Close();
	    // Closing the writer here flushes the lines already written, both on success and after an
	    // error.
	    if (sw != null)
		sw.Close();
	}
  }
}
}
