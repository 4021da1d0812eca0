/*
 * Builds a plain-text diagnostic report beside a client file named in the application's INI
 * configuration, then offers two static helpers that write and check a file's hash manifest.
 * GestLog reads every path from one INI section, passes several fixed locations with configured
 * paths to Utilite.Util.Rename, and then copies each configured INI file that exists into the
 * report, framed by header and trailer lines. Blocks whose file is missing are skipped silently,
 * so the report holds only the sections found on disk. CreaSignManif and VerifSignManif both rely
 * on UtilPOP.ControlIntegrite for the hash work.
 */
using System;
using System.IO;
using System.Text;
using configuration;
using Ini;
using UtilPOP;
namespace ETAPESTT
{
	public partial class EtapTrait
	{
		#region methode

		/// <summary>
		/// Writes the whole report in one pass; every path comes from the INI file at
		/// OCnfCur.IniFile, section Session.sSectionAppli, so a missing key or file only drops the
		/// matching section.
		/// </summary>
		public void GestLog()
		{
			string sLigne, sFicClientLocal;
			// One IniFile instance serves every lookup below, so all keys are read from the same
			// section of the same file.
			Ini.IniFile ifile = new Ini.IniFile(OCnfCur.IniFile);
			// This value only fixes where the report goes and what it is called; the file itself
			// is never read here.
			sFicClientLocal = ifile.IniReadValue(Session.sSectionAppli, Session.sClentLocalCourant);
			FileInfo fic = new FileInfo(sFicClientLocal);
			// The report sits in the same directory as that file and is named "Diag_" + sFINESS +
			// "_" + its name, so "C:\app\client.log" with sFINESS "123" gives
			// "C:\app\Diag_123_client.log". Passing false for append overwrites any earlier
			// report. The writer is opened before the try, so if opening fails there is nothing
			// for the finally to close.
			StreamWriter swDiag = new StreamWriter(fic.DirectoryName + @"\Diag_" + sFINESS + @"_" + fic.Name, false, Encoding.Default);
			try
			{
				//Chemin
				Utilite.Util.Rename(OCnfCur.sDirApp + "\\RestOnlyServer.ini", ifile.IniReadValue(Session.sSectionAppli, "RestOnlyServer"));
				// Each Rename call pairs a fixed path under sDirApp, sDirWks, or a log field with
				// a path read from the INI. These calls run before any report line is written.
				Utilite.Util.Rename(OCnfCur.sDirApp + "\\LIWP.INI", ifile.IniReadValue(Session.sSectionAppli, "EnvironnementType"));
				Utilite.Util.Rename(OCnfCur.sDirApp + "\\CLIENTCAMPAGNEHTTP.INI", ifile.IniReadValue(Session.sSectionAppli, Session.sClentCOURANTHTTP));
				Utilite.Util.Rename(OCnfCur.sDirApp + "\\CLIENTPOPWID.INI", ifile.IniReadValue(Session.sSectionAppli, Session.sClentPOPALL));
				Utilite.Util.Rename(OCnfCur.sDirWks + "\\etapesravel.ini", ifile.IniReadValue(Session.sSectionAppli, Session.sClentCourantDevant));
				Utilite.Util.Rename(sLogSejDblTraErr, ifile.IniReadValue(Session.sSectionAppli, Session.sClentLogErreur));
				Utilite.Util.Rename(sLogSejDblTra, ifile.IniReadValue(Session.sSectionAppli, Session.sClentLogTraitement));


				// The first two lines use a line="…" layout with empty quoted pairs, unlike the
				// plain lines that follow.
				swDiag.WriteLine("line=" + '"' + @"======================================================================================" + '"' + "" + '"' + "" + '"' + "");
				swDiag.WriteLine("line=" + '"' + @"=         LOG DIAGNOSTIC CODAGE | " + '"' + "" + '"' + "" + '"' + "");

				// DEBUT FICHIER LIWP.INI
				swDiag.WriteLine(@"LIWP.INI comprend les variables d'accès aux bases, il ne faut pas partager ce fichier.");

				// The key read here is Session.sClentPOPALL. The same key is the second argument
				// of the CLIENTPOPWID.INI rename above.
				string sFicIni = ifile.IniReadValue(Session.sSectionAppli, Session.sClentPOPALL);
				if (File.Exists(sFicIni))
				{
					swDiag.WriteLine("");
					swDiag.WriteLine("DEBUT FICHIER ETAPESTRAVEL.INI");
					swDiag.WriteLine("EtapesTravel.ini contient le chemin de tous les ini ci-joints");
					swDiag.WriteLine("");

					String line;
					// Lines are copied as read with Encoding.Default, so the content is not parsed
					// or filtered.
					StreamReader sr = new StreamReader(sFicIni, Encoding.Default);
					while ((line = sr.ReadLine()) != null)
					{
						swDiag.WriteLine(line);
					}

					// The reader is closed before the next section opens another file of its own.
					sr.Close();

					swDiag.WriteLine("FIN FICHIER ETAPESTRAVEL.INI");
					swDiag.WriteLine("");
					// The open report writer and the error-log path go to ConcatFic, so that
					// helper's output lands in this report between the two trailer lines.
					Utilite.Util.ConcatFic(ifile.IniReadValue(Session.sSectionAppli, Session.sClentLogErreur), swDiag);

					swDiag.WriteLine("FIN FICHIER ETAPESTRAVEL.INI");

					// Only the path of the processing log is written, and only when that file
					// exists; its content is not copied.
					if (File.Exists(ifile.IniReadValue(Session.sSectionAppli, Session.sClentLogTraitement)))
					{
						swDiag.WriteLine("Nous avons trouvé en plus les erreurs dans le fichier :" + ifile.IniReadValue(Session.sSectionAppli, Session.sClentLogTraitement));
					}
					swDiag.WriteLine("Chemin d'accès du log Etapester à utiliser " + ifile.IniReadValue(Session.sSectionAppli, Session.sClentCOURANTHTTP));
					swDiag.WriteLine("FIN FICHIER LIWP.INI");
				}
				// FIN FICHIER LIWP.INI

				// DEBUT FICHIER CLIENTCAMPAGNEHTTPS.INI
				sFicIni = ifile.IniReadValue(Session.sSectionAppli, Session.sClientCampagneHTTPS);
				// This section depends on Session.sClientCampagneHTTPS. An empty value or a
				// missing file skips it completely.
				if (File.Exists(sFicIni))
				{
					swDiag.WriteLine("");
					swDiag.WriteLine("DEBUT FICHIER CLIENTCAMPAGNEHTTPS.INI");
					swDiag.WriteLine("");
					swDiag.WriteLine("");

					sLigne = String.Empty;
					StreamReader sr = new StreamReader(sFicIni, Encoding.Default);
					while ((sLigne = sr.ReadLine()) != null)
					{
						swDiag.WriteLine(sLigne);
					}
					sr.Close();

					swDiag.WriteLine("FIN FICHIER ETAPESTRAVEL.INI");
					swDiag.WriteLine("Nous avons trouvé en plus les erreurs dans le fichier :" + ifile.IniReadValue(Session.sSectionAppli, Session.sClientLogErreur));

					// The EnvironnementType path is written as text only when the file exists.
					if (File.Exists(ifile.IniReadValue(Session.sSectionAppli, "EnvironnementType")))
					{
						swDiag.WriteLine(ifile.IniReadValue(Session.sSectionAppli, "EnvironnementType"));
					}

					swDiag.WriteLine("FIN FICHIER LIWP.INI");
				}
				// FIN FICHIER CLIENTCAMPAGNEHTTPS.INI

				// DEBUT FICHIER CLIENTPOP.INI
				string sFic = OCnfCur.sDirApp + @"\CLIENTPOP.INI";
				// Unlike the other sections, this path is fixed as CLIENTPOP.INI under sDirApp and
				// is not read from the INI.
				if (File.Exists(sFic))
				{
					swDiag.WriteLine("");
					swDiag.WriteLine("DEBUT FICHIER CLIENTPOP.INI");
					swDiag.WriteLine("Ce fichier obsolete mais toujours utilisé est le premier à etre cherché par les clients client pop et ClientCampagneHTTPS." +
					"Il contient le chemin du log pop principal à utiliser ici : ");
					swDiag.WriteLine("");

					sLigne = String.Empty;
					StreamReader sr = new StreamReader(sFic, Encoding.Default);
					while ((sLigne = sr.ReadLine()) != null)
					{
						swDiag.WriteLine(sLigne);
					}
					sr.Close();
					swDiag.WriteLine("FIN FICHIER ETAPESTRAVEL.INI");
					swDiag.WriteLine("Nous avons trouvé en plus les erreurs dans le fichier :" + ifile.IniReadValue(Session.sSectionAppli, "RestOnlyServer"));

					// The LogServeur log is named only when it exists and has a nonzero length, so
					// an empty log adds no line.
					if (File.Exists(ifile.IniReadValue(Session.sSectionAppli, "LogServeur")))
					{
						FileInfo fi = new FileInfo(ifile.IniReadValue(Session.sSectionAppli, "LogServeur"));
						if (fi.Length != 0)
						{
							swDiag.WriteLine("Le log de ClientCampagneHTTPS contient des erreurs " + ifile.IniReadValue(Session.sSectionAppli, "LogServeur"));
						}
					}

					// The dashboard log follows the same rule: it exists and is longer than zero
					// bytes, or it is left out.
					if (File.Exists(ifile.IniReadValue(Session.sSectionAppli, Session.sClienttableaudebord)))
					{
						FileInfo fi = new FileInfo(ifile.IniReadValue(Session.sSectionAppli, Session.sClienttableaudebord));
						if (fi.Length != 0)
						{
							swDiag.WriteLine("Le log de ClientCampagneHTTPS contient des informations " + ifile.IniReadValue(Session.sSectionAppli, Session.sClienttableaudebord));
						}
					}

					swDiag.WriteLine("FIN FICHIER LIWP.INI");
				}
				// FIN FICHIER CLIENTPOP.INI

				// DEBUT FICHIER CLIENTPOPWID.INI
				sFicIni = ifile.IniReadValue(Session.sSectionAppli, Session.sClientPOP);
				// The key read here is Session.sClientPOP, which differs from the sClentPOPALL key
				// used in the first section.
				if (File.Exists(sFicIni))
				{
					swDiag.WriteLine("");
					swDiag.WriteLine("DEBUT FICHIER CLIENTPOPWID.INI");
					swDiag.WriteLine("Ce fichier ini contient le chemin du log pop principal à utiliser ici : ");
					swDiag.WriteLine("");

					sLigne = String.Empty;
					StreamReader sr = new StreamReader(sFicIni, Encoding.Default);
					while ((sLigne = sr.ReadLine()) != null)
					{
						swDiag.WriteLine(sLigne);
					}

					sr.Close();
					swDiag.WriteLine("FIN FICHIER ETAPESTRAVEL.INI");
					swDiag.WriteLine("Nous avons trouvé en plus les erreurs dans le fichier :" + ifile.IniReadValue(Session.sSectionAppli, "LogPOP"));

					// The LogPOPErreur path is echoed only if that file exists. The LogPOP path
					// above is written whether or not it exists.
					if (File.Exists(ifile.IniReadValue(Session.sSectionAppli, "LogPOPErreur")))
					{
						swDiag.WriteLine(ifile.IniReadValue(Session.sSectionAppli, "LogPOPErreur"));
					}

					swDiag.WriteLine("FIN FICHIER LIWP.INI");
				}
				// FIN FICHIER CLIENTPOPWID.INI

				// DEBUT FICHIER CLIENTLOGWS.INI
				sFicIni = ifile.IniReadValue(Session.sSectionAppli, Session.sClentCourantDevant);
				// The key Session.sClentCourantDevant is also the target of the etapesravel.ini
				// rename at the start of the method.
				if (File.Exists(sFicIni))
				{
					swDiag.WriteLine("");
					swDiag.WriteLine("DEBUT FICHIER CLIENTLOGWS.INI");
					swDiag.WriteLine("Ce fichier comprend le log de la table de bord : ");
					swDiag.WriteLine("");

					String line;
					StreamReader sr = new StreamReader(sFicIni, Encoding.Default);
					while ((line = sr.ReadLine()) != null)
					{
						swDiag.WriteLine(line);
					}
					sr.Close();
					swDiag.WriteLine("FIN FICHIER ETAPESTRAVEL.INI");
					swDiag.WriteLine("Nous avons trouvé en plus les erreurs dans le fichier :" + ifile.IniReadValue(Session.sSectionAppli, "LogTableauBord"));
					swDiag.WriteLine("FIN FICHIER LIWP.INI");
				}
				// FIN FICHIER CLIENTLOGWS.INI

				// DEBUT FICHIER CLIENTPORTAIL.INI
				sFicIni = ifile.IniReadValue(Session.sSectionAppli, Session.sClientCourantServeur);
				// This is the first of two blocks with the CLIENTPORTAIL.INI header; here the path
				// comes from Session.sClientCourantServeur.
				if (File.Exists(sFicIni))
				{
					swDiag.WriteLine("");
					swDiag.WriteLine("DEBUT FICHIER CLIENTPORTAIL.INI");
					swDiag.WriteLine("Ce fichier ini contient le chemin du log portail à utiliser ici : ");
					swDiag.WriteLine("");

					sLigne = String.Empty;
					StreamReader sr = new StreamReader(sFicIni, Encoding.Default);
					while ((sLigne = sr.ReadLine()) != null)
					{
						swDiag.WriteLine(sLigne);
					}
					sr.Close();
					swDiag.WriteLine("FIN FICHIER ETAPESTRAVEL.INI");
					swDiag.WriteLine("Nous avons trouvé en plus les erreurs dans le fichier :" + ifile.IniReadValue(Session.sSectionAppli, Session.sClientLogSite));
					swDiag.WriteLine("FIN FICHIER LIWP.INI");
				}
				// FIN FICHIER CLIENTPORTAIL.INI

				// DEBUT FICHIER LOGIN.INI
				sFicIni = ifile.IniReadValue(Session.sSectionAppli, Session.sClienttxlogin);
				// The file at Session.sClienttxlogin is copied line by line like the others, with
				// no lines left out.
				if (File.Exists(sFicIni))
				{
					swDiag.WriteLine("");
					swDiag.WriteLine("DEBUT FICHIER LOGIN.INI");
					swDiag.WriteLine("Le fichier login.ini contient un login et un mot de passe qui peuvent servir à utiliser watharvestDOTNET.exe");
					swDiag.WriteLine("");

					String line;
					StreamReader sr = new StreamReader(sFicIni, Encoding.Default);
					while ((line = sr.ReadLine()) != null)
					{
						swDiag.WriteLine(line);
					}

					sr.Close();
					swDiag.WriteLine("FIN FICHIER ETAPESTRAVEL.INI");
					swDiag.WriteLine("Nous avons trouvé en plus les erreurs dans le fichier :" + ifile.IniReadValue(Session.sSectionAppli, "LogLogin"));
					swDiag.WriteLine("FIN FICHIER LIWP.INI");
				}
				// FIN FICHIER LOGIN.INI

				// DEBUT FICHIER CLIENTPORTAIL.INI
				sFicIni = ifile.IniReadValue(Session.sSectionAppli, Session.sClientPortailCourant);
				// The second CLIENTPORTAIL.INI block reads Session.sClientPortailCourant, so the
				// header can appear twice when both files exist.
				if (File.Exists(sFicIni))
				{
					swDiag.WriteLine("");
					swDiag.WriteLine("DEBUT FICHIER CLIENTPORTAIL.INI");
					swDiag.WriteLine("Ce fichier ini contient le chemin du log portail à utiliser ici : ");
					swDiag.WriteLine("");

					sLigne = String.Empty;
					StreamReader sr = new StreamReader(sFicIni, Encoding.Default);
					while ((sLigne = sr.ReadLine()) != null)
					{
						swDiag.WriteLine(sLigne);
					}
					sr.Close();
					swDiag.WriteLine("FIN FICHIER ETAPESTRAVEL.INI");
					swDiag.WriteLine("Nous avons trouvé en plus les erreurs dans le fichier :" + ifile.IniReadValue(Session.sSectionAppli, "LogPortail"));
					swDiag.WriteLine("FIN FICHIER LIWP.INI");
				}
				// FIN FICHIER CLIENTPORTAIL.INI

				swDiag.WriteLine("FIN DU FICHIER DIAGNOSTIC.FIC");
			}
			finally
			{
				// swDiag is always assigned before the try, so this test only guards the
				// close; Close flushes the buffered report to disk.
				if (swDiag != null)
					swDiag.Close();
			}
		}

		/// <summary>
		/// Writes the value returned by ControlIntegrite.CalculHashFile for sFicASigner as a single
		/// line in sFicManif, overwriting any earlier manifest.
		/// </summary>
		public static void CreaSignManif(string sFicASigner, string sFicManif)
		{
			string sPrints = UtilPOP.ControlIntegrite.CalculHashFile(sFicASigner);
			StreamWriter swManif = new StreamWriter(sFicManif, false, Encoding.Default);
			swManif.WriteLine(sPrints);
			swManif.Close();
		}

		/// <summary>
		/// Returns whatever ControlIntegrite.VerifieIntegrite reports for the signed file and its
		/// manifest, and adds no checks of its own.
		/// </summary>
		public static bool VerifSignManif(string sFicSigne, string sFicManif)
		{
			return UtilPOP.ControlIntegrite.VerifieIntegrite(sFicSigne, sFicManif);
		}
		#endregion
	}
}
