using System;
using System.Text;
using System.IO;
using System.Globalization;


namespace Padder
{
    public class PadderMCO
    {
        /// <summary>
        /// Rewrites the file in place. The input is first copied to a ".tmp.txt" file, which is
        /// read while the original path is overwritten. The temp file is deleted only on success,
        /// so after a failure it still holds the unchanged input.
        /// bDialyse is the caller's dialysis mode; nothing says what it changes, so the layout is the same.
        /// </summary>
        public void PadRSA(string sFichierIn, string Annee, bool bDialyse)
        {
            System.IO.File.Copy(sFichierIn, sFichierIn + ".tmp.txt", true);

            StreamReader _SRFichier = new System.IO.StreamReader(sFichierIn + ".tmp.txt", Encoding.Default);
            StreamWriter _SWFichier = null;

            try
            {
                _SWFichier = new StreamWriter(sFichierIn, false, Encoding.Default);

                // Format code written at positions 10 to 12 of each output line. "220" is used
                // when Annee is "2013", otherwise "219".
                string strFormat = "219";
                string sLigne;
                string strLigneTransposee = string.Empty;

                if (Annee == "2013")
                {
                    strFormat = "220";
                }
                else
                {
                    strFormat = "219";
                }

                //boucle de lecture des lignes du RSA
                while ((sLigne = _SRFichier.ReadLine()) != null)
                {

                    //Si le format (position 10 à 12 ) de la ligne du RSA est différent de 2XX aller à la fonction TransposeRSA() pour réaliser la transposition
                    if (sLigne.Substring(9, 3) != strFormat)
                    {
                        // Lines that already carry the target code are copied unchanged. Any other
                        // code means the line is in the older layout and is rebuilt.
                        TransposeRSA(sLigne, out strLigneTransposee, strFormat);
                    }
                    else
                    {
                        strLigneTransposee = sLigne;
                    }
                    //on écrit la ligne
                    _SWFichier.WriteLine(strLigneTransposee);
                }

                _SRFichier.Close();
                _SWFichier.Close();

                System.IO.File.Delete(sFichierIn + ".tmp.txt");

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Close was already called on the success path. Calling it again on a closed
                // reader or writer does nothing, so this only matters when an exception skipped
                // the earlier calls.
                if (_SRFichier != null)
                {
                    _SRFichier.Close();
                }
                if (_SWFichier != null)
                {
                    _SWFichier.Close();
                }
            }
        }


