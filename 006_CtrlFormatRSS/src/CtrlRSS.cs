using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Windows.Forms;

namespace CtrlFormatRSS
{
    /// <summary>
    /// Classe qui contrôle le format du fichier RSS à charger dans GENRSA
    /// </summary>
    public class CtrlRSS
    {
        static string            _uneLigneRSS;               // Une ligne du fichier RSS
        static string            _derniereLigneLue;          // Permet de conserver le dernier RSS relu qui se distingue de l'ancien sur la clé RSS
        static ArrayList         _mesRSS;                    // Liste qui va recevoir toutes les RSS d'un RSS en cours de traitement
        static ArrayList         _mesRSSTraites;             // Liste qui va recevoir les RSS traités => à écrire dans le fichier RSS
        static string            _noRssPrecedent;            // Permet de concerver la clé précédente
        static StreamReader      _srIn          = null;      // Lecteur du fichier RSS en entrée
        static StreamWriter      _swOut         = null;      // Fichier RSS sortant
        static StreamWriter      _swLog         = null;      // Fichier de log d'éventuelles erreurs
        /// <summary>
        /// Counts every line read, so after the loop it equals the 1-based number of the last line;
        /// error messages compute line numbers from it.
        /// </summary>
        public static int        iNbLues        = 0;         // Nombre de RSS du fichier RSS vues par le programme
        public static int        iNbTransposees = 0;         // Nombre de RSS 119 transposées en 117
        public static int        iNbErreur      = 0;         // Nombre d'erreurs relevées dans le fichier RSS
        public static int        iNbIgnorees    = 0;         // Nombre d'autres RSS qui ne sont ni des 119, ni des 117
        public static bool       rssEnMajuscules=false;      // Permet de savoir si on a opté pour la mise en majuscules des RSS
        /// <summary>
        /// Read by TraiteRSS to shift its line numbering for the final group, which has no
        /// following line already read.
        /// </summary>
        private static bool      fin            = false;     // Indique que la fin du fichier RSS a été atteinte

