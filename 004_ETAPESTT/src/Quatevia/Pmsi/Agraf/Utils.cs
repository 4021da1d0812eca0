using System;

namespace Quatevia.Pmsi.Agraf
{
    public class Utils
    {
        /// <summary>
        /// Parses periode as a month number from 0 to 12, where 0 is treated as 12. A non-numeric
        /// value throws FormatException, and a number outside 0 to 12 throws
        /// IndexOutOfRangeException. For example, periode "3" with annee "2015" gives "2015" +
        /// datesFin[2], which is "20153103".
        /// </summary>
        private static string DateFinPeriode(string periode, string annee)
        {
            int mois = Convert.ToInt32(periode);
            if (mois == 0)
            {
                mois = 12;
            }
            // The year goes first and the four characters from Bornes follow it, so annee must
            // already be formatted the way callers expect.
            return annee + Constants.Bornes.datesFin[mois - 1];
        }

        /// <summary>
        /// The end of the period as a Jet date literal's text: periode "3" with annee "2015" gives
        /// "2015-03-31".
        /// </summary>
        private static string DateFinPeriodeJet(string periode, string annee)
        {
            string dateFin = DateFinPeriode(periode, annee);
            return annee + "-" + dateFin.Substring(annee.Length + 2, 2) + "-" + dateFin.Substring(annee.Length, 2);
        }

        public static string reqBorneBasseMed()
        {
            // Rows holding 1968-05-01 are left out of the minimum, so that date never becomes the
            // lower bound.
            return "SELECT min (DATEDISP) AS DATEDISP FROM med_PAT_EXP WHERE DATEDISP <> '1968-05-01'";
        }

        /// <summary>
        /// WHERE clause keeping the rows whose date champ is after the end of the period, rows
        /// dated 1968-05-01 left out as in the other bounds. For example, champ DATEDISP, periode
        /// "3" and annee "2015" give " WHERE (DATEDISP > #2015-03-31# AND DATEDISP <> #1968-05-01#)".
        /// </summary>
        public static string reqWhereBorneHaute(string champ, string periode, string annee)
        {
            return " WHERE (" + champ + " > #" + DateFinPeriodeJet(periode, annee) + "# AND " + champ + " <> #1968-05-01#)";
        }

        public static string reqDelExistenceCodesUCD()
        {
            // This removes every LISTE_UCD code that no MED_PAT row uses. It must run against a
            // filled MED_PAT, or the whole list is deleted.
            return " DELETE FROM LISTE_UCD WHERE CODEUCD NOT IN (SELECT CODEUCD FROM MED_PAT)";
        }

        /// <summary>
        /// table and champ are concatenated into the SQL unquoted, so they must be plain table and
        /// column names such as the Constants.Tables and Constants.Champs values. The string is
        /// assembled from fixed pieces in a set order, and reordering the parts array changes the
        /// query. For example, table MED_PAT_EXP, champ DATEDISP, periode "3" and annee "2015" give
        /// "SELECT * FROM MED_PAT_EXP WHERE (DATEDISP <= #2015-03-31# AND DATEDISP <> #1968-05-01#)
        ///   AND cpteNR in (select cpteNR from med_pat where ((DATEDEBSEJ <= #2015-03-31# AND
        /// DATEDEBSEJ >= #2015-01-01#)))": the rows up to the end of the period, of the stays begun
        /// in the year by then.
        /// </summary>
        public static string reqBorneHaute(string table, string champ, string periode, string annee)
        {
            string requete = string.Empty;
            string finPeriode = DateFinPeriodeJet(periode, annee);
            requete = "SELECT * FROM " + table;
            string clauseWhere;
            string[] morceaux = new string[7];
            morceaux[0] = " WHERE (";
            morceaux[1] = champ;
            morceaux[2] = " <= #";
            morceaux[3] = finPeriode;
            morceaux[4] = "# AND ";
            morceaux[5] = champ;
            morceaux[6] = " <> #1968-05-01#)";
            clauseWhere = String.Concat(morceaux);
            string[] parties = new string[8];
            parties[0] = requete;
            parties[1] = clauseWhere;
            parties[2] = "  AND cpteNR in (select cpteNR from med_pat where ((DATEDEBSEJ <= #";
            parties[3] = finPeriode;
            parties[4] = "# AND DATEDEBSEJ >= #";
            parties[5] = annee;
            parties[6] = "-01-01#";
            parties[7] = ")))";
            requete = String.Concat(parties);
            return requete;
        }

        /// <summary>
        /// This builds the same outer query as reqBorneHaute and differs only in the inner clause,
        /// which compares champ minus DATEDEBSEJ against a day-of-year difference from Format "y".
        /// Rows dated 1968-05-01 are excluded, as in reqBorneBasseMed.
        /// </summary>
        public static string reqBorneBasse(string table, string champ, string periode, string annee)
        {
            string requete = string.Empty;
            string finPeriode = DateFinPeriodeJet(periode, annee);
            requete = "SELECT * FROM " + table;
            string clauseWhere;
            string[] morceaux = new string[7];
            morceaux[0] = " WHERE (";
            morceaux[1] = champ;
            morceaux[2] = "-DATEDEBSEJ <= (Val(Format(";
            morceaux[3] = champ;
            morceaux[4] = ", \"y\")) - Val(Format(DATEDEBSEJ,\"y\"))) AND ";
            morceaux[5] = champ;
            morceaux[6] = " <> #1968-05-01#)";
            clauseWhere = String.Concat(morceaux);
            string[] parties = new string[8];
            parties[0] = requete;
            parties[1] = clauseWhere;
            parties[2] = "  AND cpteNR in (select cpteNR from med_pat where ((DATEDEBSEJ <= #";
            parties[3] = finPeriode;
            parties[4] = "# AND DATEDEBSEJ >= #";
            parties[5] = annee;
            parties[6] = "-01-01#";
            parties[7] = ")))";
            requete = String.Concat(parties);
            return requete;
        }
    }
}