        /// <summary>
        /// Rebuilds one line into the target layout. Two blanks are inserted, a 6-space block is
        /// added, and each act grows from 40 to 58 characters. The act counts are read from the
        /// line itself, so a non-numeric count throws from Convert.ToInt32, and a line shorter than
        /// the computed offsets throws from Substring.
        /// </summary>
        private void TransposeRSA(string sLigneIn, out string sLigneOut, string Format)
        {

            //initialisation output
            sLigneOut = "";

            StringBuilder _SBLIgneOUT;
            int Nbacte = 0;
            int Nbasym = 0;

            try
            {
                // The output is the input up to index 108 with the format code swapped in, then
                // one blank, input 108 to 122, six blanks, and input 123 to 215. Those fixed parts
                // shift later input positions by 7 characters in the output.
                _SBLIgneOUT = new StringBuilder("");
                //partie fixe RSA,N° FINESS établissement, Annee du RSA, Mois de sortie, code postal du 
                //service producteur
                _SBLIgneOUT.Append(sLigneIn.Substring(0, 9));
                //Format
                _SBLIgneOUT.Append(Format);
                //partie fixe RSA,N° FINESS établissement, Annee du RSA, Mois de sortie, code postal du 
                //service producteur
                _SBLIgneOUT.Append(sLigneIn.Substring(12, 96));
                //Espace Format
                _SBLIgneOUT.Append(" ");
                //date de début et Mode de sortie du RUM
                _SBLIgneOUT.Append(sLigneIn.Substring(108, 15));
                //6 espaces (le type de valorisation)
                _SBLIgneOUT.Append("      ");
                //diagnostic principal et le mode entree du RUM
                _SBLIgneOUT.Append(sLigneIn.Substring(123, 93));
                //recuperation du Nb d'actes
                Nbacte = Convert.ToInt32(sLigneIn.Substring(50, 2));
                //recuperation du Nb d'actes Asymétriques
                Nbasym = Convert.ToInt32(sLigneIn.Substring(123, 1));
                //7 postions affichant 1 acte
                _SBLIgneOUT.Append(sLigneIn.Substring(216, 7 * Nbasym));
                //pour chaque acte: Nbacte
                for (int i = 0; i < Nbacte; i++)
                {
                    //pour chaque acte
                    _SBLIgneOUT.Append(sLigneIn.Substring(216 + 7 * Nbasym + i * 40, 24));
                    //9 blancs
                    _SBLIgneOUT.Append("         ");
                    //pour chaque acte
                    _SBLIgneOUT.Append(sLigneIn.Substring(216 + 7 * Nbasym + i * 40 + 24, 8));
                    //9 blancs
                    _SBLIgneOUT.Append("         ");
                    //pour chaque acte
                    _SBLIgneOUT.Append(sLigneIn.Substring(216 + 7 * Nbasym + i * 40 + 32, 8));
                }

                //Le restant de la ligne:Indic de sortie Moisvalo Moisvalo3 CPStation Flag EDS Cons EXB NNCH CHAD HAVC POSCHAD NN (…)
                _SBLIgneOUT.Append(sLigneIn.Substring(216 + 7 * Nbasym + 40 * Nbacte));

                // On ajoute le reste de la ligne transposée
                sLigneOut = _SBLIgneOUT.ToString();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same in-place rewrite through a ".tmp.txt" copy as PadRSA. Here lines are checked by
        /// length only: 216 expected when Annee is "2013", 214 otherwise.
        /// </summary>
        public void PadANO(string sFichierIn, string Annee)
        {
            System.IO.File.Copy(sFichierIn, sFichierIn + ".tmp.txt", true);

            StreamReader _SRFichier = new System.IO.StreamReader(sFichierIn + ".tmp.txt", Encoding.Default);
            StreamWriter _SWFichier = null;
            try
            {
                _SWFichier = new StreamWriter(sFichierIn, false, Encoding.Default);
                int iLongueurAttendue = 216;
                string sLigne;
                string strLigneTransposee = string.Empty;
                

                if (Annee == "2013")
                {
                    iLongueurAttendue = 216;
                }
                else
                {
                    iLongueurAttendue = 214;
                }

                //boucle de lecture des lignes du DA
                while ((sLigne = _SRFichier.ReadLine()) != null)
                {
                    //on vérifie que la ligne à la longueur attendue
                    if (sLigne.Length != iLongueurAttendue)
                    {
                        //on pad la ligne uniquement si le numero de dossier a 9 caractères au lieu de 8
                        TransposeANO(sLigne, out strLigneTransposee);

                        //on écrit la ligne
                        _SWFichier.WriteLine(strLigneTransposee);
                    }
                    else
                    {
                        _SWFichier.WriteLine(sLigne);
                    }

                }

                _SRFichier.Close();
                _SWFichier.Close();

                System.IO.File.Delete(sFichierIn + ".tmp.txt");


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (_SRFichier != null)
                {
                    _SRFichier.Close();
                }
                if (_SWFichier != null)
                {
                    _SWFichier.Close();
                }
            }
        }

        /// <summary>
        /// Inserts "00" after the first 28 characters and keeps only the next 186. The result is
        /// always 216 characters, and characters past index 213 of the input are dropped. An input
        /// shorter than 214 characters makes Substring throw.
        /// </summary>
        private void TransposeANO(string sLigneIn, out string sLigneOut)
        {
           //initialisation output
            sLigneOut = "";

            StringBuilder _SBLIgneOUT;

            try
            {
                _SBLIgneOUT = new StringBuilder("");
                //On recupère la suite de la ligne originale en excluant ce qui suit numéro de dossier
                _SBLIgneOUT.Append(sLigneIn.Substring(0, 28));
                //On transpose le numéro de dossier à 8 caractères
                _SBLIgneOUT.Append("00");

                //On recupère la suite de la ligne originale
                _SBLIgneOUT.Append(sLigneIn.Substring(28, 186));

                // On ajoute le reste de la ligne transposée
                sLigneOut = _SBLIgneOUT.ToString();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Rebuilds one 2013 RSFA line of the given type. For B, C, H, I, M and P, the first 21
        /// characters are kept, then a 5-character day count computed from the date at a
        /// type-specific offset, then the characters between index 21 and that date. Anything after
        /// the date is dropped. For example, a B line gives 21 + 5 + 90 = 116 characters. An
        /// unlisted type returns only the first 21 characters.
        /// </summary>
        private void TransposRSFA_BCHIMP(string type, string sLigneIn, out string sLigneOut, string DatEntreeRSFA)
        {
            //initialisation output
            sLigneOut = "";

            StringBuilder _SBLIgneOUT;

            try
            {
                _SBLIgneOUT = new StringBuilder("");
                //partie fixe RSA,N° FINESS établissement, Annee du RSA, Mois de sortie, code postal du 
                //service producteur
                _SBLIgneOUT.Append(sLigneIn.Substring(0, 21));

                switch (type)
                {
                    //calcul de la duree de sejour que le patient a passé dans l'etablissement pour un age de nouveau-né exprimé en nombre de jours
                    case "A":
                        // Type A is rebuilt from scratch. The 21 characters appended above are
                        // discarded, and the 8-character entry date at index 107 is removed, so
                        // the output is input 0 to 106 followed by input 115 to 146.
                        _SBLIgneOUT = new StringBuilder("");
                        //partie fixe RSA,N° FINESS établissement, Annee du RSA, Mois de sortie, code postal du 
                        //service producteur, type lignes, date d'entree un chiffre pour ACTCAM
                        _SBLIgneOUT.Append(sLigneIn.Substring(0, 107));
                        //on ajoute la fin de la ligne A 
                        _SBLIgneOUT.Append(sLigneIn.Substring(115, 32));
                        break;
                    //calcul des 4 formats d'age du B
                    //Jour en 8
                    //Mois en 8
                    //Annee en jour: 10 alors que FI 2013 prevoi FH33 SHIFT(P65C5):5 et non 10
                    //Année: 4
                    case "B":

                        // DatEntreeRSFA comes from the last A line read. If it is empty or not a
                        // valid date, the count is 5 blanks.
                        _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(111, 8)));
                        _SBLIgneOUT.Append(sLigneIn.Substring(21, 90));

                        break;

                    case "C":
                        //on ajoute le nombre de jour pour l'age de parturient exprimé en jours
                        _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(99, 8)));
                        //on ajoute la fin de la ligne C
                        _SBLIgneOUT.Append(sLigneIn.Substring(21, 78));
                        break;
                    case "H":
                        //on ajoute les nombres de jours pour l'age de nouveau-né exprimé en jours
                        _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(73, 8)));
                        //on ajoute la fin de la ligne H 
                        _SBLIgneOUT.Append(sLigneIn.Substring(21, 52));
                        break;

                    case "I":
                        //on ajoute les nombres de jours pour l'age gestationnel exprimé en jours
                        _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(45, 8)));
                        //on ajoute la fin de la ligne 
                        _SBLIgneOUT.Append(sLigneIn.Substring(21, 24));
                        break;