        /// <summary>
        /// Fonction principale de la classe
        /// </summary>
        /// <param name="FichierIn">Le fichier RSS à contrôler</param>
        /// <param name="FichierOut">Le fichier RSS contrôlé</param>
        /// <param name="FicLog">le fichier de log</param>
        /// <returns></returns>
        public static bool CtrlFichierFormatRSS(string FichierIn, string FichierOut, string FicLog)
        {
            // Initialisations de variables qui vont concerner la classe entière
            iNbLues = 1;
            iNbTransposees = 0;
            iNbErreur   = 0;
            iNbIgnorees = 0;
            _uneLigneRSS = String.Empty;
            _derniereLigneLue = String.Empty;
            _mesRSS = new ArrayList();
            _mesRSSTraites = new ArrayList();

            // Variables partagées dans la classe entière
            string wdate    = "";
            string wnoRSS   = "";
            _noRssPrecedent = ""; 
            
            
            // Tous les énergumèness de flux
            _srIn   = new StreamReader(FichierIn, System.Text.Encoding.Default);
            try
            {
                _swOut  = new StreamWriter(FichierOut, false, System.Text.Encoding.Default);
                _swLog  = new StreamWriter(FicLog, false, System.Text.Encoding.Default);
            }
            catch
            {
                // A writer left from an earlier call is closed already; closing it again does nothing.
                _srIn.Close();
                if (_swOut != null)
                    _swOut.Close();
                throw;
            }

            try
            {
                fin=false;

                // Date effective à partir de laquelle acter les lettres 117 Arsenal ou 128 Génésis
                DateTime wDateEffective = new DateTime(2016,3,1);
                DateTime wDateDernRSS  = new DateTime();
                
                // Lecture de la première ligne du RSS
                _uneLigneRSS = _srIn.ReadLine();

                // The first line opens the first group; a file with fewer than 47 characters on
                // it, or an empty file (null line), ends in the outer catch.
                wnoRSS = _noRssPrecedent = _uneLigneRSS.Substring(Cst.Positions.Rss.noRss, Cst.Tailles.Rss.noRSS);
                _derniereLigneLue = _uneLigneRSS;
                _mesRSS.Add(_uneLigneRSS);
                
                while ((_uneLigneRSS = _srIn.ReadLine()) != null)
                {
                    iNbLues++;

                    wnoRSS = _uneLigneRSS.Substring(Cst.Positions.Rss.noRss, Cst.Tailles.Rss.noRSS);

                    // A change of summary number closes the previous group; its last line is still
                    // in _derniereLigneLue, while _uneLigneRSS already holds the first line of the
                    // next group.
                    if (wnoRSS != _noRssPrecedent)
                    {
                        // The exit date is taken from the last line of the group only; the line
                        // must be at least 110 characters long or Substring throws into the outer
                        // catch.
                        wdate = _derniereLigneLue.Substring(Cst.Positions.Rss.dateSortieUM, Cst.Tailles.Rss.dateSortieUM).Trim();
                        
                        // Both branches of this condition pass "117", because the version width
                        // constant is 3.
                        if (wdate == String.Empty)
                        {
                          // Le 119 n'a pas de date de sortie d'UM. On ne transpose pas le rss
                            TraiteRSS(_mesRSS, out _mesRSSTraites, Cst.Tailles.Rss.noVersionFormatRss == 3 ? "117" : "128"); // Toutes les lettres en 117
                            EcritRss();
                            ReinitBoucle();
                        }
                        else
                        {
                          // Contrôle de la présence d'une date dans le fichier RSS
                          try
                          {
                            // Expects exactly eight digits day-month-year, e.g. "01032016" gives 1
                            // March 2016 and so falls on or after the effective date.
                            wDateDernRSS = DateTime.ParseExact(wdate, "ddMMyyyy", null);
                          }
                          catch (Exception e)
                          {
                           // Erreur de la lecture de la date contenue dans le fichier RSS
                            string werrorMessage = "Ligne n°" + (iNbLues - 1) + " : erreur de format [" + _derniereLigneLue + "]" + Environment.NewLine;
                                   werrorMessage = werrorMessage  + "Erreur : " + e.Message + Environment.NewLine + Environment.NewLine;

                            _swLog.WriteLine(werrorMessage);
                            iNbErreur++;
                            // A group with an unreadable date is dropped whole: nothing from it is
                            // written, and the loop restarts with the line already read.
                            ReinitBoucle();
                            continue;
                          }
                          // Both branches currently pass "117"; the comparison decides nothing as
                          // long as the width constant stays 3.
                          if (wDateDernRSS >= wDateEffective)
                                TraiteRSS(_mesRSS, out _mesRSSTraites, "117"); // Toutes les lettres en 117
                          else
                                TraiteRSS(_mesRSS, out _mesRSSTraites, (Cst.Tailles.Rss.noVersionFormatRss == 3 ? "117" : "128")); // Le format 119 a disparu : toutes les lettres étaient en 117 à cette époque

                            EcritRss();
                            ReinitBoucle();
                        }
                    }
                    else
                    {
                        _derniereLigneLue = _uneLigneRSS;
                        _mesRSS.Add(_uneLigneRSS);
                    }
                }

                // Set before the last group is processed so TraiteRSS adjusts its line numbers for
                // it.
                fin = true;
                wdate = _derniereLigneLue.Substring(Cst.Positions.Rss.dateSortieUM, Cst.Tailles.Rss.dateSortieUM).Trim();
                if (wdate == String.Empty)
                {
                    TraiteRSS(_mesRSS, out _mesRSSTraites, Cst.Tailles.Rss.noVersionFormatRss == 3 ? "117" : "128");
                }
                else
                {
                  // Unlike inside the loop, a bad date here is logged but the group is still
                  // processed and written.
                  try
                  {

                    wDateDernRSS = DateTime.ParseExact(wdate, "ddMMyyyy", null);
                  }
                  catch (Exception e)
                  {
                    string werrorMessage = "Ligne n°" + iNbLues + " : erreur de format [" + _derniereLigneLue + "]" + Environment.NewLine;
                           werrorMessage = werrorMessage + "Erreur : " + e.Message + Environment.NewLine + Environment.NewLine;

                    _swLog.WriteLine(werrorMessage);
                    iNbErreur++;
                  }
                  if (wDateDernRSS >= wDateEffective)
                    TraiteRSS(_mesRSS, out _mesRSSTraites, "117"); // Toutes les lettres en 117
                  else
                        TraiteRSS(_mesRSS, out _mesRSSTraites, "117"); // Le format 119 a disparu : toutes les lettres étaient en 117 à cette époque
                }
                EcritRss();
                _mesRSS.Clear();
                _mesRSSTraites.Clear();

                // Returning false means the user chose to open the log; declining treats the file
                // as accepted despite errors.
                if (iNbErreur > 0)
                {
                    if (MessageBox.Show("Votre fichier RSS présente des erreurs, voulez-vous consulter le rapport d'erreur ? ", "GENRSA - Contrôle du format du fichier RSS", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        UtilCtrl.AfficheFichier(FicLog);
                        return false;
                    } else {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception se)
            {
                 // Any unexpected failure (short line, empty file, I/O error) stops the whole run;
                 // lines already written stay in the output.
                 string logError = "Ligne n°" + iNbLues + " : " + se.Message + Environment.NewLine + Environment.NewLine;
                        logError = logError + _derniereLigneLue;

                 _swLog.WriteLine(logError);
                 
                 MessageBox.Show(logError, "AGRAF - Contrôle du format du fichier RSS", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                 iNbErreur++;

                if (MessageBox.Show("Votre fichier RSS présente des erreurs, voulez-vous consulter le rapport d'erreur ? ", "AGRAF - Contrôle du format du fichier RSS", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    UtilCtrl.AfficheFichier(FicLog);
            
                }
                return false;
            }
            finally
            {
                    // Closing the writers flushes them; output and log are only complete after
                    // this block runs.
                    if (_srIn != null)
                        _srIn.Close();

                    if (_swOut != null)
                        _swOut.Close();

                    if (_swLog != null)
                        _swLog.Close();
            }
        }

        // Ré-initialisations de variables pour le traitement d'une nouvelle RSS
        private static void ReinitBoucle()
        {
            // Starts the next group with the line that triggered the change of summary number; it
            // must be called only after the previous group was written or dropped.
            _mesRSS.Clear();
            _mesRSS.Add(_uneLigneRSS);
            _mesRSSTraites.Clear();
            _noRssPrecedent   = _uneLigneRSS.Substring(Cst.Positions.Rss.noRss, Cst.Tailles.Rss.noRSS);
            _derniereLigneLue = _uneLigneRSS;
        }

        // Ecriture du/des lignes RSS(en 117) dans le fichier RSS
        private static void EcritRss()
        {
            foreach (string uneLigneRSS in _mesRSSTraites)
            {
                _swOut.WriteLine(uneLigneRSS);
            }
        }
        
        // Traitement de la RSS : tri des RSS et formatage
        private static void TraiteRSS(ArrayList mesRSSenEntree, out ArrayList mesRSSenSortie, string format)
        {
            ArrayList mesRSSArrangees = new ArrayList();
            string    format_maLigne  = null;
            string    formatCible     = null;
            string    logError        = string.Empty;
            int       compteRSS       = 0;

            compteRSS = mesRSSenEntree.Count;
            // For the final group no extra line has been read yet, so the count is
            // decremented once to keep line numbers aligned.
            if (fin)
                compteRSS--;

            foreach (string maLigne in mesRSSenEntree)
            {
                formatCible = maLigne;
                // Throws if the line is shorter than 12 characters; the outer catch then ends the
                // run.
                format_maLigne = maLigne.Substring(Cst.Positions.Rss.noVersionFormatRss).Substring(0, Cst.Tailles.Rss.noVersionFormatRss);
                if (format_maLigne != "117")
                {
                    logError = "Ligne n°" + (iNbLues - compteRSS).ToString() + " : format RSS non 117 [" + maLigne + "]" + Environment.NewLine;
                    _swLog.WriteLine(logError);

                    iNbErreur++;
                    compteRSS--;
                }
                else
                {
                    if (rssEnMajuscules)
                        formatCible = MiseEnMajuscule(maLigne);

                    // With format "117" and the filter above, this comparison is always equal, so
                    // every kept line is added once.
                    if (format_maLigne != format)
                    {
                        if (format == "117") // Toutes les rss sont traitées en 117
                        {
                            mesRSSArrangees.Add(formatCible);
                            iNbIgnorees++;
                        }
                    }
                    else
                    {
                        mesRSSArrangees.Add(formatCible);
                        iNbIgnorees++;
                    }

                    compteRSS--;
                }
            }

            mesRSSenSortie = mesRSSArrangees;
        }

        /// <summary>
        /// Uppercases the whole line, then puts back the unit number exactly as read, and the
        /// summary and stay numbers trimmed, uppercased and right-padded to 20. Needs at least 90
        /// characters.
        /// </summary>
        private static string MiseEnMajuscule(string rss)
        {
            string noUM      = string.Empty;
            string noRSS     = string.Empty;
            string numAdSej = string.Empty;

            noUM = rss.Substring(Cst.Positions.Rss.noUM, Cst.Tailles.Rss.noUM);
            noRSS = rss.Substring(Cst.Positions.Rss.noRss, Cst.Tailles.Rss.noRSS).Trim().ToUpper().PadRight(Cst.Tailles.Rss.noRSS, ' ');
            numAdSej = rss.Substring(Cst.Positions.Rss.noAdminSej, Cst.Tailles.Rss.noAdminSej).Trim().ToUpper().PadRight(Cst.Tailles.Rss.noAdminSej, ' ');

            rss = rss.ToUpper();

            // Remove then Insert of the same width keeps every later field at its offset.
            rss = rss.Remove(Cst.Positions.Rss.noUM, Cst.Tailles.Rss.noUM);
            rss = rss.Insert(Cst.Positions.Rss.noUM, noUM);

            rss = rss.Remove(Cst.Positions.Rss.noRss, Cst.Tailles.Rss.noRSS);
            rss = rss.Insert(Cst.Positions.Rss.noRss, noRSS);

            rss = rss.Remove(Cst.Positions.Rss.noAdminSej, Cst.Tailles.Rss.noAdminSej);
            rss = rss.Insert(Cst.Positions.Rss.noAdminSej, numAdSej);

            return rss;
        }

        /// <summary>
        /// Met le fichier RSF à la place du fichier RSS pour un envoi automatique dans l'arsenal
        /// </summary>
        /// <param name="FichierIn"></param>
        /// <param name="FichierOut"></param>
        public static void CtrlFichierFormatRSF(string FichierIn, string FichierOut)
        {
            string line;
            _srIn   = new StreamReader(FichierIn, System.Text.Encoding.Default);
            try
            {
                _swOut  = new StreamWriter(FichierOut, false, System.Text.Encoding.Default);
            }
            catch
            {
                _srIn.Close();
                throw;
            }

            try
            {
                while ((line = _srIn.ReadLine()) != null)
                {
                    if (line.Length == 168)
                        _swOut.WriteLine(line + String.Empty.PadLeft(19, ' '));
                    else
                        _swOut.WriteLine(line);
                }
            }
            catch (Exception s)
            {
                 MessageBox.Show(s.Message);
            }
            finally
            {
                if (_srIn != null)
                    _srIn.Close();

                if (_swOut != null)
                    _swOut.Close();
            }
        }
    }
}
