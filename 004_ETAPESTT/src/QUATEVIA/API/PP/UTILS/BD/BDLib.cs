namespace QUATEVIA.API.PP.UTILS.BD
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Access to the Agraf database through OLE DB, on the connection string given to the
    /// constructor. Each call opens its own connection and closes it. A failing statement throws
    /// OleDbException.
    /// </summary>
    public class BDLib
    {
        private readonly string _sConnexion;

        public BDLib(string sConnexion)
        {
            this._sConnexion = sConnexion;
        }

        /// <summary>
        /// Runs an action statement (INSERT, UPDATE, DELETE, CREATE, DROP...).
        /// </summary>
        public void doREQ_ACT(string sRequete)
        {
            using (OleDbConnection oCnx = new OleDbConnection(this._sConnexion))
            using (OleDbCommand oCmd = new OleDbCommand(sRequete, oCnx))
            {
                oCnx.Open();
                oCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the first row, as the provider gives it (COUNT(*) is an int); null
        /// when there is no row.
        /// </summary>
        public object doREQ_SEL(string sRequete)
        {
            using (OleDbConnection oCnx = new OleDbConnection(this._sConnexion))
            using (OleDbCommand oCmd = new OleDbCommand(sRequete, oCnx))
            {
                oCnx.Open();
                return oCmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The rows in a table named sNomTable, which belongs to a DataSet (callers write
        /// DataSet.GetXml()).
        /// </summary>
        public DataTable doREQ_SEL_DT(string sRequete, string sNomTable)
        {
            return this.doREQ_SEL_DS(sRequete, sNomTable).Tables[sNomTable];
        }

        /// <summary>
        /// A DataSet holding the rows in its table sNomTable.
        /// </summary>
        public DataSet doREQ_SEL_DS(string sRequete, string sNomTable)
        {
            DataSet oDs = new DataSet();
            using (OleDbConnection oCnx = new OleDbConnection(this._sConnexion))
            using (OleDbDataAdapter oAdapter = new OleDbDataAdapter(sRequete, oCnx))
            {
                oAdapter.Fill(oDs, sNomTable);
            }
            return oDs;
        }

        public bool TableExists(string sNomTable)
        {
            try
            {
                this.doREQ_SEL_DS("SELECT * FROM [" + sNomTable + "] WHERE 1 = 0", sNomTable);
                return true;
            }
            catch (OleDbException)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads a delimited text file into sNomTable, as a Jet text driver does. The file is read as
        /// described by the section named after it, [file name], in a schema.ini or another .ini or
        /// .fmt file beside it (TABDEF.FMT, import.ini); sFichier may also be that description
        /// itself (umimport.ini), whose section then names the data file beside it. The section
        /// gives Format=Delimited(c) (or CSVDelimited, TabDelimited), ColNameHeader=True|False,
        /// CharacterSet=ANSI or a code page, and Coln=name type [Width n] for the columns in order.
        /// A missing table is created with those columns; an existing one keeps its columns and
        /// takes the rows of this file only (Chargeensoins imports each file into SIIPS_IMP and
        /// copies it out before the next). Empty fields are Null, and so are numbers that do not
        /// read as such. iMode: the callers pass 1, "pas blinder clé primaire": the table is made
        /// without a primary key and every line goes in. Returns false when the file or its
        /// description is not there.
        /// </summary>
        public bool ImporterFichier(string sFichier, string sNomTable, int iMode)
        {
            DescriptionFichier oDesc = DescriptionFichier.Cherche(new FileInfo(sFichier));
            if (oDesc == null)
            {
                return false;
            }
            bool bTableExiste = this.TableExists(sNomTable);
            using (OleDbConnection oCnx = new OleDbConnection(this._sConnexion))
            {
                oCnx.Open();
                using (OleDbTransaction oTrans = oCnx.BeginTransaction())
                {
                    string sColonnes = "[" + string.Join("], [", oDesc.Colonnes.ConvertAll(c => c.Nom).ToArray()) + "]";
                    if (bTableExiste)
                    {
                        this.Execute(oCnx, oTrans, "DELETE FROM [" + sNomTable + "]");
                    }
                    else
                    {
                        this.Execute(oCnx, oTrans, "CREATE TABLE [" + sNomTable + "] (" + string.Join(", ", oDesc.Colonnes.ConvertAll(c => "[" + c.Nom + "] " + c.TypeSql()).ToArray()) + ")");
                    }
                    using (OleDbCommand oInsert = new OleDbCommand("INSERT INTO [" + sNomTable + "] (" + sColonnes + ") VALUES (" + string.Join(", ", oDesc.Colonnes.ConvertAll(c => "?").ToArray()) + ")", oCnx))
                    using (StreamReader oLecteur = new StreamReader(oDesc.FichierDonnees, oDesc.Encodage))
                    {
                        oInsert.Transaction = oTrans;
                        string sLigne;
                        bool bEntete = oDesc.EnTete;
                        while ((sLigne = oLecteur.ReadLine()) != null)
                        {
                            if (bEntete)
                            {
                                bEntete = false;
                                continue;
                            }
                            if (sLigne.Length == 0)
                            {
                                continue;
                            }
                            List<string> lChamps = oDesc.Decoupe(sLigne);
                            oInsert.Parameters.Clear();
                            for (int i = 0; i < oDesc.Colonnes.Count; i++)
                            {
                                oInsert.Parameters.AddWithValue("?", oDesc.Colonnes[i].Valeur(i < lChamps.Count ? lChamps[i] : null));
                            }
                            oInsert.ExecuteNonQuery();
                        }
                    }
                    oTrans.Commit();
                }
            }
            return true;
        }

        private void Execute(OleDbConnection oCnx, OleDbTransaction oTrans, string sRequete)
        {
            using (OleDbCommand oCmd = new OleDbCommand(sRequete, oCnx))
            {
                oCmd.Transaction = oTrans;
                oCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A text file and the section that describes it.
        /// </summary>
        private sealed class DescriptionFichier
        {
            public string FichierDonnees;
            public char Separateur = ',';
            public bool EnTete;
            public Encoding Encodage = Encoding.Default;
            public List<Colonne> Colonnes = new List<Colonne>();

            public static DescriptionFichier Cherche(FileInfo oFic)
            {
                if (!oFic.Exists)
                {
                    return null;
                }
                // The file is itself the description when its first line is a section naming a
                // file beside it.
                DescriptionFichier oDesc = Lit(oFic, null);
                if (oDesc != null && File.Exists(oDesc.FichierDonnees))
                {
                    return oDesc;
                }
                List<FileInfo> lDescriptions = new List<FileInfo>();
                foreach (FileInfo oAutre in oFic.Directory.GetFiles())
                {
                    string sExt = oAutre.Extension.ToLowerInvariant();
                    if ((sExt == ".ini" || sExt == ".fmt") && oAutre.Name != oFic.Name)
                    {
                        lDescriptions.Insert(string.Equals(oAutre.Name, "schema.ini", StringComparison.OrdinalIgnoreCase) ? 0 : lDescriptions.Count, oAutre);
                    }
                }
                foreach (FileInfo oAutre in lDescriptions)
                {
                    oDesc = Lit(oAutre, oFic.Name);
                    if (oDesc != null)
                    {
                        return oDesc;
                    }
                }
                return null;
            }

            /// <summary>
            /// The section sSection of the file (with null: its first section, if the file begins
            /// with one); null when there is none.
            /// </summary>
            private static DescriptionFichier Lit(FileInfo oFic, string sSection)
            {
                DescriptionFichier oDesc = null;
                SortedDictionary<int, Colonne> dColonnes = new SortedDictionary<int, Colonne>();
                using (StreamReader oLecteur = new StreamReader(oFic.FullName, Encoding.Default))
                {
                    string sLigne;
                    bool bPremiere = true;
                    while ((sLigne = oLecteur.ReadLine()) != null)
                    {
                        sLigne = sLigne.Trim();
                        if (sLigne.Length == 0)
                        {
                            continue;
                        }
                        if (sLigne.StartsWith("[") && sLigne.EndsWith("]"))
                        {
                            if (oDesc != null)
                            {
                                break;
                            }
                            string sNom = sLigne.Substring(1, sLigne.Length - 2).Trim();
                            if (sSection == null || string.Equals(sNom, sSection, StringComparison.OrdinalIgnoreCase))
                            {
                                oDesc = new DescriptionFichier();
                                oDesc.FichierDonnees = Path.Combine(oFic.DirectoryName, sNom);
                            }
                        }
                        else if (bPremiere && sSection == null)
                        {
                            // Not a description: a data file.
                            return null;
                        }
                        else if (oDesc != null && sLigne.IndexOf('=') > 0)
                        {
                            oDesc.Renseigne(sLigne.Substring(0, sLigne.IndexOf('=')).Trim(), sLigne.Substring(sLigne.IndexOf('=') + 1).Trim(), dColonnes);
                        }
                        bPremiere = false;
                    }
                }
                if (oDesc == null || dColonnes.Count == 0)
                {
                    return null;
                }
                oDesc.Colonnes.AddRange(dColonnes.Values);
                return oDesc;
            }

            private void Renseigne(string sCle, string sValeur, SortedDictionary<int, Colonne> dColonnes)
            {
                int iNumCol;
                if (sCle.StartsWith("col", StringComparison.OrdinalIgnoreCase) && int.TryParse(sCle.Substring(3), out iNumCol))
                {
                    dColonnes[iNumCol] = new Colonne(sValeur);
                }
                else if (string.Equals(sCle, "Format", StringComparison.OrdinalIgnoreCase))
                {
                    if (sValeur.StartsWith("Delimited(", StringComparison.OrdinalIgnoreCase) && sValeur.Length > 11)
                    {
                        this.Separateur = sValeur[10];
                    }
                    else if (string.Equals(sValeur, "TabDelimited", StringComparison.OrdinalIgnoreCase))
                    {
                        this.Separateur = '\t';
                    }
                }
                else if (string.Equals(sCle, "ColNameHeader", StringComparison.OrdinalIgnoreCase))
                {
                    this.EnTete = string.Equals(sValeur, "True", StringComparison.OrdinalIgnoreCase);
                }
                else if (string.Equals(sCle, "CharacterSet", StringComparison.OrdinalIgnoreCase))
                {
                    int iPageCode;
                    if (int.TryParse(sValeur, out iPageCode))
                    {
                        this.Encodage = Encoding.GetEncoding(iPageCode);
                    }
                }
            }

            /// <summary>
            /// The fields of a line. A field may be enclosed in double quotes (the separator is then
            /// part of it, "" is one quote); other fields lose their outer spaces.
            /// </summary>
            public List<string> Decoupe(string sLigne)
            {
                List<string> lChamps = new List<string>();
                StringBuilder sbChamp = new StringBuilder();
                bool bEntreGuillemets = false;
                bool bCite = false;
                for (int i = 0; i < sLigne.Length; i++)
                {
                    char c = sLigne[i];
                    if (bEntreGuillemets)
                    {
                        if (c != '"')
                        {
                            sbChamp.Append(c);
                        }
                        else if (i + 1 < sLigne.Length && sLigne[i + 1] == '"')
                        {
                            sbChamp.Append(c);
                            i++;
                        }
                        else
                        {
                            bEntreGuillemets = false;
                        }
                    }
                    else if (c == '"' && !bCite && sbChamp.ToString().Trim().Length == 0)
                    {
                        sbChamp.Length = 0;
                        bEntreGuillemets = true;
                        bCite = true;
                    }
                    else if (c == this.Separateur)
                    {
                        lChamps.Add(bCite ? sbChamp.ToString() : sbChamp.ToString().Trim());
                        sbChamp.Length = 0;
                        bCite = false;
                    }
                    else if (!bCite)
                    {
                        sbChamp.Append(c);
                    }
                }
                lChamps.Add(bCite ? sbChamp.ToString() : sbChamp.ToString().Trim());
                return lChamps;
            }
        }

        /// <summary>
        /// A column of the description: "name type [Width n]", the name in double quotes when it
        /// holds spaces.
        /// </summary>
        private sealed class Colonne
        {
            public readonly string Nom;
            private readonly string _sType;
            private readonly int _iLargeur;

            public Colonne(string sDefinition)
            {
                int iFinNom = sDefinition.StartsWith("\"") ? sDefinition.IndexOf('"', 1) : -1;
                if (iFinNom > 0)
                {
                    this.Nom = sDefinition.Substring(1, iFinNom - 1);
                    sDefinition = "_" + sDefinition.Substring(iFinNom + 1);
                }
                string[] sMots = sDefinition.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                this.Nom = this.Nom ?? sMots[0];
                this._sType = sMots.Length > 1 ? sMots[1].ToLowerInvariant() : "text";
                for (int i = 2; i + 1 < sMots.Length; i++)
                {
                    if (string.Equals(sMots[i], "Width", StringComparison.OrdinalIgnoreCase))
                    {
                        int.TryParse(sMots[i + 1], out this._iLargeur);
                    }
                }
            }

            private bool EstEntier
            {
                get { return this._sType == "integer" || this._sType == "long" || this._sType == "short" || this._sType == "byte" || this._sType == "bit"; }
            }

            private bool EstReel
            {
                get { return this._sType == "double" || this._sType == "single" || this._sType == "float" || this._sType == "currency"; }
            }

            public string TypeSql()
            {
                if (this.EstEntier)
                {
                    return "INTEGER";
                }
                if (this.EstReel)
                {
                    return "DOUBLE";
                }
                // Text, and dates too, which stay as written in the file.
                return this._iLargeur > 0 ? "TEXT(" + this._iLargeur + ")" : "TEXT";
            }

            public object Valeur(string sChamp)
            {
                if (string.IsNullOrEmpty(sChamp))
                {
                    return DBNull.Value;
                }
                long lEntier;
                double dReel;
                if (this.EstEntier)
                {
                    return long.TryParse(sChamp, NumberStyles.Integer, CultureInfo.InvariantCulture, out lEntier) ? (object)lEntier : DBNull.Value;
                }
                if (this.EstReel)
                {
                    return double.TryParse(sChamp.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out dReel) ? (object)dReel : DBNull.Value;
                }
                return sChamp;
            }
        }
    }
}
