#region Using Directives

using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using QUATEVIA.API.PP.Commun.Utils;
using System.Collections;

#endregion

namespace sauvegarde
{
    /// <summary>
    /// Classe gérant la sauvegarde de fin de session
    /// </summary>
    public class OSauvegarde : QuateviaZipNetLib
    {
        #region Constantes et variables statiques

        private string sFicSignDATIM;
        private string sFicSignCNAM;
        private string sNomSauvegarde;
        private string sSignatureDATIM;
        private string sSignatureCNAM;

		/// <summary>
		/// Objet OConfig associé à la session en cours
		/// </summary>
		private configuration.OConfig oConfCurr;

		private System.CodeDom.Compiler.TempFileCollection tempFileCollection;

		private int iNbNumerosAnonymes;

        #endregion  

        #region Constructeurs

        public OSauvegarde()
        {          
			sSignatureDATIM = string.Empty;
			sSignatureCNAM = string.Empty;
			tempFileCollection = new System.CodeDom.Compiler.TempFileCollection();
			iNbNumerosAnonymes = 0;
        }

        #endregion

        #region Accesseurs get/set

        /// <summary>
        /// OConfCurr
        /// </summary>
        public configuration.OConfig OConfCurr
        {
            get { return oConfCurr; }
            set { oConfCurr = value; }
        }

        /// <summary>
        /// SingFicSIGDATIM
        /// </summary>
        public string sFicSIGDATIM
        {
            // Built from OConfCurr on every access, so OConfCurr must be set first or this throws.
            get { return OConfCurr.sDirSauvOut + "SIGDATIM.txt"; }
        }

		/// <summary>
		/// Singature du fichier DATxxxx.TXT
		/// </summary>
		public string sSngDATIM
		{
			get { return sSignatureDATIM; }
			set { sSignatureDATIM = value; }
		}


		/// <summary>
		/// Singature du fichier CNAMyyyy.TXT
		/// </summary>
		public string sSngCNAM
		{
			get { return sSignatureCNAM; }
			set { sSignatureCNAM = value; }
		}

		/// <summary>
		/// Nombre de numéros anonymes attribués
		/// </summary>
		public int nbNumerosAnonymes
		{
			get { return iNbNumerosAnonymes; }
			set { iNbNumerosAnonymes = value; }
		}




        #endregion Accesseurs get/set

        #region Méthodes

        /// <summary>
        /// Méthode qui insère les paramçtres de la session dans le nom des fichiers de sauvegarde.
        /// Format attendu: jjmmaaaahhmmss
        /// </summary>
        public void MajParam(string sParametres)
        {
            // Parameters then timestamp, e.g. "ABC" at 05/03/2024 14:07:09 gives
            // ABC_05032024140709.
            string sDateHeure= GetDateHeureSauv();
			string sNomFichier = sParametres + "_" + sDateHeure;
            // The IN and OUT backups of CreaSauvegarde, e.g. DATABC_05032024140709.zip and
            // CNAMABC_05032024140709.zip.
            sFicSignDATIM = @"\DAT" + sNomFichier + ".zip";
            sFicSignCNAM = @"\CNAM" + sNomFichier + ".zip";
			sNomSauvegarde = sNomFichier;
        }

		public void Initialise()
		{
			try
			{
				// Clears files left from a previous run before registering the signature file
				// again.
				tempFileCollection.Delete();
				// Registered with keepFile false, so SIGDATIM.txt is removed when the collection
				// is cleared.
				tempFileCollection.AddFile(OConfCurr.sDirSauvOut + "SIGDATIM.txt", false);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}


        /// <summary>
        /// Méthode qui calcule la date et heure du jour.
        /// Format attendu: jjmmaaaahhmmss.
        /// </summary>
        private string GetDateHeureSauv()
        {
            // Nom de la sauvegarde: datetime du jour

            char[] separateurs = { '/', ':' };
            string[] tabDate;
            string sDate;

            DateTime dateHeure = DateTime.Now;
            DateTime dateJour = dateHeure.Date;
            // "dd/MM/yyyy" is a custom format whose "/" is the culture's date separator, so the
            // invariant culture keeps it a '/' for the split.
            tabDate = dateJour.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).Split(separateurs);
            sDate = tabDate[0].PadLeft(2, '0') + tabDate[1].PadLeft(2, '0') + tabDate[2].PadLeft(4, '0');

            // Hour, minute and second are padded to two digits, so the suffix is always 14
            // characters long.
            return sDate += dateHeure.Hour.ToString().PadLeft(2, '0') +
                            dateHeure.Minute.ToString().PadLeft(2, '0') +
                            dateHeure.Second.ToString().PadLeft(2, '0');

        }

