using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace any2cvs
{
    /// <summary>
    /// Conversion d'un fichier à largeur fixe en fichier délimité et sa description.
    /// Le fichier de format (.fmt) est celui du projet : une racine &lt;format&gt; dont les
    /// &lt;champ libelle="..."&gt; portent chacun une &lt;taille&gt;, dans l'ordre de
    /// l'enregistrement. Chaque ligne est découpée selon ces tailles, chaque zone débarrassée de
    /// ses blancs, et écrite avec ';' entre les zones dans sDossier, sous le nom de sFicIni avec
    /// l'extension .csv. sFicIni (umimport.ini), dans sDossier, décrit ce fichier comme le lit
    /// BDLib.ImporterFichier : une section [nom du fichier délimité], ColNameHeader=False,
    /// Format=Delimited(;), CharacterSet=ANSI, puis Coln=libelle Char Width taille. Un champ sans
    /// libellé (zone de remplissage) est sauté. Retourne le nombre de lignes écrites.
    /// </summary>
    public class AnyToCvs
    {
        public int lance_any2cvs(string sFichier, string sFicIni, string sDossier, string sFicFmt)
        {
            List<KeyValuePair<string, int>> lChamps = new List<KeyValuePair<string, int>>();
            XmlDocument oFmt = new XmlDocument();
            oFmt.XmlResolver = null;
            oFmt.Load(sFicFmt);
            foreach (XmlElement oChamp in oFmt.DocumentElement.SelectNodes("champ"))
            {
                lChamps.Add(new KeyValuePair<string, int>(oChamp.GetAttribute("libelle").Trim(), Convert.ToInt32(oChamp["taille"].InnerText.Trim())));
            }

            string sNomCsv = Path.GetFileNameWithoutExtension(sFicIni) + ".csv";
            int iNbLignes = 0;
            using (StreamReader oLecteur = new StreamReader(sFichier, Encoding.Default))
            using (StreamWriter oCsv = new StreamWriter(Path.Combine(sDossier, sNomCsv), false, Encoding.Default))
            {
                string sLigne;
                while ((sLigne = oLecteur.ReadLine()) != null)
                {
                    if (sLigne.Trim().Length == 0)
                    {
                        continue;
                    }
                    List<string> lZones = new List<string>();
                    int iPos = 0;
                    foreach (KeyValuePair<string, int> oChamp in lChamps)
                    {
                        if (oChamp.Key.Length > 0)
                        {
                            string sZone = iPos < sLigne.Length ? sLigne.Substring(iPos, Math.Min(oChamp.Value, sLigne.Length - iPos)) : string.Empty;
                            lZones.Add(sZone.Trim());
                        }
                        iPos += oChamp.Value;
                    }
                    oCsv.WriteLine(string.Join(";", lZones.ToArray()));
                    iNbLignes++;
                }
            }

            using (StreamWriter oIni = new StreamWriter(Path.Combine(sDossier, sFicIni), false, Encoding.Default))
            {
                oIni.WriteLine("[" + sNomCsv + "]");
                oIni.WriteLine("ColNameHeader=False");
                oIni.WriteLine("Format=Delimited(;)");
                oIni.WriteLine("CharacterSet=ANSI");
                int iCol = 1;
                foreach (KeyValuePair<string, int> oChamp in lChamps)
                {
                    if (oChamp.Key.Length > 0)
                    {
                        oIni.WriteLine("Col" + iCol + "=" + oChamp.Key + " Char Width " + oChamp.Value);
                        iCol++;
                    }
                }
            }
            return iNbLignes;
        }
    }
}