                    case "M":
                        //on ajoute les nombres de jours pour l'age gestationnel exprimé en jours
                        _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(89, 8)));
                        //on ajoute la fin de la ligne 
                        _SBLIgneOUT.Append(sLigneIn.Substring(21, 68));
                        break;

                    case "P":
                        //on ajoute les nombres de jours pour l'age gestationnel exprimé en jours
                        _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(80, 8)));
                        //on ajoute la fin de la ligne 
                        _SBLIgneOUT.Append(sLigneIn.Substring(21, 59));
                        break;
                }
                // On ajoute le reste de la ligne transposée
                sLigneOut = _SBLIgneOUT.ToString();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Retourne le nobre de jours entre deux dtes en forma 5 caractères avec signe
        /// </summary>
        /// <param name="date1"></param>
        /// <param name="date2"></param>
        /// <returns></returns>
        public static string NbJoursEntre2Dates(string date1, string date2)
        {
            DateTime db_sdate;
            DateTime db_edate;
            //date1 = Dateentrée
            //date2 = date a comparer
            if (DateTime.TryParseExact(date1, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out db_sdate) && DateTime.TryParseExact(date2, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out db_edate))
            {
                TimeSpan span = db_edate - db_sdate;

                // The value is clamped so it always fits in 5 characters. Negative values keep one
                // character for the sign, hence the -9999 lower bound.
                if (span.Days < -9999)
                {
                    return "-9999";
                }
                else if (span.Days > 99999)
                {
                    return "99999";
                }
                else
                {
                    // PadLeft pads with spaces and never truncates. The clamping above keeps the
                    // length at exactly 5.
                    return span.Days.ToString().PadLeft(5);
                }

            }
            return "".PadLeft(5);
        }

        /// <summary>
        /// Rebuilds an L line. Each of the five 8-character dates at indices 112, 120, 128, 136 and
        /// 144 becomes a 5-character day count placed before its 16-character group, and the
        /// original date block is dropped. The output is 38 + 5 × 5 + 4 × 16 + 10 = 137 characters,
        /// and the input must be at least 152 characters long.
        /// </summary>
        private void TransposRSFA_L(string sLigneIn, out string sLigneOut, string DatEntreeRSFA)
        {
             //initialisation output
            sLigneOut = "";
            StringBuilder _SBLIgneOUT;

            try
            {
                _SBLIgneOUT = new StringBuilder("");
                //la partie de la ligne original qui ne doit pas etre modifiée.
                _SBLIgneOUT.Append(sLigneIn.Substring(0, 38));
                //on ajoute les nombres de jours pour l'age gestationnel exprimé en jours
                _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(112, 8)));
                //La partie à supprimer dans l'original Zone L03: date de debut de la DP (jjmmaaaa) et recopie le mode de sortie
                _SBLIgneOUT.Append(sLigneIn.Substring(38, 16));
                //on ajoute les nombres de jours pour l'age gestationnel exprimé en jours
                _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(120, 8)));
                //La partie à supprimer dans l'original Zone L03: date de debut de la DP (jjmmaaaa) et recopie le mode de sortie
                _SBLIgneOUT.Append(sLigneIn.Substring(54, 16));
                //on ajoute les nombres de jours pour l'age gestationnel exprimé en jours
                _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(128, 8)));
                //La partie à supprimer dans l'original L03: date de debut de la DP (jjmmaaaa) et recopie le mode de sortie
                _SBLIgneOUT.Append(sLigneIn.Substring(70, 16));
                //on ajoute les nombres de jours pour l'age gestationnel exprimé en jours
                _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(136, 8)));
                //La partie à supprimer dans l'original Zone L03: date de debut de la DP (jjmmaaaa) et recopie le mode de sortie
                _SBLIgneOUT.Append(sLigneIn.Substring(86, 16));
                //on ajoute les nombres de jours pour l'age gestationnel exprimé en jours
                _SBLIgneOUT.Append(NbJoursEntre2Dates(DatEntreeRSFA, sLigneIn.Substring(144, 8)));
                //La partie restante  de la ligne original 
                _SBLIgneOUT.Append(sLigneIn.Substring(102, 10));

                // On ajoute le reste de la ligne transposée
                sLigneOut = _SBLIgneOUT.ToString();

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// methode permettant d'une part de selctionner le format du RSA d'entrée et,
        /// suivant le cas, d'envoyer la bonne ligne a trauiter à la fonction Transpos
        /// </summary>
        /// <param name="sFichierIn"></param>
        /// <param name="Annee"></param>
        public void PadRSFA(string sFichierIn, string Annee)
        {
            StreamReader _SRFichier = null;
            StreamWriter _SWFichier = null;
            try
            {
                // Opening the streams inside the try, after null initialization, lets the finally
                // block close whatever was actually opened.
                System.IO.File.Copy(sFichierIn, sFichierIn + ".tmp.txt", true);

                _SRFichier = new System.IO.StreamReader(sFichierIn + ".tmp.txt", Encoding.Default);
                _SWFichier = new StreamWriter(sFichierIn, false, Encoding.Default);
                ////les données du RSFA ont besoin d'être transposées par rapport à la nouvelle structure
                //uniquement s'il ne font pas parti de la version 2014
                if (Annee == "2013")
                {
                    string sLigne;
                    string strLigneTransposee = string.Empty;
                    string DatEntreeRSFA = string.Empty;
                    //boucle de lecture des lignes du fichier RSFA
                    while ((sLigne = _SRFichier.ReadLine()) != null)
                    {
                        //trouver la valeur du type de ligne de Fichier RSFA: si A 
                        switch (sLigne.Substring(10, 1))
                        {
                            case "A":
                                //recuperer de la partie correspondant a la L01 la date d'entree la date d'entree du sejour
                                DatEntreeRSFA = sLigne.Substring(107, 8);
                                TransposRSFA_BCHIMP("A", sLigne, out strLigneTransposee, "");
                                //on écrit la ligne
                                _SWFichier.WriteLine(strLigneTransposee);
                                break;
                            case "B":
                                TransposRSFA_BCHIMP("B", sLigne, out strLigneTransposee, DatEntreeRSFA);
                                //on écrit la ligne
                                _SWFichier.WriteLine(strLigneTransposee);
                                break;
                            case "C":
                                TransposRSFA_BCHIMP("C", sLigne, out strLigneTransposee, DatEntreeRSFA);
                                //on écrit la ligne
                                _SWFichier.WriteLine(strLigneTransposee);
                                break;
                            case "H":
                                TransposRSFA_BCHIMP("H", sLigne, out strLigneTransposee, DatEntreeRSFA);
                                //on écrit la ligne
                                _SWFichier.WriteLine(strLigneTransposee);
                                break;
                            case "I":
                                TransposRSFA_BCHIMP("I", sLigne, out strLigneTransposee, DatEntreeRSFA);
                                //on écrit la ligne
                                _SWFichier.WriteLine(strLigneTransposee);
                                break;
                            case "M":
                                TransposRSFA_BCHIMP("M", sLigne, out strLigneTransposee, DatEntreeRSFA);
                                //on écrit la ligne
                                _SWFichier.WriteLine(strLigneTransposee);
                                break;
                            case "P":
                                TransposRSFA_BCHIMP("P", sLigne, out strLigneTransposee, DatEntreeRSFA);
                                //on écrit la ligne
                                _SWFichier.WriteLine(strLigneTransposee);
                                break;
                            case "L":
                                //On appelle la fonction Transpos L
                                TransposRSFA_L(sLigne, out strLigneTransposee, DatEntreeRSFA);
                                //on écrit la ligne
                                _SWFichier.WriteLine(strLigneTransposee);
                                break;
                            default:
                                //on écrit la ligne
                                _SWFichier.WriteLine(sLigne);
                                break;
                        }

                    }
                }
                else
                {
                    // The writer must be closed first, because it holds the original file open and
                    // File.Copy onto that path would fail otherwise. Closing it again below does
                    // nothing.
                    _SWFichier.Close();
                    File.Copy(sFichierIn + ".tmp.txt", sFichierIn, true);
                }
                _SRFichier.Close();
                _SWFichier.Close();
                System.IO.File.Delete(sFichierIn + ".tmp.txt");

            }
            catch
            {
                throw;
            }
            finally
            {
                if (_SRFichier != null)
                {
                    _SRFichier.Close();
                }
                if (_SWFichier != null)
                {
                    _SWFichier.Close();
                }
            }
        }




    }
}
