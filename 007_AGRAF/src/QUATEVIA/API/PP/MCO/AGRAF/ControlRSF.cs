using System;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.MCO.AGRAF
{
	/// <summary>
	/// Classe permettant de controler un fichier RSF
	/// </summary>
	public class ControlRSF
	{
		#region "VARIABLES MEMBRES"
		private string FicRSF;
		private string RepTav;
		private string OutDir;
		private string OutFile;
		private string RefDir;
		private string FmtDir;
		#endregion
		#region "PROPRIETES"
		public string ReferenceDir{get{return RefDir;} set{RefDir=value;}}
		public string FormatDescDir{get{return FmtDir;} set{FmtDir=value;}}
		public string FileToControl{get{return FicRSF;} set{FicRSF=value;}}
		public string TemporyDir{get{return RepTav;} set{RepTav=value;}}
		public string OutputDir{get{return OutDir;} set{OutDir=value;}}
		public string ResultFile{get{return OutFile;} set{OutFile=value;}}
		#endregion

		/// <summary>
		/// Constructeur
		/// </summary>
		public ControlRSF()
		{
			FicRSF = string.Empty;
			RepTav = string.Empty;
			OutDir = string.Empty;
			OutFile = string.Empty;
			RefDir = string.Empty;
			FmtDir = string.Empty;
		}

		/// <summary>
		/// Permet de séparer les différents type de RSF (A,B,C,H,I,M,P,L)
		/// </summary>
		private void SeparerRSF()
		{
			if(!File.Exists(this.FileToControl))
				throw new FileNotFoundException("Fichier de RSF introuvable",this.FileToControl);
			if(!Directory.Exists(this.TemporyDir))
				throw new DirectoryNotFoundException();
			if(!Directory.Exists(this.OutputDir))
				throw new DirectoryNotFoundException();			
			
			// This deletes every file in both folders, not just files this class created.
			this.NettoyerDossier(this.TemporyDir);
			this.NettoyerDossier(this.OutputDir);
			
			StreamReader srRSF = new StreamReader(this.FileToControl,Encoding.Default);
			// rsf.tmp holds only the 59-character header line at this stage. ReconstituerRSF later
			// appends every checked record to it, and that combined file is what gets sorted.
			StreamWriter swRSF = new StreamWriter(this.TemporyDir + @"\rsf.tmp",false,Encoding.Default);
			StreamWriter swRSFa = new StreamWriter(this.TemporyDir + @"\rsfa.tmp",false,Encoding.Default);
			StreamWriter swRSFb = new StreamWriter(this.TemporyDir + @"\rsfb.tmp",false,Encoding.Default);
			// The type files are named rsf plus the lowercase letter (C records go to rsfc.tmp).
			// ControlerRSF_X and RecupRSF_X build the same names from the type.
			StreamWriter swRSFc = new StreamWriter(this.TemporyDir + @"\rsfc.tmp",false,Encoding.Default);
			StreamWriter swRSFh = new StreamWriter(this.TemporyDir + @"\rsfh.tmp",false,Encoding.Default);
			StreamWriter swRSFi = new StreamWriter(this.TemporyDir + @"\rsfi.tmp",false,Encoding.Default);
			StreamWriter swRSFm = new StreamWriter(this.TemporyDir + @"\rsfm.tmp",false,Encoding.Default);
			StreamWriter swRSFp = new StreamWriter(this.TemporyDir + @"\rsfp.tmp",false,Encoding.Default);
			StreamWriter swRSFl = new StreamWriter(this.TemporyDir + @"\rsfl.tmp",false,Encoding.Default);
			StreamWriter swRSFInc = new StreamWriter(this.OutputDir + @"\rsfinconnu.log.txt",false,Encoding.Default);

			try
			{
				string Ligne = string.Empty;
				int CpLigne = 0;

				while((Ligne=srRSF.ReadLine())!=null)
				{
					CpLigne ++;
					//Contrôle du 1er enregistrement (1ère ligne)
					if(CpLigne==1 && Ligne.Length==59)
					{
						// Each record gets its 1-based line number, left-padded with zeros to 10
						// digits (line 7 becomes "0000000007"). The sort key and the Substring(10)
						// in CreerRSFFinal both depend on this exact width.
						swRSF.WriteLine("{0}{1}",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
						continue;
					}
					#region "Contrôle enregistrement suivant le 1er caractère"
					// An empty line has no type and goes to the unknown records below.
					switch(Ligne.Length>0 ? Ligne.Substring(0,1) : string.Empty)
					{
						case "A":
							swRSFa.WriteLine("{0}{1}",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
							break;
						case "B":
							swRSFb.WriteLine("{0}{1}",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
							break;
						case "C":
							swRSFc.WriteLine("{0}{1}",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
							break;
						case "H":
							swRSFh.WriteLine("{0}{1}",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
							break;
						case "I":
							swRSFi.WriteLine("{0}{1}",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
							break;
						case "M":
							swRSFm.WriteLine("{0}{1}",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
							break;
						case "P":
							swRSFp.WriteLine("{0}{1}",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
							break;
						case "L":
							swRSFl.WriteLine("{0}{1}",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
							break;
						default:
							// Unknown record types are logged with their line number and are never
							// checked or carried into the final file.
							swRSFInc.WriteLine("[{0}][{1}]",Convert.ToString(CpLigne).PadLeft(10,'0'),Ligne);
							break;
					}
					#endregion
				}
			}
			catch(Exception e)
			{
				throw new ControlRSFException("Séparation des RSF\r\n" + e.Message,e);
			}
			finally
			{
				swRSFInc.Close();
				swRSFl.Close();
				swRSFp.Close();
				swRSFm.Close();
				swRSFi.Close();
				swRSFh.Close();
				swRSFc.Close();
				swRSFb.Close();
				swRSFa.Close();
				swRSF.Close();
				srRSF.Close();
			}
		}

		/// <summary>
		/// Permet de controler les fichiers de RSF séparés 
		/// </summary>
		private void ControlerRSF()
		{
			//On supprime les anciens logs
			File.Delete(OutputDir + @"\verifrsf.log.txt");
			
			//Nouveau log final
			StreamWriter swLog = new StreamWriter(OutputDir + @"\verifrsf.log.txt",false,Encoding.Default);
			try
			{
				if(!Directory.Exists(this.ReferenceDir))
					throw new DirectoryNotFoundException("Dossier des références introuvable");
				if(!Directory.Exists(this.FormatDescDir))
					throw new DirectoryNotFoundException("Dossier de description des formats introuvable");

				swLog.WriteLine("********************************************************");
				swLog.WriteLine("                *** CONTROLE DES RSF ***");
				swLog.WriteLine("DATE DE TRAITEMENT : {0}",DateTime.Now);
				swLog.WriteLine("FICHIER TRAITE     : {0}",this.FileToControl);
				swLog.WriteLine("********************************************************");

				this.ControlerRSF_X("A",swLog);
				this.ControlerRSF_X("B",swLog);
				this.ControlerRSF_X("C",swLog);
				this.ControlerRSF_X("H",swLog);
				this.ControlerRSF_X("I",swLog);
				this.ControlerRSF_X("M",swLog);
				this.ControlerRSF_X("P",swLog);
				this.ControlerRSF_X("L",swLog);
			}
			catch(Exception e)
			{
				throw new ControlRSFException("Contrôle totalité des formats de RSF\r\n" + e.Message,e);
			}
			finally
			{
				if(swLog!=null)
					swLog.Close();
			}
		}

		/// <summary>
		/// Procedure permettant de controler les RSF d'un type donné
		/// </summary>
		/// <param name="TypeRSF">Type de RSF (A,B,C,H,I,M,P,L)</param>
		/// <param name="swLog"></param>
		private void ControlerRSF_X(string TypeRSF,StreamWriter swLog)
		{
			int nbTotal,nbExploit,nbErrNBlp,nbErrBlp=nbExploit=nbTotal=nbErrNBlp=0;
			string baseName = "rsf"+TypeRSF.ToLower();

			//On supprime les anciens logs
			File.Delete(OutputDir + @"\" + baseName + ".log.txt");
			// The stale annotated file is removed first so that output from an earlier run cannot
			// be merged.
			File.Delete(TemporyDir + @"\" + baseName + ".tt.tmp");
			
			CCtrlFmtFicSep objVerifFic = new CCtrlFmtFicSep(this.ReferenceDir,this.FormatDescDir);
			
			try
			{
				// ValidFic reads the per-type temporary file and writes the per-type log and the
				// annotated .tt.tmp file. That .tt.tmp file is the one RecupRSF_X reads back.
				objVerifFic.ValidFic(TypeRSF,TemporyDir + @"\" + baseName + ".tmp",OutputDir + @"\" + baseName + ".log.txt",TemporyDir + @"\" + baseName + ".tt.tmp",out nbTotal,out nbExploit,out nbErrBlp,out nbErrNBlp);

				// A type with no records gets no section in the log, which also avoids dividing by
				// zero.
				if(nbTotal>0)
				{
					swLog.WriteLine("----------------------- RSF-{0} -----------------------",TypeRSF.ToUpper());
					swLog.WriteLine("RSF TRAITES                             : {0}",nbTotal);
					// Each percentage is relative to the total for the type. For example, 150
					// usable out of 200 gives 75.
					swLog.WriteLine("RSF EXPLOITABLES                        : {0} ({1} %)",nbExploit,Math.Round((double)(nbExploit*100)/nbTotal,2));
					swLog.WriteLine("DONT :");
					// Records without errors are the usable ones minus those with non-blocking
					// errors.
					swLog.WriteLine("       - SANS ERREUR                    : {0} ({1} %)",(nbExploit-nbErrNBlp),Math.Round((double)((nbExploit-nbErrNBlp)*100)/nbTotal,2));
					swLog.WriteLine("       - ERREURS NON BLOQUANTES         : {0} ({1} %)",nbErrNBlp,Math.Round((double)(nbErrNBlp*100)/nbTotal,2));				
					// Blocking errors are reported separately from the usable count. All three
					// counts come straight from ValidFic.
					swLog.WriteLine("RSF NON EXPLOITABLES (FORMAT INCORRECT) : {0} ({1} %)",(nbErrBlp),Math.Round((double)(nbErrBlp*100)/nbTotal,2));
					swLog.WriteLine();
				}
			}
			catch(Exception e)
			{
				throw new ControlRSFException("Contrôle individuel des RSF\r\n" + e.Message,e);
			}
		}

		/// <summary>
		/// Fonction permettant de mettre en forme un fichier de RSF d'un type donnée
		/// </summary>
		/// <param name="TypeRSF">Type de RSF (A,B,C,H,I,M,P,L)</param>
		/// <param name="sw"></param>
		private void RecupRSF_X(string TypeRSF,StreamWriter sw)
		{
			string baseName = "rsf"+TypeRSF.ToLower();
			// The .tt.tmp file must exist for every type, because a missing one throws and stops
			// the rebuild.
			StreamReader srRSF = new StreamReader(TemporyDir + @"\" + baseName + ".tt.tmp",Encoding.Default);
			try
			{
				string Ligne = string.Empty;
				while((Ligne=srRSF.ReadLine())!=null)
					sw.WriteLine(Ligne);
			}
			catch(Exception e)
			{
				throw new ControlRSFException("Récupération des RSF\r\n" + e.Message,e);
			}
			finally
			{
				srRSF.Close();
			}
		}

		/// <summary>
		/// Procédure permettant de reconstituer les RSF avec leur code erreur (le cas échéant)
		/// </summary>
		private void ReconstituerRSF()
		{
			//Ouverture du fichier en ajout
			StreamWriter swRSF = new StreamWriter(this.TemporyDir + @"\rsf.tmp",true,Encoding.Default);

			try
			{
				// The append order of the types does not matter, because TrierRSF restores the
				// original line order afterwards.
				RecupRSF_X("A",swRSF);
				RecupRSF_X("B",swRSF);
				RecupRSF_X("C",swRSF);
				RecupRSF_X("H",swRSF);
				RecupRSF_X("I",swRSF);
				RecupRSF_X("M",swRSF);
				RecupRSF_X("P",swRSF);
				RecupRSF_X("L",swRSF);
			}
			catch(Exception e)
			{
				throw new ControlRSFException("Reconstitution des RSF\r\n" + e.Message,e);
			}
			finally
			{
				swRSF.Close();
			}
		}

		/// <summary>
		/// Procedure permettant de creer le fichier de paramètre du tri (rsf.ssp)
		/// </summary>
		private void CreerSSP()
		{
			//On supprime les anciens fichier
			File.Delete(this.TemporyDir + @"\rsf.tmp.srt");
			File.Delete(this.TemporyDir + @"\rsf.ssp");
		
			StreamWriter swSSP = new StreamWriter(this.TemporyDir + @"\rsf.ssp",false,Encoding.Default);
			try
			{
				swSSP.WriteLine("INPUTFILE(" + TemporyDir + @"\rsf.tmp)");
				swSSP.WriteLine("OUTPUTFILE(" + TemporyDir + @"\rsf.tmp.srt)");
				// Records are split on CR LF, which matches the line endings
				// StreamWriter.WriteLine produces here.
				swSSP.WriteLine("FILETYPE(DELIMITED," + '"' + "0x00" + '"'+" ," + '"' + "0x0D,0x0A" + '"' + ")");
				// The key is the first 10 characters, compared as text in ascending order. Because
				// of the zero padding, text order equals numeric line order, so line "0000000010"
				// sorts after "0000000009".
				swSSP.WriteLine("KEY(String,ASC,0,0,10)");

				swSSP.Close();
			}
			catch(Exception e)
			{
				throw new ControlRSFException("Création paramètre de tri\r\n" + e.Message,e);
			}
			finally
			{
				swSSP.Close();
			}
		}

		/// <summary>
		/// Procedure permettant de supprimer tous les fichiers d'un dossier
		/// </summary>
		/// <param name="Dossier">Dossier que l'on veut nettoyer</param>
		private void NettoyerDossier(string Dossier)
		{
			try
			{
				string[] tFile = Directory.GetFiles(Dossier);
				foreach(string s in tFile)
					File.Delete(s);
			}
			catch(Exception e)
			{
				throw new ControlRSFException("Nettoyage fichiers temporaires\r\n" + e.Message,e);
			}
		}	

		/// <summary>
		/// Procedure permettant de trier les RSF après reconstitution (le tri c'est le plus important... c'est obligatoire!!)
		/// </summary>
		private void TrierRSF()
		{
			try
			{
				CreerSSP();
				ulong NbToRead = 0;
				ulong NbToWrite = 0;
				CTrier objTri = new CTrier();
				objTri.LanceTri(this.TemporyDir + @"\rsf.ssp",out NbToRead,out NbToWrite);
				// A sort that reads no records is treated as a failure.
				if(NbToRead==0)
					throw new ControlRSFException("Fichier vide");
			}
			catch(Exception e)
			{
				throw new ControlRSFException("Tri des RSF\r\n" + e.Message,e);
			}
			finally
			{
				// The parameter file is removed whether the sort succeeded or not.
				File.Delete(this.TemporyDir + @"\rsf.ssp");
			}
		}

		/// <summary>
		/// Procedure permettant de constituer le fichier de RSF final suite au controle
		/// A partir du fichier trié
		/// </summary>
		private void CreerRSFFinal()
		{
			//On supprime l'ancien fichier de résultat
			File.Delete(this.ResultFile);
		
			//Fichier de resultat
			StreamWriter swRSF = new StreamWriter(this.ResultFile,false,Encoding.Default);
			StreamReader srRSF = new StreamReader(this.TemporyDir + @"\rsf.tmp.srt",Encoding.Default);

			try
			{
				string Ligne = string.Empty;
				while((Ligne=srRSF.ReadLine())!=null)
				{
					// Lines of 10 characters or fewer hold no record after the line-number prefix
					// and are dropped. Longer lines are written with the prefix removed.
					if(Ligne.Length>10)
						swRSF.WriteLine(Ligne.Substring(10));
				}
			}
			catch(Exception e)
			{
				throw new ControlRSFException("Constitution du fichier de RSF final\r\n" + e.Message,e);
			}
			finally
			{
				srRSF.Close();
				swRSF.Close();
			}
		}
		#region "PROCEDURE PUBLIQUE"
		/// <summary>
		/// Procedure permettant de controler le fichier RSF fournit en propriété
		/// </summary>
		public void VerifierRSF()
		{		
			// The steps must run in this order. Separation creates the type files, the check fills
			// the .tt.tmp files, the rebuild appends them to rsf.tmp, the sort produces
			// rsf.tmp.srt, and the final step reads that sorted file.
			try
			{
				//On separe les formats de RSF
				this.SeparerRSF();
				
				//On contrôle formats RSF
				this.ControlerRSF();

				//On recomposer les fichiers de RSF
				this.ReconstituerRSF();

				//On tri les fichier de RSF reconstitué
				this.TrierRSF();

				//On met en place le fichier de RSF final (sans le numéro de ligne)
				this.CreerRSFFinal();

				//Nettoyage des fichiers temporaires
				this.NettoyerDossier(this.TemporyDir);
			}
			catch(Exception e)
			{
				// Each step wraps its errors with its own step name, so the message lists the
				// chain of steps down to the one that failed.
				throw new ControlRSFException("Contrôle des RSF\r\n" + e.Message,e);
			}
		}
		#endregion
	}

	/// <summary>
	/// Classe permettant de gérer les exceptions du contrôle des RSF
	/// </summary>
	public class ControlRSFException : Exception
	{
		public ControlRSFException() : base() {}
		public ControlRSFException(string message) : base(message) {}
		public ControlRSFException(string message,Exception inner) : base(message,inner) {}
	}
}