        /// <summary>
        /// Méthode de sauvegarde des fichiers DATxxxx.TXT et CNAMxxxx.TXT
        /// </summary>
        public void CreaSauvegarde(string dirIn, string dirOut)
        {
            try
            {
                // Initialisations des attributs de la classe ZIP.
                // Récupération du référentiel de sauvegarde depuis le fichier de configuration de l'application Quatevia.Commun.ParametrageRepertoire.
                // La clé est RepertoireSauvegarde.
				string sRepSauvegarde = Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireSauvegarde;

				//' Sauvegarde du fichier DATxxxx.TXT
				//' Appel de la méthode qui zippe

				this.FolderToZip = dirIn;
				// The setting is concatenated directly with a name that begins with a backslash,
				// so it must not end with one.
				this.ZipFileName = sRepSauvegarde + sFicSignDATIM;

                this.ZipFolder();

				//' Sauvegarde du fichier CNAMxxxx.TXT
				//' Appel de la méthode qui zippe

				this.FolderToZip = dirOut;
				this.ZipFileName = sRepSauvegarde + sFicSignCNAM;

				this.ZipFolder();
            }
            catch (Exception ex)
            {
                // Only the inner exception is kept as cause, so the stack of the zip error itself
                // survives only through its message.
                throw new commun.OException("Création du fichier de sauvegarde zip échouée" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Ajout d'un fichier dans la sauvegarde
        /// </summary>
        /// <param name="sDirIn"></param>
        /// <param name="sFicAAj"></param>
        public void AjoutSauvegarde(string sDirIn, string sFicAAj)
        {
            FileInfo infoFileIn = new FileInfo(sFicAAj);
            // Overwrites a file of the same name already in the target folder.
            File.Copy(infoFileIn.FullName, sDirIn + @"\" + infoFileIn.Name, true);
        }

        /// <summary>
        /// Méthode qui calcule la signature du fichier de sauvegarde.
        /// </summary>
		/// <exception CommunException></exception>
        public void CreaFicSignDatim(string[] zipSauvIn, string[] zipSauvOut)
        {
            ArrayList lstFic = new ArrayList();
            // The temporary folder name ends with a quote character; it must match what the
            // cleanup in the finally block deletes.
            string dirTemp = OConfCurr.sDirWks + @"\SCHEMA'";

			// Closed in the finally block, which also empties and removes the temporary folder
			// once the copy step has started.
			StreamWriter swOut = new StreamWriter(this.sFicSIGDATIM, false, Encoding.Default);


            lstFic.AddRange(zipSauvIn);
            lstFic.AddRange(zipSauvOut);

            if (!Directory.Exists(dirTemp))
            {
                Directory.CreateDirectory(dirTemp);
            }

			try
			{
				// On copie les fichiers à intégrer dans la signature dans un répertoire temp.
				for (int i = 0; i < lstFic.Count; i++)
				{
					// Paths listed under Mono are separated by '/'.
					string[] chaine = lstFic[i].ToString().Split('\\', '/');
					string fichier = chaine[chaine.Length - 1];

					// XML files ending in -01 or -VID and every .txt file are left out of the
					// signature, so SIGDATIM.txt and the anomaly report never feed the fingerprint.
					if (!fichier.EndsWith("-01.xml") && !fichier.EndsWith( "-VID.xml" )
						&&(!fichier.EndsWith(".txt")
					))
					{
					 
						 // File.Copy without overwrite throws if two inputs share a file name, since
						 // both land flat in the same temporary folder.
						 File.Copy(lstFic[i].ToString(), dirTemp + @"\" + fichier);
					}					
				}

                // On récupère les fichiers du répertoire temp.
                string[] lstFicIn = Directory.GetFiles(dirTemp);
		   
				//Tri alphabétique
                Array.Sort(lstFicIn);

				// Génération de la version
				sSngDATIM = UtilPOP.ControlIntegrite.CalculVersion(lstFicIn);
	
				swOut.WriteLine(sSngDATIM); // Signature des fichiers de la sauvegarde
				swOut.WriteLine( sSngCNAM ); // Signature du fichier CNAM produit
				// Written bare, with no label, as the third line of the signature file.
				swOut.WriteLine(nbNumerosAnonymes);
				swOut.WriteLine("Fichier de sauvegarde correspondant au traitement " + sNomSauvegarde);
				// Reads the anomaly report from the OUT list, so a missing report gives 0 rather
				// than an error.
				swOut.WriteLine("Nombre d'enregistrements rejetés pour non conformité : " + NbEnregRejetesNonConformes(zipSauvOut).ToString()); // Ligne ajoutée pour la version 7.3.9.0
				swOut.WriteLine("Version du logiciel utilisée : " + OConfCurr.RenvoiVersionLogiciel());
            }
			catch (Exception ex)
			{
				throw new commun.OException("Fonctionnement inapproprié" + Environment.NewLine + ex.Message, ex.InnerException);
			}
            finally
            {
                // Fermeture du flux
                swOut.Close();

                // Suppression du répertoire temp
                DirectoryInfo dirInfoTemp = new DirectoryInfo(dirTemp);
                FileInfo[] lstFicInfo = dirInfoTemp.GetFiles("*.*");

                foreach (FileInfo ficInfo in lstFicInfo)
                {
                    ficInfo.Delete();
                }

                // Directory.Delete without recursion requires the folder to be empty, hence the
                // file-by-file deletion above.
                Directory.Delete(dirTemp);
            }

            
        }

        /// <summary>
        /// Méthode qui lit le nombre d'enregistrements rejetés pour non-conformité dans fichier d'anomalies.
        /// </summary>
        /// <param name="sZipSauvOut">Tableau du contenu du répertoire OUT.</param>
        /// <returns>Le nombre d'enregistrements rejetés.</returns>
        public int NbEnregRejetesNonConformes(string[] sZipSauvOut)
        {
            // Recherche du fichier d'anomalies d'import
            string sFicAnomImport = string.Empty;

            // Only the first .txt file that exists and is not a save, signature or TRAME file is
            // read; with several candidates, the order of the array decides which one counts.
            for (int i = 0; i < sZipSauvOut.Length; i++)
                if ((sZipSauvOut[i].EndsWith(".txt"))
                    && (File.Exists(sZipSauvOut[i]))
                    && (!sZipSauvOut[i].EndsWith("_SAUV.txt"))
                    && (!sZipSauvOut[i].EndsWith("SIGDATIM.txt"))
		            && (!sZipSauvOut[i].EndsWith("TRAME.txt")))   
                {
                    sFicAnomImport = sZipSauvOut[i];
					break; // import d'un fichier anomalie unique 
                }


            // Récupération des nombres d'enregistrements non conformes du fichier d'anomalies d'import (si le fichier est trouvé).
            int nbEnregNonConformes = 0;
            string lineIn;

            if (sFicAnomImport != string.Empty)
            {
                using (StreamReader sr = new StreamReader(sFicAnomImport, Encoding.Default))
                {
                    while ((lineIn = sr.ReadLine()) != null)
                    {
                        if (lineIn.Contains("Nombre d'enregistrements rejetés pour non-conformité"))
                        {
                            // Split on the first space only, so the count is expected as the
                            // leading token, e.g. "12 Nombre d'enregistrements..." gives 12; any
                            // other layout of the matched line yields 0.
                            string[] libelleNb = lineIn.Trim().Split(new char[] { ' ' }, 2);
                            if ((libelleNb.Length > 1) && (Int32.TryParse(libelleNb[0], out nbEnregNonConformes)))
                                return nbEnregNonConformes;
                            else
                                return 0;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Dispose sert à libérer des objets dont la durée d'utilisation se limite à une méthode de la classe .
        /// => durée de vie limitée
        /// </summary>
        public void Dispose()
        {
            try
            {
                sFicSignDATIM = null;
                sFicSignCNAM = null;

                // Each registered file is deleted explicitly before the collection itself is
                // cleared.
                foreach (string fichier in tempFileCollection)
                {
                    File.Delete(fichier);
                }
                tempFileCollection.Delete();

				if (OConfCurr != null)
				{
					// Recursive delete of the whole IN save folder; it needs OConfCurr set, and a
					// missing folder throws.
					Directory.Delete(OConfCurr.sDirSauvIn, true);
				}


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion 

    } // OSauvegarde
}
