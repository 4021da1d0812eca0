using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using commun;
using configuration.format;
using Ini;

namespace configuration
{
	/// <summary>
	/// Description résumée de OGestionInterface.
	/// </summary>
	public class OGestionInterface
	{
		private OConfig oConfCurr;
		/// <summary>
		/// OConfiguration en cours
		/// </summary>
		public OConfig OConfCurr
		{
			get {return oConfCurr;}
			set{oConfCurr = value;}
		}
		private IniFile oFichierIni;
		
		#region constructeur/destructeur
		
		/// <summary>
		/// Constructeur de la classe OGestionInterface
		/// </summary>
		public OGestionInterface()
		{
		}// Constructeur
		
		#endregion
		
		#region fonctions publiques

		/// <summary>
		/// Créer la période suivant la configuration chargée
		/// </summary>
		/// <param name="OPeriode">combobox des périodes</param>
		/// <param name="OAnnee">combobox des années</param>
		public void CreaPeriode(System.Windows.Forms.ComboBox OPeriode, System.Windows.Forms.ComboBox OAnnee)
		{
			string sPeriode = string.Empty;
			string sType = string.Empty;
			int iNbPeriodes = 0;

			try
			{
				OPeriode.Items.Clear();

				sPeriode = RecupPeriodeRef();

				// Any reference period other than these three values falls back to the third, so a
				// missing setting still gives a usable step.
				if (sPeriode!=StringTable.StringTable.Get(41456)&&sPeriode!=StringTable.StringTable.Get(41462)&&sPeriode!=StringTable.StringTable.Get(41468))
				{
					sPeriode = StringTable.StringTable.Get(41468);
				}
				sType = RenvoiType(sPeriode);

				iNbPeriodes = Convert.ToInt32(sPeriode);

				for(int iIndexPeriode=0; iIndexPeriode < OFmtInterface.Mois.Length; iIndexPeriode+=iNbPeriodes)
				{
					// Each entry ends at month iIndexPeriode+iNbPeriodes, which DaysInMonth
					// requires to be 1 to 12, so the step must divide the length of Mois. With a
					// step of 3 and twelve months, indices 0, 3, 6 and 9 give end months 3, 6, 9
					// and 12, numbered 1 to 4. The year combo box must already be filled, or
					// reading its value throws.
					OPeriode.Items.Add("" + StringTable.StringTable.Get(41474) + OFmtInterface.Mois[0] + StringTable.StringTable.Get(41492) + DateTime.DaysInMonth(Convert.ToInt32(RenvoiAnnee(OAnnee)), iIndexPeriode+iNbPeriodes)+StringTable.StringTable.Get(17340)+OFmtInterface.Mois[iIndexPeriode+iNbPeriodes-1]+StringTable.StringTable.Get(41504)+sType+Convert.ToString((iIndexPeriode+iNbPeriodes)/iNbPeriodes)+StringTable.StringTable.Get(41512));
				} //for
				// This entry must stay last, because RenvoiPer returns 0 when the last item is
				// selected.
				OPeriode.Items.Add(StringTable.StringTable.Get(41518)+sType+StringTable.StringTable.Get(41556));

			} // try
			catch(Exception ex)
			{
				// Only the caught exception's message is kept; the exception passed on is its
				// inner exception, which may be null.
				throw new OException(StringTable.StringTable.Get(41564)+Environment.NewLine+ex.Message,ex.InnerException);
			} // catch
		
		}// CreaPeriode

		/// <summary>
		/// Créer les années pour le paramétrage de l'application
		/// </summary>
		/// <param name="OAnnee">combobox des années</param>
		public void CreaAnnee(System.Windows.Forms.ComboBox OAnnee)
		{
			int iAnneeRef = 0;
			try
			{
				iAnneeRef = Convert.ToInt32(RecupAnneeRef());
				
				// The range runs from the reference year through next year inclusive. If the
				// reference year is later than that, nothing is added. Items are appended without
				// clearing, so each call adds the range again.
				for (int iIndexAnnee=iAnneeRef; iIndexAnnee <= (DateTime.Now.Year+1); iIndexAnnee++)
				{
					OAnnee.Items.Add(iIndexAnnee.ToString());
				} // for
			} // try
			catch(Exception ex)
			{
				throw new OException(StringTable.StringTable.Get(41674)+Environment.NewLine+ex.Message,ex.InnerException);
			} //catch

		}//CreaAnnee
		
