// Part of the stand-in for the Jet OLE DB provider (absent here): the Jet SQL forms that the
// program's given SQL uses and SQLite lacks, rewritten just before a statement runs on SQLite. The
// given SQL stays as it is in the code; only what it needs is here:
// - "DISTINCT ALL" (EtapTraitement) -> "DISTINCT";
// - a three-part SQL Server name "base.dbo.table" (TraitUM) -> the table "[base.dbo.table]";
// - the COUNTER type of CREATE TABLE (Chargeensoins) -> an autonumber key;
// - UPDATE a, b SET a.x = b.y WHERE ... (Chargeensoins) -> UPDATE a SET x = b.y FROM b WHERE ...,
//   and "SET a.x =" on one table -> "SET x =";
// - INSERT INTO t SELECT ... without a column list: Jet puts each selected column into the column of
//   the same name (Chargeensoins leaves out the COUNTER column that way); SQLite goes by position.
//   When every selected name is a column of t, the names are given as the column list;
// - the Jet function CVDate (Chargeensoins), on dd/MM/yyyy text, as an SQLite function.
namespace System.Data.OleDb
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using Mono.Data.Sqlite;

    internal static class JetSql
    {
        private static readonly Regex DistinctAll = new Regex(@"\bDISTINCT\s+ALL\b", RegexOptions.IgnoreCase);
        private static readonly Regex NomTroisParties = new Regex(@"(?<!\[)\b\w+\.dbo\.\w+\b", RegexOptions.IgnoreCase);
        private static readonly Regex CreateTable = new Regex(@"^\s*CREATE\s+TABLE\b", RegexOptions.IgnoreCase);
        private static readonly Regex Counter = new Regex(@"\bCOUNTER\b", RegexOptions.IgnoreCase);
        private static readonly Regex Update = new Regex(@"^\s*UPDATE\s+(?<cible>[\w\[\]]+)\s*(?:,\s*(?<autre>[\w\[\]]+)\s*)?\s+SET\s", RegexOptions.IgnoreCase);
        private static readonly Regex Where = new Regex(@"\bWHERE\b", RegexOptions.IgnoreCase);
        private static readonly Regex CibleQualifiee = new Regex(@"^(\s*)[\w\[\]]+\.([\w\[\]]+\s*=)");
        private static readonly Regex InsertSelect = new Regex(@"^\s*INSERT\s+INTO\s+(?<table>[\w\[\]\.]+)\s+(?=SELECT\b)", RegexOptions.IgnoreCase);

        internal static void EnregistreFonctions()
        {
            SqliteFunction.RegisterFunction(typeof(CVDate));
        }

        internal static string Traduit(string sql, SqliteConnection connexion)
        {
            string result = Remplace(sql, DistinctAll, texte => "DISTINCT");
            result = Remplace(result, NomTroisParties, texte => "[" + texte + "]");
            if (CreateTable.IsMatch(result))
            {
                result = Remplace(result, Counter, texte => "INTEGER PRIMARY KEY AUTOINCREMENT");
            }
            result = TraduitUpdate(result);
            return NommeColonnesInsert(result, connexion);
        }

        // The text with the inside of its '...' and "..." literals blanked, same length, so that the
        // rules only look at the SQL itself.
        private static string Masque(string sql)
        {
            char[] texte = sql.ToCharArray();
            char guillemet = '\0';
            for (int i = 0; i < texte.Length; i++)
            {
                char c = texte[i];
                if (guillemet == '\0')
                {
                    if (c == '\'' || c == '"')
                    {
                        guillemet = c;
                    }
                }
                else if (c == guillemet)
                {
                    if (i + 1 < texte.Length && texte[i + 1] == guillemet)
                    {
                        texte[i] = ' ';
                        texte[++i] = ' ';
                    }
                    else
                    {
                        guillemet = '\0';
                    }
                }
                else
                {
                    texte[i] = ' ';
                }
            }
            return new string(texte);
        }

        private static string Remplace(string sql, Regex regle, Func<string, string> remplacement)
        {
            MatchCollection matches = regle.Matches(Masque(sql));
            StringBuilder result = new StringBuilder(sql);
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                Match m = matches[i];
                result.Remove(m.Index, m.Length).Insert(m.Index, remplacement(sql.Substring(m.Index, m.Length)));
            }
            return result.ToString();
        }

        private static string TraduitUpdate(string sql)
        {
            string masque = Masque(sql);
            Match m = Update.Match(masque);
            if (!m.Success)
            {
                return sql;
            }
            int debutSet = m.Index + m.Length;
            int finSet = sql.Length;
            foreach (Match where in Where.Matches(masque, debutSet))
            {
                if (Profondeur(masque, debutSet, where.Index) == 0)
                {
                    finSet = where.Index;
                    break;
                }
            }
            // The assignments, cut at the commas outside parentheses; "a.x =" becomes "x =".
            List<string> affectations = new List<string>();
            int debut = debutSet;
            for (int i = debutSet; i <= finSet; i++)
            {
                if (i == finSet || (masque[i] == ',' && Profondeur(masque, debutSet, i) == 0))
                {
                    affectations.Add(CibleQualifiee.Replace(sql.Substring(debut, i - debut), "$1$2"));
                    debut = i + 1;
                }
            }
            string set = string.Join(",", affectations.ToArray());
            Group autre = m.Groups["autre"];
            if (!autre.Success && set == sql.Substring(debutSet, finSet - debutSet))
            {
                return sql;
            }
            return "UPDATE " + m.Groups["cible"].Value + " SET " + set
                + (autre.Success ? " FROM " + autre.Value + " " : string.Empty) + sql.Substring(finSet);
        }

        private static int Profondeur(string masque, int debut, int fin)
        {
            int profondeur = 0;
            for (int i = debut; i < fin; i++)
            {
                if (masque[i] == '(')
                {
                    profondeur++;
                }
                else if (masque[i] == ')')
                {
                    profondeur--;
                }
            }
            return profondeur;
        }

        private static string NommeColonnesInsert(string sql, SqliteConnection connexion)
        {
            Match m = InsertSelect.Match(Masque(sql));
            if (!m.Success)
            {
                return sql;
            }
            string select = sql.Substring(m.Index + m.Length);
            List<string> noms = Colonnes(select, connexion);
            List<string> colonnes = Colonnes("SELECT * FROM " + m.Groups["table"].Value, connexion);
            if (noms == null || colonnes == null)
            {
                return sql;
            }
            foreach (string nom in noms)
            {
                if (!colonnes.Exists(c => string.Equals(c, nom, StringComparison.OrdinalIgnoreCase)))
                {
                    return sql;
                }
            }
            return sql.Substring(0, m.Index + m.Length) + "([" + string.Join("], [", noms.ToArray()) + "]) " + select;
        }

        private static List<string> Colonnes(string select, SqliteConnection connexion)
        {
            try
            {
                using (SqliteCommand command = new SqliteCommand(select, connexion))
                using (SqliteDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
                {
                    List<string> noms = new List<string>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        noms.Add(reader.GetName(i));
                    }
                    return noms;
                }
            }
            catch (SqliteException)
            {
                // The statement itself then fails with SQLite's message.
                return null;
            }
        }

        // Jet's CVDate: the date a text stands for (read as a French date, dd/MM/yyyy), as Jet
        // keeps it (days since 30/12/1899), so that dates compare and sort; Null when it is none.
        [SqliteFunction(Name = "CVDate", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class CVDate : SqliteFunction
        {
            private static readonly CultureInfo Francais = new CultureInfo("fr-FR");

            public override object Invoke(object[] args)
            {
                DateTime date;
                string texte = args[0] as string;
                if (texte != null && DateTime.TryParse(texte, Francais, DateTimeStyles.None, out date))
                {
                    return date.ToOADate();
                }
                return null;
            }
        }
    }
}
