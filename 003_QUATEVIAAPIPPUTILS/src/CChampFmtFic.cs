using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace QUATEVIA.API.PP.UTILS
{
    /// <summary>
    /// Caractéristiques d'un champ d'une ligne de fichier de données
    /// </summary>
	public class CChampFmtFic
	{
        /// <summary>
        /// Nom du champ
        /// </summary>
		public string NomChamp
		{
			get
			{
				return sNomChamp;
			}
			set
			{
				sNomChamp = value;
			}
		}

        /// <summary>
        /// Taille du champ
        /// </summary>
		public int Taille
		{
			get
			{
				return iTaille;
			}
			set
			{
				iTaille = value;
			}
		}

        /// <summary>
        /// Type du de contrôle : natif,regex,ref
        /// </summary>
		public string TypeCtl
		{
			get
			{
				return sTypeCtl;
			}
			set
			{
				sTypeCtl = value;
			}
		}

        /// <summary>
        /// Référence du contrôle (code du type de contrôle : natif,regex ou ref)
        /// </summary>
		public string RefCtl
		{
			get
			{
				return sRefCtl;
			}
			set
			{
				sRefCtl = value;
			}
		}

        /// <summary>
        /// nombre de caractères utilisé lors du contrôle (-1 si champ complet)
        /// </summary>
		public int TailleRefCtl
		{
			get
			{
				return iTailleRefCtl;
			}
			set
			{
				iTailleRefCtl = value;
			}
		}

        /// <summary>
        /// Type de cadrage (exact|gauche|droite)
        /// </summary>
		public string Cadrage
		{
			get
			{
				return sCadrage;
			}
			set
			{
				sCadrage = value;
			}
		}

        /// <summary>
        /// Le champ peut-il être vide.
        /// </summary>
		public bool Optionnel
		{
			get
			{
				return optionnel;
			}
			set
			{
				optionnel = value;
			}
		}

        /// <summary>
        /// Message d'erreur suite au contrôle de champ 
        /// </summary>
		public string ErrMessage
		{
			get
			{
				return errmess;
			}
			set
			{
				errmess = value;
			}
		}

		private string sNomChamp="";
		private string sTypeCtl="";
		private string sRefCtl="";
		private string sCadrage="";
		private int iTaille;
		private int iTailleRefCtl;
		private bool optionnel;
		public string errmess;
		
        /// <summary>
        ///  constructeur de classe
        /// </summary>
		public CChampFmtFic()
		{
		}
	}
    /// <summary>
    /// Caractéristiques d'un fichier de données dont les champs sont de taille fixe (formaté).
    /// </summary>
	public class CCtrlFmtFicSep
	{
        /// <summary>
        /// Libellé de la classe du formatage
        /// </summary>
		public string Libelle
		{
			get
			{
				return sLibelle;
			}
			set
			{
				sLibelle = value;
			}
		}

        /// <summary>
        /// Code du formatage
        /// </summary>
		public string CodeFmt
		{
			get
			{
				return sCodeFmt;
			}
			set
			{
				sCodeFmt = value;
			}
		}

		private string sLibelle="";
		private string sCodeFmt="";
		private int iTailleEnr;
		private ArrayList aFmtFic;
        /// <summary>
        /// taille de l'enregistrement
        /// </summary>
		public int TailleEnr
		{
			get
			{
				return iTailleEnr;
			}
			set
			{
				iTailleEnr = value;
			}
		}
        /// <summary>
        /// Accesseur sur l'objet CChampFmtFic en position i
        /// </summary>
        /// <param name="i">Positon</param>
        /// <returns></returns>
		public CChampFmtFic this[int i] 
		{
			get 
			{
				return(CChampFmtFic)aFmtFic[i];
			}
			set 
			{
				aFmtFic[i] =  value;
			}
		}
        private string sMsgErr="";
        /// <summary>
        /// Message d'erreur suite au formatage
        /// </summary>
		public string MsgErr
		{
			get
			{
				return sMsgErr;
			}
			set
			{
				sMsgErr = value;
			}
		}
        private string sResFmt="";
        /// <summary>
        /// Enregistrement résultat du formatage
        /// </summary>
		public string ResFmt
		{
			get
			{
				return sResFmt;
			}
			set
			{
				sResFmt = value;
			}
		}
        /// <summary>
        /// constructeur de classe (ne pas utiliser)
        /// </summary>
		public CCtrlFmtFicSep()
		{
		}
        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="sFicFmt">Fichier de formatage contenant les caractéristiques des enregistrements.</param>
		public CCtrlFmtFicSep(string sFicFmt)
		{
			aFmtFic = new ArrayList();
			if (new FileInfo(sFicFmt).Exists)
			{
				StreamReader sr = new StreamReader(sFicFmt,Encoding.Default);
				XmlTextReader r = new XmlTextReader(sr);
				// No external resolver, so DTDs and entities in the format file are not fetched.
				r.XmlResolver = null;
				if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "format"))
				{
					Libelle = r.GetAttribute("libelle");
					CodeFmt = r.GetAttribute("code");
				
					// Fields are read in document order, and that order defines the record layout.
					// A champ is added only when taille, typectl, refctl and cadrage follow in
					// that exact order. Otherwise it is skipped, while its taille may already have
					// been added to TailleEnr.
					while (!r.EOF)
					{
						if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "champ"))
						{
							CChampFmtFic champ = new CChampFmtFic();
							champ.NomChamp = r.GetAttribute("libelle");
							r.Read();
							if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "taille"))
							{
								champ.Taille = Convert.ToInt32(r.ReadElementString());
								this.TailleEnr += champ.Taille;
								r.MoveToContent();
								if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "typectl"))
								{
									string sv = r.GetAttribute("optionnel");
									if (sv != null)
									{
										// Only "true", ignoring case and whitespace, makes the
										// field optional. Any other value or a missing attribute
										// makes it mandatory.
										champ.Optionnel = sv.Trim().ToLower() == "true"? true:false;
									}
									else
									{
										champ.Optionnel = false;
									}
									champ.TypeCtl = r.ReadElementString();
									r.MoveToContent();
									if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "refctl"))
									{
										string sa = r.GetAttribute("taillectl");
										if (sa != null)
										{
											champ.TailleRefCtl = Convert.ToInt32(sa);
										}
										else
										{
											// -1 means the whole value is looked up in the
											// reference file.
											champ.TailleRefCtl = -1;
										}
										champ.RefCtl = r.ReadElementString();
										r.MoveToContent();
										if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "cadrage"))
										{
											champ.Cadrage = r.ReadElementString();
											aFmtFic.Add(champ);
										}
										else
										{
											r.Read();
										}
									}
									else
									{
										r.Read();
									}
								}
								else
								{
									r.Read();
								}
							}
							else
							{
								r.Read();
							}
						}
						else
						{
							r.Read();
						}
					}
				}
				else
				{
					r.Read();
				}
				r.Close();
				sr.Close();
			}
			else
			{
				// An absent format file fails at construction rather than at validation time.
				throw new FileNotFoundException("Fichier de format [" + sFicFmt + "] introuvable.");
			}
		}
        /// <summary>
        /// contrôle un enregistrement en reformatant le contenu du champ, teste les dates du type DDMMAAAA (compare les dates
        /// saisies avec la date début de la période de travail (dDateDebRef) ET la date de fin (dDateFinRef). Positionne les variables ErrMessage s'il existe une erreur,
        /// MsgErr si le champ est dans une référence et ResFmt contient le champ corrigé.
        /// </summary>
        /// <param name="sEnrFic">Champf à vérifier</param>
        /// <param name="dDateDebRef">Date prise comme reférence de début</param>
        /// <param name="dDateFinRef">Date prise comme référence de fin</param>
        /// <param name="sRepBaseRef">Répertoire où est stockée la base de référence des contrôles</param>
        /// <returns></returns>
		public bool ValidFmtEnr(string sEnrFic,string dDateDebRef,string dDateFinRef,string sRepBaseRef)
		{
			int dep = 0;
			int i = 0;
			bool cool = true;
			StringBuilder sb = new StringBuilder("");
			StringBuilder sbRes = new StringBuilder("");
			// The record length must equal the sum of all field widths, otherwise no field is
			// checked. MsgErr is appended to and never cleared here, so messages carry over
			// between calls unless the caller resets it.
			if (sEnrFic.Length != this.TailleEnr)
			{
				MsgErr += "[Format " + this.CodeFmt +" ("  + this.Libelle + ")]" + 
					 "->Taille enregistrement incorrecte(" + sEnrFic.Length + " trouvée, " + 
					this.TailleEnr + " attendue).\n";
				return false;
			}
			// Fields are cut consecutively. With widths 3 and 8, field 0 is [0,3) and field 1 is
			// [3,11). The loop stops at the first blocking failure, and a failing optional field
			// still lets CtlChamp return true.
			while ( (i < aFmtFic.Count) && (cool))
			{
				sb.Append(sEnrFic.Substring(dep,this[i].Taille));
				dep += this[i].Taille;
				cool = cool && CtlChamp(sb.ToString(),this[i],sRepBaseRef);
				// ResFmt holds the single reformatted field that CtlChamp just produced, and it is
				// overwritten below with the whole record.
				if (cool) sbRes.Append(this.ResFmt);
				if (this[i].ErrMessage.Trim() != string.Empty)
				{
					MsgErr += "[Format : "  + this.CodeFmt + " ("  + this.Libelle + ")]" + 
								"[Champs : "  + this[i].NomChamp + "]->" +
								    this[i].ErrMessage + "\n";
				}
				i ++;
				sb.Remove(0,sb.Length);
			}
			ResFmt = sbRes.ToString();
			sbRes.Remove(0,sbRes.Length);
			// Period dates are checked only on the reformatted record. TestBornesDates reads
			// fields 2 and 3, so the format must define at least four fields with those two in
			// DDMMYYYY form.
			if (cool)
				{
					cool = this.TestBornesDates(ResFmt,dDateDebRef,dDateFinRef);
				}

			return cool;
		}
        /// <summary>
        /// contrôle un enregistrement en reformatant le contenu du champ 
        /// </summary>
        /// <param name="sEnrFic">Champ à vérifier</param>
        /// <param name="sRepBaseRef">Répertoire où est stockée la base de référence des contrôles</param>
        /// <returns></returns>
		public bool ValidFmtEnr(string sEnrFic, string sRepBaseRef)
		{
			int dep = 0;
			int i = 0;
			bool cool = true;
			StringBuilder sb = new StringBuilder("");
			StringBuilder sbRes = new StringBuilder("");
			if (sEnrFic.Length != this.TailleEnr)
			{
				MsgErr += "[Format " + this.CodeFmt +" ("  + this.Libelle + ")]" + 
					"->Taille enregistrement incorrecte(" + sEnrFic.Length + " trouvée, " + 
					this.TailleEnr + " attendue).\n";
				return false;
			}
			while ( (i < aFmtFic.Count) && (cool))
			{
				sb.Append(sEnrFic.Substring(dep,this[i].Taille));
				dep += this[i].Taille;
				cool = cool && CtlChamp(sb.ToString(),this[i],sRepBaseRef);
				if (cool) sbRes.Append(this.ResFmt);
				if (this[i].ErrMessage.Trim() != string.Empty)
				{
					string sMsg;
					if (this[i].Optionnel)
					{
						sMsg = "[NON BLOQUANT]";
					}
					else
					{
						sMsg = "[BLOQUANT]";
					}

					// Optional fields are tagged non-blocking because their failure does not stop
					// the record. Messages are joined with "\n" and carry no trailing newline.
					sMsg += "[Format : " + this.CodeFmt + " (" + this.Libelle + ")]" + "[Champs : " + this[i].NomChamp + "]->" + this[i].ErrMessage;
					if (this.MsgErr.Trim() != string.Empty)
					{
						this.MsgErr += "\n" + sMsg;
					}
					else
					{
						this.MsgErr = sMsg;
					}
				}
				i ++;
				sb.Remove(0,sb.Length);
			}
			ResFmt = sbRes.ToString();
			sbRes.Remove(0,sbRes.Length);
			return cool;
		}
        /// <summary>
        /// contrôle un enregistrement en reformatant le contenu du champ 
        /// </summary>
        /// <param name="sEnrFic">Champ à vérifier</param>
        /// <param name="sCharSep">Caractère séparateur</param>
        /// <param name="sRepBaseRef">Répertoire où est stockée la base de référence des contrôles</param>
        /// <returns></returns>
		public bool ValidFmtEnr(string sEnrFic,char sCharSep, string sRepBaseRef)
		{
			int i = 0;
			bool cool = true;
			// Split keeps empty pieces, so "A;;B" yields three fields. A separator inside a value
			// changes the count and rejects the line.
			string[] champs = sEnrFic.Split(new char[]{sCharSep});
			StringBuilder sb = new StringBuilder("");
			if (champs.Length != this.aFmtFic.Count)
			{
				MsgErr += "[Format " + this.CodeFmt +" ("  + this.Libelle + ")]" + 
					"->Nombre de champs incorrect(" + champs.Length + " trouvé(s), " + 
					this.aFmtFic.Count + " attendu(s)).\n";
				return false;
			}
			while ( (i < aFmtFic.Count) && (cool))
			{
				sb.Append(champs[i]);
				// Values are trimmed before the check. ResFmt is set by CtlChamp and then replaced
				// below by the uppercased raw line, so padding is not applied here.
				cool = cool && CtlChamp(sb.ToString().Trim(),this[i],sRepBaseRef);
				if (this[i].ErrMessage.Trim() != string.Empty)
				{
					MsgErr += "[Format : "  + this.CodeFmt + " ("  + this.Libelle + ")]" + 
						"[Champs : "  + this[i].NomChamp + "]->" +
						this[i].ErrMessage + "\n";
				}
				i ++;
				sb.Remove(0,sb.Length);
			}
			ResFmt = sEnrFic.ToUpper();
			return cool;
		}
		
		/// <summary>
        /// contrôle un fichier en reformatant le contenu de chaque champ, teste les dates du type DDMMAAAA (compare les dates
        /// saisies avec la date début de la période de travail (dDateDebRef) ET la date de fin (dDateFinRef). Retourne dans le fichier de sortie les champs corrigés et dans
        /// le fichier de log les erreurs rencontrées.
		/// </summary>
        /// <param name="sNomFic">Chemin complet de fichier à contrôler</param>
        /// <param name="dDateDebRef">Date de début de période de travail</param>
        /// <param name="dDateFinRef">Date de fin de période de travail</param>
        /// <param name="sRepBaseRef">Répertoire où est stockée la base de référence des contrôles</param>
        /// <param name="sFicLog">Chemin complet du fichier listant les erreurs</param>
        /// <param name="sFicSor">Chemin complet du fichier de sortie comportant les champs corrigés</param>
        /// <param name="iNbLu">Nb d'enregistrements lus</param>
        /// <param name="iNbOK">Nb d'enregistrements corrects</param>
        /// <param name="iNbKO">Nb d'enregistrements en erreurs</param>
        /// <returns></returns>
		public bool ValidFic(string sNomFic,string dDateDebRef,string dDateFinRef,string sRepBaseRef,string sFicLog,string sFicSor, out int iNbLu, out int iNbOK, out int iNbKO)
		{
			string sEnrFic;
			bool bRetour = true;
			bool bEnr = true;
			iNbLu = 0;
			iNbOK = 0;
			iNbKO = 0;
			StreamReader sr = null;
			StreamWriter slog = null;
			StreamWriter ssor = null;
			try 
			{

				sr = new StreamReader(sNomFic,Encoding.Default);
				FileStream flog = new FileStream(sFicLog,FileMode.Create,FileAccess.Write);
				slog = new StreamWriter(flog,Encoding.Default);
				FileStream fsor = new FileStream(sFicSor,FileMode.Create,FileAccess.Write);
				ssor = new StreamWriter(fsor,Encoding.Default);
				while ((sEnrFic = sr.ReadLine()) != null)
				{
					iNbLu ++;
					bEnr = this.ValidFmtEnr(sEnrFic,dDateDebRef,dDateFinRef,sRepBaseRef);
					if (bEnr)
					{
						iNbOK++;
						ssor.WriteLine(ResFmt);
					}
					else
					{
						iNbKO ++;
					}
					// A line can be logged yet still counted OK when only an optional field
					// failed.
					if (MsgErr.Trim() != string.Empty)
					{
						slog.WriteLine("[Ligne " + iNbLu.ToString() + "][" + sEnrFic + "]");
						slog.WriteLine("  " + MsgErr);
						MsgErr = string.Empty;
					}
					// Returns true only if every line passed. The counts satisfy iNbLu = iNbOK +
					// iNbKO.
					bRetour = bRetour && bEnr;
				}
				ssor.Close();
				slog.Close();
				sr.Close();
				fsor.Close();
				flog.Close();
				return bRetour;
			}
			catch (Exception e)
			{
				// Rethrowing with "throw e" resets the stack trace; the finally below closes the
				// streams.
				throw e;
			}
			finally
			{
				if (ssor != null) ssor.Close();
				if (slog != null) slog.Close();
				if (sr != null) sr.Close();
			}
		}
		public bool ValidFic(string sNomFic, string sRepBaseRef, string sFicLog, string sFicSor, out int iNbLu, out int iNbOK, out int iNbKO) {
			string sEnrFic;
			bool bRetour = true;
			bool bEnr = true;
			iNbLu = 0;
			iNbOK = 0;
			iNbKO = 0;
			StreamReader sr = null;
			StreamWriter slog = null;
			StreamWriter ssor = null;
			try {
				sr = new StreamReader(sNomFic,Encoding.Default);
				FileStream flog = new FileStream(sFicLog,FileMode.Create,FileAccess.Write);
				slog = new StreamWriter(flog,Encoding.Default);
				FileStream fsor = new FileStream(sFicSor,FileMode.Create,FileAccess.Write);
				ssor = new StreamWriter(fsor,Encoding.Default);
				while ((sEnrFic = sr.ReadLine()) != null)
				{
					iNbLu ++;
					bEnr = this.ValidFmtEnr(sEnrFic,sRepBaseRef);
					if (bEnr)
					{
						iNbOK++;
						ssor.WriteLine(ResFmt);
					}
					else
					{
						iNbKO ++;
					}
					if (MsgErr.Trim() != string.Empty)
					{
						slog.WriteLine("[Ligne " + iNbLu.ToString() + "][" + sEnrFic + "]");
						slog.WriteLine("  " + MsgErr);
						MsgErr = string.Empty;
					}
					bRetour = bRetour && bEnr;
				}
				ssor.Close();
				slog.Close();
				sr.Close();
				fsor.Close();
				flog.Close();
				return bRetour;
			}
			catch (Exception e) {
				throw e;
			}
			finally
			{
				if (ssor != null) ssor.Close();
				if (slog != null) slog.Close();
				if (sr != null) sr.Close();
			}
		}
        /// <summary>
        /// contrôle un enregistrement en reformatant le contenu du champ 
        /// </summary>
        /// <param name="sNomFic">Chemin complet du fichier à contrôler</param>
        /// <param name="sCharSep">Caractèe</param>
        /// <param name="sRepBaseRef">Répertoire où est stockée la base de référence des contrôles</param>
        /// <param name="sFicLog">Chemin complet du fichier listant les erreurs</param>
        /// <param name="sFicSor">Chemin complet du fichier de sortie comportant les champs corrigés</param>
        /// <param name="iNbLu">Nb d'enregistrements lus</param>
        /// <param name="iNbOK">Nb d'enregistrements corrects</param>
        /// <param name="iNbKO">Nb d'enregistrements en erreurs</param>
        /// <returns></returns>
		public bool ValidFic(string sNomFic,char sCharSep,string sRepBaseRef,string sFicLog,string sFicSor, out int iNbLu,out int iNbOK, out int iNbKO)
		{
			string sEnrFic;
			bool bRetour = true;
			bool bEnr = true;
			iNbLu = 0;
			iNbOK = 0;
			iNbKO = 0;
			StreamReader sr = null;
			StreamWriter slog = null;
			StreamWriter ssor = null;
			try 
			{

				sr = new StreamReader(sNomFic,Encoding.Default);
				FileStream flog = new FileStream(sFicLog,FileMode.Create,FileAccess.Write);
				slog = new StreamWriter(flog,Encoding.Default);
				FileStream fsor = new FileStream(sFicSor,FileMode.Create,FileAccess.Write);
				ssor = new StreamWriter(fsor,Encoding.Default);
				while ((sEnrFic = sr.ReadLine()) != null)
				{
					iNbLu ++;
					bEnr = this.ValidFmtEnr(sEnrFic,sCharSep,sRepBaseRef);
					if (bEnr)
					{
						iNbOK++;
						ssor.WriteLine(ResFmt);
					}
					else
					{
						iNbKO ++;
					}
					if (MsgErr.Trim() != string.Empty)
					{
						slog.WriteLine("[Ligne " + iNbLu.ToString() + "][" + sEnrFic + "]");
						slog.WriteLine("  " + MsgErr);
						// MsgErr is reset after logging, so each line's log shows only its own errors.
						MsgErr = string.Empty;
					}

					bRetour = bRetour && bEnr;
				}
				ssor.Close();
				slog.Close();
				sr.Close();
				fsor.Close();
				flog.Close();
				return bRetour;
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (ssor != null) ssor.Close();
				if (slog != null) slog.Close();
				if (sr != null) sr.Close();
			}
		}
         /// <summary>
        /// contrôle un champ suite au type de contrôle défini dans le descripteur du fichier de formatage.
        /// Génère un message d'erreur dans fmt.ErrMessage en concordance avec le résultat du contrôle effectué.
        /// fmt.ErrMessage est vide sur le résultat du contrôle est vrai.
        /// </summary>
        /// <param name="sChpATester">Champ à contrôler</param>
        /// <param name="fmt">Classe contenant les caractéristique du format de contrôle de champ</param>
		private bool CtlChamp(string sChpATester, CChampFmtFic fmt, string sRepBaseRef)
		{

			string val = "";
			bool bRetour = true;
			fmt.ErrMessage = "";
			// Cadrage sets both the value checked (val) and the output text (ResFmt). For "droite"
			// and "gauche" the value is trimmed, then padded back to Taille. Any other value
			// behaves like "exact".
			switch (fmt.Cadrage)
			{
				case "exact" :
					val = sChpATester.ToUpper();
					this.ResFmt = sChpATester.ToUpper();
					break;
				case "droite" :
					val = sChpATester.Trim().ToUpper();
					// With Taille 5, " ab" gives val "AB" and ResFmt "   AB". A value longer than
					// Taille is not truncated.
					this.ResFmt = val.PadLeft(fmt.Taille).ToUpper();
					break;
				case "gauche" :
					val = sChpATester.Trim().ToUpper();
					this.ResFmt = val.PadRight(fmt.Taille).ToUpper();
					break;
				default :
					val = sChpATester.ToUpper();
					this.ResFmt = sChpATester.ToUpper();
					break;
			}
			switch (fmt.TypeCtl)
			{
				case "natif" :
					switch (fmt.RefCtl)
					{
						case "any":
							// Pas de test
							bRetour = true;
							break;
						case "date":
							// sous la forme JJMMAAAA
							int jj;
							int mm;
							int aa;
							try 
							{
								// The date must be DDMMYYYY, for example 31012020. Fewer than 8
								// characters, non-digits or an impossible date such as 30022020
								// all throw and mark the field invalid.
								jj = Convert.ToInt32(val.Substring(0,2));
								mm = Convert.ToInt32(val.Substring(2,2));
								aa = Convert.ToInt32(val.Substring(4,4)); 
								DateTime dm = new DateTime(aa,mm,jj);
							}
							catch 
							{
								bRetour = false;
							}
							break;
						default :
							// An unknown natif code or control type returns false even for
							// optional fields, and ErrMessage stays empty, so the caller logs
							// nothing for that field.
							this.MsgErr = "Type reference controle inconnu."; 
							return false;
					}
					break;
				case "regex" :
					bRetour = new Regex(fmt.RefCtl).IsMatch(val);
					break;
				case "ref" :
					// Reference files are found by joining the directory and RefCtl with a
					// backslash. A missing file throws out of the whole record and file check.
					if (new FileInfo(sRepBaseRef+"\\"+fmt.RefCtl).Exists)
					{
						if (fmt.TailleRefCtl == -1)
						{
							bRetour = IsValDansRef(val,sRepBaseRef+"\\" + fmt.RefCtl);
						}
						else
						{
							// With taillectl 3, only the first 3 characters of val are looked up.
							// A val shorter than that is not an allowed value.
							bRetour = val.Length >= fmt.TailleRefCtl && IsValDansRef(val.Substring(0,fmt.TailleRefCtl),sRepBaseRef+"\\" + fmt.RefCtl);
						}
						if (! bRetour)
						{
							fmt.ErrMessage = val + " n'est pas une valeur autorisee.";
						}
					}
					else
					{
						MsgErr = "Fichier de reférences (" + sRepBaseRef + "\\" + fmt.RefCtl + ") introuvable.";
						throw new FileNotFoundException("Fichier de reference [" + sRepBaseRef + "\\" + fmt.RefCtl + "] introuvable.");
					}
					
					break;
				default :
					MsgErr = "Type de contrôle inconnu.";
					return false;
			}
			if (! bRetour)
			{
				if (fmt.ErrMessage == string.Empty)
				{
					fmt.ErrMessage = "Format incorrect.";
				}
			}
		
			// An optional field fails silently in the result but keeps its ErrMessage, so it is
			// still logged.
			return bRetour || fmt.Optionnel ;
		}
		/// <summary>
		/// Each date is DDMMYYYY. Both period dates must lie within [dDateDebRef, dDateFinRef]
		/// inclusive, and the start must be strictly before the end. Any parse failure rejects the
		/// record.
		/// </summary>
		bool TestBornesDates(string sEnr,string dDateDebRef,string dDateFinRef)
		{
			string dDebut = RecupChp(sEnr,2);
			string dFin = RecupChp(sEnr,3);
			bool dOK = true;
			try
			{
				DateTime d = new DateTime(Convert.ToInt32(dDebut.Substring(4,4)),Convert.ToInt32(dDebut.Substring(2,2)),Convert.ToInt32(dDebut.Substring(0,2)));
				DateTime f = new DateTime(Convert.ToInt32(dFin.Substring(4,4)),Convert.ToInt32(dFin.Substring(2,2)),Convert.ToInt32(dFin.Substring(0,2)));
				DateTime dRef = new DateTime(Convert.ToInt32(dDateDebRef.Substring(4,4)),Convert.ToInt32(dDateDebRef.Substring(2,2)),Convert.ToInt32(dDateDebRef.Substring(0,2)));
				DateTime fRef = new DateTime(Convert.ToInt32(dDateFinRef.Substring(4,4)),Convert.ToInt32(dDateFinRef.Substring(2,2)),Convert.ToInt32(dDateFinRef.Substring(0,2)));
				dOK = ((d >= dRef) && (d <= fRef) && (f >= dRef) && (f <= fRef) && (d < f));
				if (! dOK)
				{
					MsgErr = "[Format : " + this.CodeFmt + " ("  + this.Libelle + ")]" + 
						"[Champs : " + "dates periode]->dates de periode incoherentes.";
				}
			}
			catch
			{
				dOK = false;
				MsgErr = "Format date incorrect.";
			}
			return dOK;
		}
		string RecupChp(string sEnr,int iNoChp)
		{
			int dep = 0;
			for(int i = 0; i < iNoChp; i++)
			{
				dep += this[i].Taille;
			}
			// The offset of field n is the sum of the widths of fields 0..n-1. For widths 3, 8 and
			// 8, field 2 starts at 11.
			return sEnr.Substring(dep,this[iNoChp].Taille);
		}
        /// <summary>
        /// Détermine la présence dans un fichier de références (base de référence) d'un champ.
        /// </summary>
        /// <param name="sValRech">Champ à rechercher</param>
        /// <param name="sFicRef">Chemin complet du fichier de référence</param>
        /// <returns></returns>
		bool IsValDansRef(string sValRech,string sFicRef)
		{
			bool valok = false;
			StreamReader sr = new StreamReader(sFicRef,Encoding.Default);
			XmlTextReader r = new XmlTextReader(sr);
			r.XmlResolver = null;
			// The file is scanned until the first matching <code> element. Comparison is exact and
			// case-sensitive against the trimmed element text. Because val is uppercased, codes
			// stored in lowercase never match.
			while (! r.EOF && ! valok )
			{
				if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "code"))
				{
					valok =  ( sValRech == r.ReadElementString().Trim() );
				}
				else
				{
					r.Read();
				}
			}
			r.Close();
			sr.Close();
			return valok;
		}
	}
}