		/// <summary>
		/// renvoie la période de référence pour le traitement
		/// </summary>
		/// <returns></returns>
		string RecupPeriodeRef()
		{
			return RecupVariableSetting(StringTable.StringTable.Get(41780));
		}// RecupPeriodeRef

		/// <summary>
		/// renvoie l'année de référence pour le traitement
		/// </summary>
		/// <returns></returns>
		string RecupAnneeRef()
		{
			return RecupVariableSetting(StringTable.StringTable.Get(41798));
		}// RecupAnneeRef

		/// <summary>
		/// Renvoi le type de période depuis la configuration
		/// </summary>
		/// <param name="sPeriode">période de référence</param>
		/// <returns>renvoie le type de période depuis la configuration</returns>
		string RenvoiType(string sPeriode)
		{
		 	string sType = string.Empty;
			if (sPeriode == StringTable.StringTable.Get(41462))
			{
				sType = StringTable.StringTable.Get(41820);
			}
			else if (sPeriode == StringTable.StringTable.Get(41456))
			{
				sType = StringTable.StringTable.Get(41826);
			}
			else
			{
				sType=StringTable.StringTable.Get(41832);
			}

			return sType;	
		} // RenvoiType

		/// <summary>
		/// Renvoi l'année du combobox
		/// </summary>
		/// <param name="OAnnee">combobox des années</param>
		/// <returns></returns>
		public string RenvoiAnnee(System.Windows.Forms.ComboBox OAnnee)
		{
			return RenvoiValeurCombo(OAnnee);
		} // RenvoiAnnee
		
		/// <summary>
		/// Renvoi le num de période correspondant du combobox
		/// </summary>
		/// <param name="OPeriode">combobox des périodes</param>
		/// <returns></returns>
		public string RenvoiPer(System.Windows.Forms.ComboBox OPeriode)
		{
			string sCurrPeriode = OPeriode.Text;
			int iCurrPeriode;
			string sPeriode = RecupPeriodeRef();

			// Same fallback as CreaPeriode, so the step is the one the list was built with.
			if (sPeriode!=StringTable.StringTable.Get(41456)&&sPeriode!=StringTable.StringTable.Get(41462)&&sPeriode!=StringTable.StringTable.Get(41468))
			{
				sPeriode = StringTable.StringTable.Get(41468);
			}

			if(sCurrPeriode.Trim()!=string.Empty && OPeriode.Items.Contains(sCurrPeriode))
			{
				// The result is the last month of the chosen period. With a step of 3, the third
				// item (index 2) gives 9. Typed text that matches an item takes priority over
				// SelectedIndex.
				iCurrPeriode = (OPeriode.Items.IndexOf(sCurrPeriode)+1)*Convert.ToInt32(sPeriode);
			} // if
			else
			{
				iCurrPeriode = (OPeriode.SelectedIndex+1)*Convert.ToInt32(sPeriode);
			} // else

			if(iCurrPeriode<0)
			{
				iCurrPeriode=1;
			} // if

			// Only the selection is checked here, not the text, so typed text matching the last
			// item does not give 0.
			if (OPeriode.SelectedIndex==OPeriode.Items.Count - 1)
			{
				iCurrPeriode=0;
			} // if
			
			return iCurrPeriode.ToString();
			
		} // RenvoiPer
		
		/// <summary>
		/// Renvoi le libellé de la période depuis le combobox
		/// </summary>
		/// <param name="OPeriode">combobox des périodes</param>
		/// <returns></returns>
		public string RenvoiPerLib(System.Windows.Forms.ComboBox OPeriode)
		{
			return RenvoiValeurCombo(OPeriode);
		} // RenvoiPerLib
		
		/// <summary>
		/// renvoie la variable trouvée dans le fichier ini de configuration
		/// </summary>
		/// <param name="sParametre">variable à trouver dans le fichier ini</param>
		/// <returns></returns>
		public string RenvoiVariableIni(string sParametre)
		{
			// The INI file is opened once, from OConfCurr as it is at the first call. OConfCurr
			// must be set by then. Later changes apply only after Dispose clears the cache.
			if(oFichierIni==null)
				oFichierIni = new IniFile(OConfCurr.IniFile);

			return oFichierIni.IniReadValue(StringTable.StringTable.Get(41838),sParametre);
		} // RenvoiVariableIni

		/// <summary>
		/// écrit ou modifie la variable trouvée dans le fichier ini de configuration
		/// </summary>
		/// <param name="sParametre">variable à écrire</param>
		/// <param name="sValeur">valeur de la variable</param>
		public void EcritVariableIni(string sParametre, string sValeur)
		{
			if(oFichierIni==null)
				oFichierIni = new IniFile(OConfCurr.IniFile);
			
			oFichierIni.IniWriteValue(StringTable.StringTable.Get(41838),sParametre, sValeur);
		} // EcritVariableIni
		
		#endregion
		
		#region fonctions privées

		/// <summary>
		/// renvoi la valeur du combobox soit en mémoire soit en chargement
		/// </summary>
		/// <param name="OCombo">combobox</param>
		/// <returns></returns>
		private string RenvoiValeurCombo(System.Windows.Forms.ComboBox OCombo)
		{
			string sValeur = OCombo.Text;
			int iIndex = OCombo.SelectedIndex;

			// Matching text wins. With no selection, the first item is used, which throws if the
			// list is empty.
			if(sValeur.Trim()!=string.Empty && OCombo.Items.Contains(sValeur))
			{
				sValeur = OCombo.Items[OCombo.Items.IndexOf(sValeur)].ToString();
			} // if
			else if (iIndex<0)
			{
				sValeur = OCombo.Items[0].ToString();
			}//if
			else 
			{
				sValeur = OCombo.Items[OCombo.SelectedIndex].ToString();
			} // else
			
			return sValeur;
		} // RenvoiValeurCombo
		
		#endregion

		#region fonctions partagees

		/// <summary>
		/// renvoi la couleur de fond en cours ou celle du fichier de configuration
		/// </summary>
		/// <returns></returns>
		public System.Drawing.Color RecupBackGrdCfg()
		{
			System.Drawing.Color oCouleurFond = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
			try
			{
				string sMonBackGround = RecupVariableSetting(StringTable.StringTable.Get(41852));
				string[] MesBackGround = sMonBackGround.Split(',');
				// The setting is expected as "r,g,b" with each part from 0 to 255, for example
				// "240,240,255". Parts after the third are ignored. A missing value, too few parts
				// or an out-of-range part falls back to the Control colour.
				oCouleurFond = Color.FromArgb(Convert.ToByte(MesBackGround[0]), Convert.ToByte(MesBackGround[1]), Convert.ToByte(MesBackGround[2]));
			} // try
			catch{}
			return oCouleurFond;
		} // RecupBackGrdCfg
		
		/// <summary>
		/// Renvoie la valeur du paramètre récupéré dans la configuration
		/// </summary>
		/// <param name="sBalise"></param>
		/// <returns></returns>
		public string RecupVariableSetting(string sBalise)
		{
			// Returns null when the key is absent.
			return ConfigurationManager.AppSettings[sBalise];
		} // RecupVariableSetting
		
		#endregion
		
		#region Dispose

		/// <summary>
		/// Permet de libérer les ressources occupées par la base lorsqu'elle n'est plus utilisée et de vider la liste des tables consultées
		/// </summary>
		public void Dispose()
		{
			oFichierIni = null;
		} // Dispose

		#endregion

	} // class OGestionInterface
}
