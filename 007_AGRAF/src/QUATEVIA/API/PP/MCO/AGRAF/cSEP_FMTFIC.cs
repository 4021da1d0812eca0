/*
 * Checks the records of fixed-width text files against field layouts described in XML, then writes
 * a realigned copy of each record and an error log. The constructor loads eight layouts, one per
 * record type, into lists of CChampFmtFic, each with its total record length and code, and loads
 * four reference files into string lists. ValidFic reads the input line by line, sets aside a
 * 10-character prefix and passes the rest to ValidFmtEnr, which checks the length and then cuts
 * the record field by field for CtlChamp. CtlChamp aligns each value and applies a date, regex or
 * reference-list check. It reports through the shared MsgErr and ResFmt properties and through
 * each field's ErrMessage.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace QUATEVIA.API.PP.MCO.AGRAF
{
    /// <summary>
    /// Classe de la description d'un champ dans le fichier source.
    /// Cette description est à caleser sur la norme du fichier RSF.
    /// </summary>
    public class CChampFmtFic
    {

        /// <summary>
        /// Taille du champ.
        /// </summary>
        private int iTaille;

        /// <summary>
        /// Taille du référentiel
        /// </summary>
        private int iTailleRefCtl;

        /// <summary>
        /// Indicateur de champ optionnel.
        /// </summary>
        private bool optionnel;

        /// <summary>
        /// Message d'erreur
        /// </summary>
        public string errmess;

        /// <summary>
        /// Libellé champ.
        /// </summary>
        public string NomChamp
        {
            // CtlChamp looks for substrings such as "Date de l'acte 1" or "Code acte 1" in this
            // label to relax checks on act fields, so renaming a field in the format file changes
            // which rule applies to it.
            set { this.sNomChamp = value; }
            get { return this.sNomChamp; }
        }

        /// <summary>
        /// Taille du champ.
        /// </summary>
        public int Taille
        {
            // InitFormat adds this size into the record length, and ValidFmtEnr and RecupChp use
            // it to cut fields at running offsets.
            set { this.iTaille = value; }
            get { return this.iTaille; }
        }

        /// <summary>
        /// Nature du contrôle.
        /// </summary>
        public string TypeCtl
        {
            // CtlChamp accepts "natif", "regex" or "ref". Any other value makes the field fail and
            // sets the control object's MsgErr instead of ErrMessage.
            set { this.sTypeCtl = value; }
            get { return this.sTypeCtl; }
        }

        /// <summary>
        /// Référence du contrôle - regex/nom fichier ref.
        /// </summary>
        public string RefCtl
        {
            // For "natif" this is "any" or "date", for "regex" the pattern, and for "ref" a file
            // name under RepRef whose contents are searched in memory.
            set { this.sRefCtl = value; }
            get { return this.sRefCtl; }
        }

        /// <summary>
        /// Taille de la référence source default = taille champ.
        /// </summary>
        public int TailleRefCtl
        {
            // InitFormat sets this to -1 when refctl has no taillectl attribute, and then the
            // whole trimmed value is looked up. Otherwise only that many leading characters are
            // looked up.
            set { this.iTailleRefCtl = value; }
            get { return this.iTailleRefCtl; }
        }

        /// <summary>
        /// Cadrage du champ source.
        /// </summary>
        public string Cadrage
        {
            // CtlChamp recognises "exact", "droite" and "gauche". Any other value is handled like
            // "exact".
            set { this.sCadrage = value; }
            get { return this.sCadrage; }
        }

        /// <summary>
        /// Indicateur de champ optionnel.
        /// </summary>
        public bool Optionnel
        {
            // When true, CtlChamp returns true even if the check failed, but ErrMessage stays set,
            // so ValidFic counts the record as passing and non-blocking.
            set { this.optionnel = value; }
            get { return this.optionnel; }
        }

        /// <summary>
        /// Message d'erreur
        /// </summary>
        public string ErrMessage
        {
            // Cleared at the start of each CtlChamp call and read by ValidFmtEnr right after it.
            // The same description object serves every record of its format, so this only
            // describes the last value checked.
            set { this.errmess = value; }
            get { return this.errmess; }
        }

        //membres privés.
        private string sNomChamp = string.Empty;
        private string sTypeCtl = string.Empty;
        private string sRefCtl = string.Empty;
        private string sCadrage = string.Empty;
    }

    /// <summary>
    /// Objet de contrôle du format des fichiers bruts (source) suivant la convention sep.
    /// </summary>
    public class CCtrlFmtFicSep
    {
        //repertoire des ref.
        public string RepRef;

        //description format.
        private System.Collections.ArrayList FmtFic_A = new ArrayList();
        /// <summary>
        /// Like FmtFic_A, each list holds CChampFmtFic entries in record order, filled by
        /// InitFormat from the matching rsf_x.fmt file; ValidFic chooses one by record type.
        /// </summary>
        private System.Collections.ArrayList FmtFic_B = new ArrayList();
        private System.Collections.ArrayList FmtFic_C = new ArrayList();
        private System.Collections.ArrayList FmtFic_H = new ArrayList();
        private System.Collections.ArrayList FmtFic_I = new ArrayList();
        private System.Collections.ArrayList FmtFic_M = new ArrayList();
        private System.Collections.ArrayList FmtFic_P = new ArrayList();
        private System.Collections.ArrayList FmtFic_L = new ArrayList();

        /// <summary>
        /// Taille enr format A.
        /// </summary>
        private int TailleEnrA;

        /// <summary>
        /// Taille enr format B.
        /// </summary>
        private int TailleEnrB;

        /// <summary>
        /// Taille enr format C.
        /// </summary>
        private int TailleEnrC;

        /// <summary>
        /// Taille enr format H.
        /// </summary>
        private int TailleEnrH;

        /// <summary>
        /// Taille enr format I.
        /// </summary>
        private int TailleEnrI;

        /// <summary>
        /// Taille enr format M.
        /// </summary>
        private int TailleEnrM;

        /// <summary>
        /// Taille enr format P.
        /// </summary>
        private int TailleEnrP;

        /// <summary>
        /// Taille enr format L.
        /// </summary>
        private int TailleEnrL;

        //référentiels
        private string CodeFmtA;
        /// <summary>
        /// Like CodeFmtA, each holds the code attribute of its format file's root element and is
        /// used only to label error messages.
        /// </summary>
        private string CodeFmtB;
        private string CodeFmtC;
        private string CodeFmtH;
        private string CodeFmtI;
        private string CodeFmtM;
        private string CodeFmtP;
        private string CodeFmtL;

        /// <summary>
        /// The ccam, codeactersf and ghsght references are kept line by line, and a value matches
        /// only a whole line.
        /// </summary>
        private List<String> ccam_ref = new List<string>();
        /// <summary>
        /// Unlike the other lists, nabm entries are compared with a value that IsValDansRef first
        /// normalises through Convert.ToInt32.
        /// </summary>
        private List<String> nabm_ref = new List<string>();
        private List<String> codeactersf_ref = new List<string>();
        private List<String> ghsght_ref = new List<string>();

        //description récupérée dans format.
        private string sLibelle = string.Empty;
        /// <summary>
        /// ValidFmtEnr and CtlChamp overwrite MsgErr and ResFmt, and ValidFic reads them after each
        /// record, so calls on one instance must not overlap.
        /// </summary>
        private string sMsgErr = string.Empty;
        private string sResFmt = string.Empty;

        public string Libelle
        {
            set { this.sLibelle = value; }
            get { return this.sLibelle; }
        }

        /// <summary>
        /// Empty after a record with no finding. Messages from several fields are joined with CR
        /// LF.
        /// </summary>
        public string MsgErr
        {
            set { this.sMsgErr = value; }
            get { return this.sMsgErr; }
        }

        /// <summary>
        /// After ValidFmtEnr this holds the rebuilt record; while the field loop runs, CtlChamp
        /// leaves only the current field here.
        /// </summary>
        public string ResFmt
        {
            set { this.sResFmt = value; }
            get { return this.sResFmt; }
        }

        /// <summary>
        /// Constructeur.
        /// </summary>
        public CCtrlFmtFicSep(String repref, String RepFmt)
        {
            //init rep ref.
            this.RepRef = repref;
            //init format.
            this.InitFormat(this.FmtFic_A, RepFmt + "\\rsf_a.fmt", out this.TailleEnrA, out this.CodeFmtA);
            // Each format file is looked for in RepFmt joined with a backslash. A missing one
            // makes InitFormat throw FileNotFoundException, so construction fails.
            this.InitFormat(this.FmtFic_B, RepFmt + "\\rsf_b.fmt", out this.TailleEnrB, out this.CodeFmtB);
            this.InitFormat(this.FmtFic_C, RepFmt + "\\rsf_c.fmt", out this.TailleEnrC, out this.CodeFmtC);
            this.InitFormat(this.FmtFic_H, RepFmt + "\\rsf_h.fmt", out this.TailleEnrH, out this.CodeFmtH);
            this.InitFormat(this.FmtFic_I, RepFmt + "\\rsf_i.fmt", out this.TailleEnrI, out this.CodeFmtI);
            this.InitFormat(this.FmtFic_M, RepFmt + "\\rsf_m.fmt", out this.TailleEnrM, out this.CodeFmtM);
            this.InitFormat(this.FmtFic_P, RepFmt + "\\rsf_p.fmt", out this.TailleEnrP, out this.CodeFmtP);
            this.InitFormat(this.FmtFic_L, RepFmt + "\\rsf_l.fmt", out this.TailleEnrL, out this.CodeFmtL);

            //init référentiels.
            this.InitRef(this.RepRef + "\\ccam.ref", ref this.ccam_ref);
            // The reference lists are fully loaded here. CtlChamp later only checks that the file
            // still exists under RepRef before searching these lists.
            this.InitRef(this.RepRef + "\\codeactersf.ref", ref this.codeactersf_ref);
            this.InitRef(this.RepRef + "\\ghsght.ref", ref this.ghsght_ref);
            this.InitRef(this.RepRef + "\\nabm.ref", ref this.nabm_ref);

        }

        /// <summary>
        /// Appends each line as a string without clearing the list first, unlike the List overload
        /// below.
        /// </summary>
        private void InitRef(String Ref, System.Collections.ArrayList ChRef)
        {
            StreamReader refFic = new StreamReader(Ref, System.Text.Encoding.Default);
            string line;
            while ((line = refFic.ReadLine()) != null)
            {
                ChRef.Add(line);
            }
            refFic.Close();
        }

        /// <summary>
        /// Clears the list, then stores each line without its line break and without trimming. The
        /// StreamReader constructor throws if the file is missing, which aborts the control's
        /// constructor.
        /// </summary>
        private void InitRef(String Ref, ref List<String> ChRef)
        {
            StreamReader refFic = new StreamReader(Ref, System.Text.Encoding.Default);
            ChRef.Clear();
            string line;
            while ((line = refFic.ReadLine()) != null)
            {
                ChRef.Add(line);
            }
            refFic.Close();
        }

        private void InitRef(String Ref, out String ChRef)
        {
            StreamReader refFic = new StreamReader(Ref, System.Text.Encoding.Default);
            // The whole file, line breaks included, becomes one string. Like the ArrayList
            // overload, this one is not called by the constructor.
            ChRef = refFic.ReadToEnd();
            refFic.Close();
        }

        /// <summary>
        /// Parses a description shaped as format(libelle, code) &gt; champ(libelle) &gt; taille,
        /// typectl(optionnel), refctl(taillectl), cadrage, where a champ's children must come in
        /// that order. It resets the list, the size and the shared MsgErr, ResFmt and Libelle
        /// before reading.
        /// </summary>
        private void InitFormat(System.Collections.ArrayList aDescFmt, String FileDesc, out int TailleEnr, out string CodeFmt)
        {
            if (File.Exists(FileDesc))
            {
                aDescFmt.Clear();
                TailleEnr = 0;
                this.MsgErr = string.Empty;
                this.ResFmt = string.Empty;
                CodeFmt = string.Empty;
                this.Libelle = string.Empty;

                StreamReader fileDesc = new StreamReader(FileDesc, System.Text.Encoding.Default);
                System.Xml.XmlTextReader XDesc = new System.Xml.XmlTextReader(fileDesc);
                // With no resolver, the reader does not fetch external DTDs or entities named in
                // the file.
                XDesc.XmlResolver = null;
                if (XDesc.MoveToContent() == (XmlNodeType.Element))
                {
                    if (string.Compare(XDesc.Name, "format") == 0)
                    {//noeud courant format.
                        // GetAttribute returns null for a missing attribute, so Libelle or CodeFmt
                        // can end up null.
                        this.Libelle = XDesc.GetAttribute("libelle");
                        CodeFmt = XDesc.GetAttribute("code");
                        // Each pass either consumes one champ's children or calls Read to step
                        // past the current node, so the reader always moves forward. On the first
                        // pass the current node is still format, which the outer else branch skips
                        // with Read.
                        while (!XDesc.EOF)//parcours du fichier.
                        {
                            if (XDesc.MoveToContent() == (XmlNodeType.Element))
                            {
                                if (string.Compare(XDesc.Name, "champ") == 0)
                                {//noeud courant champ.

                                    // A field is added only once its cadrage element is read. A
                                    // champ missing or reordering a child is dropped, although its
                                    // taille may already have been added to TailleEnr.
                                    QUATEVIA.API.PP.MCO.AGRAF.CChampFmtFic ChampFic = new CChampFmtFic();

                                    ChampFic.NomChamp = XDesc.GetAttribute("libelle");
                                    // Moves from the champ start tag to its first child.
                                    XDesc.Read();

                                    if (XDesc.MoveToContent() == (XmlNodeType.Element))
                                    {
                                        switch (XDesc.Name)
                                        {
                                            case "taille":
                                                // Convert.ToInt32 throws on a non-numeric size,
                                                // which ends construction.
                                                ChampFic.Taille = System.Convert.ToInt32(XDesc.ReadElementString());
                                                // The record length is the sum of the field sizes:
                                                // sizes 10, 8 and 2 give 20, the exact length
                                                // ValidFmtEnr requires once the 10-character prefix
                                                // is removed.
                                                TailleEnr += ChampFic.Taille;
                                                // ReadElementString leaves the reader after the end
                                                // tag, and MoveToContent skips whitespace to reach
                                                // the next child.
                                                XDesc.MoveToContent();

                                                if (XDesc.MoveToContent() == (XmlNodeType.Element))
                                                {
                                                    switch (XDesc.Name)
                                                    {
                                                        case "typectl":
                                                            string opt = XDesc.GetAttribute("optionnel");
                                                            if (opt != null)
                                                            {
                                                                // The comparison ignores case, so "TRUE" or "True"
                                                                // make the field optional, while any other text
                                                                // leaves it mandatory.
                                                                ChampFic.Optionnel = (string.Compare(opt, "true", true) == 0);
                                                            }
                                                            else
                                                            {
                                                                ChampFic.Optionnel = false;
                                                            }
                                                            ChampFic.TypeCtl = XDesc.ReadElementString();
                                                            XDesc.MoveToContent();

                                                            if (XDesc.MoveToContent() == (XmlNodeType.Element))
                                                            {
                                                                if (string.Compare(XDesc.Name, "refctl") == 0)
                                                                {
                                                                    string taillectl = XDesc.GetAttribute("taillectl");
                                                                    if (taillectl != null)
                                                                    {
                                                                        ChampFic.TailleRefCtl = System.Convert.ToInt32(taillectl);
                                                                    }
                                                                    else
                                                                    {
                                                                        // -1 marks a lookup on the whole trimmed value
                                                                        // instead of a prefix.
                                                                        ChampFic.TailleRefCtl = -1;
                                                                    }
                                                                    ChampFic.RefCtl = XDesc.ReadElementString();
                                                                    XDesc.MoveToContent();

                                                                    if (XDesc.MoveToContent() == (XmlNodeType.Element))
                                                                    {
                                                                        switch (XDesc.Name)
                                                                        {
                                                                            case "cadrage":
                                                                                ChampFic.Cadrage = XDesc.ReadElementString();
                                                                                aDescFmt.Add(ChampFic);
                                                                                break;
                                                                            default:
                                                                                // An unexpected fourth child is skipped and the
                                                                                // field is not added.
                                                                                XDesc.Read();
                                                                                break;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        XDesc.Read();
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    XDesc.Read();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                XDesc.Read();
                                                            }


                                                            break;

                                                        default:
                                                            XDesc.Read();
                                                            break;
                                                    }
                                                }
                                                else
                                                {
                                                    XDesc.Read();
                                                }
                                                break;
                                            default:
                                                XDesc.Read();
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        XDesc.Read();
                                    }
                                }
                                else
                                {
                                    XDesc.Read();
                                }
                            }
                            else
                            {
                                XDesc.Read();
                            }
                        }
                    }
                    else
                    {
                        XDesc.Read();
                    }
                }
                else
                {
                    XDesc.Read();
                }
                XDesc.Close();
                fileDesc.Close();
            }
            else
            {
                // Nothing is reset on this path; the exception reaches the constructor.
                throw new System.IO.FileNotFoundException("Fichier de format [" + FileDesc + "] introuvable.");
            }
        }

        /// <summary>
        /// Méthode de validation de conformité d'un enregistrement du fichier source.
        /// </summary>
        /// <param name="sEnrFic">Enregistrement format sep avec la partie norme finess/datecloture retirée</param>
        /// <param name="aFmtFic">Tableau de description du format</param>
        /// <param name="TailleEnr">Taille enregistrment au format</param>
        /// <param name="CodeFmt">Code Format</param>
        /// <returns>indicateur de conformité true = conforme / false = non conforme</returns>
        public bool ValidFmtEnr(String sEnrFic, System.Collections.ArrayList aFmtFic, int TailleEnr, string CodeFmt)
        {
            // Cleared per record so ValidFic reads only this record's findings.
            this.MsgErr = string.Empty;
            this.ResFmt = string.Empty;
            bool ret;
            int idx = 0;
            int ix = 0;
            StringBuilder EnrFic = new StringBuilder("", 50);
            StringBuilder Res = new StringBuilder("", 1000);
            //controle de la taille de l'enregistrement.
            if (sEnrFic.Length != TailleEnr)
            {
                this.MsgErr = "[BLOQUANT][Format " + CodeFmt + "]->Taille enregistrement incorrecte (" + sEnrFic.Length + " au lieu de " + TailleEnr + " attendue).";
                this.ResFmt = string.Empty;
                return (false);
            }
            ret = true;
            // Stops at the first field whose check fails, so later fields are neither checked nor
            // added to Res. Optional fields return true from CtlChamp and let the loop go on.
            while (ix < aFmtFic.Count && ret)
            {
                // idx is the running offset: with sizes 3 and 5, the second field covers
                // characters 3 to 7.
                EnrFic.Append(sEnrFic.Substring(idx, ((CChampFmtFic)aFmtFic[ix]).Taille));
                idx += ((CChampFmtFic)aFmtFic[ix]).Taille;
                ret = ret && this.CtlChamp(EnrFic.ToString(), ((CChampFmtFic)aFmtFic[ix]));
                // CtlChamp has just left the aligned value of this one field in ResFmt.
                Res.Append(this.ResFmt);
                // A non-empty message with a true result comes from an optional field and is still
                // reported.
                if (string.Compare(((CChampFmtFic)aFmtFic[ix]).ErrMessage, string.Empty) != 0)
                {
                    string err = string.Empty;
                    err += "[Format : " + CodeFmt + "][Champs : " + ((CChampFmtFic)aFmtFic[ix]).NomChamp + "]->" + ((CChampFmtFic)aFmtFic[ix]).ErrMessage;

                    // Messages from several fields are joined with CR LF into one MsgErr.
                    if (string.Compare(this.MsgErr, string.Empty) != 0)
                    {
                        this.MsgErr += "\r\n" + err;
                    }
                    else
                    {
                        this.MsgErr = err;
                    }
                }
                ix++;
                // Emptied so that the next Append holds only the next field.
                EnrFic.Remove(0, EnrFic.Length);
            }
            // Set only now, since CtlChamp overwrote ResFmt for each field. After a failed field,
            // it holds the fields up to and including that one.
            this.ResFmt = Res.ToString();
            Res.Remove(0, Res.Length);
            return (ret);
        }


        /// <summary>
        /// Méthode de validation formelle d'un fichier.
        /// </summary>
        /// <param name="TypeRSF">Type du fichier : A/B/C/P/I/H/M/L</param>
        /// <param name="sNomFic">Nom complet du fichier</param>
        /// <param name="sFicLog">Fichier d'erreurs</param>
        /// <param name="sFicSor">Fichier de sortie avec colonnes ventilés</param>
        /// <param name="iNbLu">le nombre de lignes lues</param>
        /// <param name="iNbOK">le nombre de lignes ok</param>
        /// <param name="iNbKO">le nombre de lignes ko</param>
        /// <param name="iNbNonBloq">le nombre de lignes non bloquantes</param>
        /// <returns>false en cas d'erreur bloquante</returns>
        public bool ValidFic(String TypeRSF, String sNomFic, String sFicLog, String sFicSor, out int iNbLu, out int iNbOK, out int iNbKO, out int iNbNonBloq)
        {
            String Enr;
            bool Ret;
            bool retval = true;

            // The counters are set before the type check, so an unknown type returns all zeros.
            iNbLu = iNbOK = iNbKO = iNbNonBloq = 0;

            ArrayList aFmtFic = new ArrayList();
            int TailleEnr = -1;
            String code = string.Empty;
            // The type picks one of the eight loaded formats. Any other value returns false at
            // once with MsgErr set and no file opened.
            switch (TypeRSF)
            {
                case "A":
                    aFmtFic = this.FmtFic_A;
                    TailleEnr = this.TailleEnrA;
                    code = this.CodeFmtA;
                    break;
                case "B":
                    aFmtFic = this.FmtFic_B;
                    TailleEnr = this.TailleEnrB;
                    code = this.CodeFmtB;
                    break;
                case "C":
                    aFmtFic = this.FmtFic_C;
                    TailleEnr = this.TailleEnrC;
                    code = this.CodeFmtC;
                    break;
                case "H":
                    aFmtFic = this.FmtFic_H;
                    TailleEnr = this.TailleEnrH;
                    code = this.CodeFmtH;
                    break;
                case "I":
                    aFmtFic = this.FmtFic_I;
                    TailleEnr = this.TailleEnrI;
                    code = this.CodeFmtI;
                    break;
                case "M":
                    aFmtFic = this.FmtFic_M;
                    TailleEnr = this.TailleEnrM;
                    code = this.CodeFmtM;
                    break;
                case "P":
                    aFmtFic = this.FmtFic_P;
                    TailleEnr = this.TailleEnrP;
                    code = this.CodeFmtP;
                    break;
                case "L":
                    aFmtFic = this.FmtFic_L;
                    TailleEnr = this.TailleEnrL;
                    code = this.CodeFmtL;
                    break;
                default:
                    this.MsgErr = "[BLOQUANT][Format inconnu]";
                    return false;
            }

            StreamReader AgrfFile = null;
            StreamWriter ogFileSw = null;
            StreamWriter osFileSw = null;
            try
            {
                AgrfFile = new StreamReader(sNomFic, System.Text.Encoding.Default);
                // FileMode.Create truncates an existing log or output file.
                FileStream ogFile = new FileStream(sFicLog, FileMode.Create, FileAccess.Write);
                ogFileSw = new StreamWriter(ogFile, System.Text.Encoding.Default);

                FileStream osFile = new FileStream(sFicSor, FileMode.Create, FileAccess.Write);
                osFileSw = new StreamWriter(osFile, System.Text.Encoding.Default);

                while ((Enr = AgrfFile.ReadLine()) != null)
                {
                    iNbLu += 1;
                    // The first 10 characters of each line are set aside and only the rest is
                    // checked, which is why TailleEnr does not include them.
                    Ret = this.ValidFmtEnr(Enr.Substring(10), aFmtFic, TailleEnr, code);

                    if (Ret)
                    {
                        iNbOK += 1;
                        // A passing record with messages means an optional field failed, so it
                        // counts as both OK and non-blocking.
                        if (string.Compare(this.MsgErr, string.Empty) != 0)
                        {
                            iNbNonBloq += 1;
                        }
                        // An output line is the untouched 10-character prefix followed by the
                        // realigned fields.
                        osFileSw.WriteLine("{0}{1}", Enr.Substring(0, 10), this.ResFmt);
                    }
                    else
                    {
                        iNbKO += 1;
                        // A failed record is still written when some fields were rebuilt. A length
                        // mismatch leaves ResFmt empty, so nothing is written.
                        if (this.ResFmt != String.Empty)
                        {
                            osFileSw.WriteLine("{0}{1}", Enr.Substring(0, 10), this.ResFmt);
                        }
                    }

                    // Each log entry holds the messages, then the prefix and the checked part in
                    // brackets, then a blank line.
                    if (string.Compare(this.MsgErr, string.Empty) != 0)
                    {
                        ogFileSw.WriteLine(this.MsgErr);
                        ogFileSw.WriteLine("  =>[{0}][{1}]", Enr.Substring(0, 10), Enr.Substring(10));
                        ogFileSw.WriteLine("");
                    }
                    // Once one record fails the result stays false, but reading goes on so every
                    // line is counted and logged.
                    retval = (retval) ? Ret : retval;
                }
                osFileSw.Close();
                ogFileSw.Close();
                AgrfFile.Close();
                osFile.Close();
                ogFile.Close();
                return retval;
            }

            catch (System.Exception ex)
            {
                // Rethrowing ex resets the stack trace; the finally below closes the streams.
                throw ex;
            }
            finally
            {
                if (osFileSw != null) osFileSw.Close();
                if (ogFileSw != null) ogFileSw.Close();
                if (AgrfFile != null) AgrfFile.Close();
            }
        }

        /// <summary>
        /// Aligns the value per Cadrage into ResFmt, then runs the TypeCtl check on the upper-cased
        /// tstStr and sets fmt.ErrMessage on failure. It returns true for a valid or optional
        /// field. An unknown TypeCtl or natif reference sets the instance MsgErr and returns false
        /// before the optional rule is applied.
        /// </summary>
        private bool CtlChamp(string sChpATester, CChampFmtFic fmt)
        {
            string tstStr = string.Empty;
            bool valRetour = true;
            fmt.ErrMessage = "";
            //verif format.
            // check sur cadrage pour le résultat à remettre dans l'enr de sortie.
            switch (fmt.Cadrage)
            {
                // exact keeps the value as is, spaces included, only upper-cased.
                case "exact": //les 2 sont identiques.
                    //chaine base = valeur.
                    tstStr = sChpATester.ToUpper();
                    this.ResFmt = sChpATester.ToUpper();
                    break;
                case "droite"://valeur cadré à droite.
                    //chaine base = valeur trimmée.
                    tstStr = sChpATester.Trim().ToUpper();
                    // With size 5 and value " ab  ", tstStr becomes "AB" and ResFmt becomes "
                    // AB"; the check runs on "AB".
                    this.ResFmt = tstStr.PadLeft(fmt.Taille).ToUpper();
                    break;
                case "gauche"://valeur cadré à gauche.
                    //chaine base = valeur trimmée.
                    tstStr = sChpATester.Trim().ToUpper();
                    // With the same input, ResFmt becomes "AB   ".
                    this.ResFmt = tstStr.PadRight(fmt.Taille).ToUpper();
                    break;
                default://par défaut.
                    //chaine base = valeur.
                    tstStr = sChpATester.ToUpper();
                    this.ResFmt = sChpATester.ToUpper();
                    break;
            }
            // fin check sur cadrage.

            switch (fmt.TypeCtl)
            {
                case "natif"://test natif, nature du formattage
                    switch (fmt.RefCtl)
                    {
                        case "any"://Vrai quelle que soit la valeur
                            valRetour = true;
                            break;
                        // Act date fields 1 to 5 skip the check when blank or all zeros; every
                        // other date field must parse.
                        case "date"://Contrôle date format JJMMAAAA date inexistante = non valide. pour les dates d'acte, une valeur vide ou à 00000000 n'est pas contrôlée.
                            try
                            {
                                if (!(
                                    fmt.NomChamp.Contains("Date de l'acte 1") ||
                                    fmt.NomChamp.Contains("Date de l'acte 2") ||
                                    fmt.NomChamp.Contains("Date de l'acte 3") ||
                                    fmt.NomChamp.Contains("Date de l'acte 4") ||
                                    fmt.NomChamp.Contains("Date de l'acte 5")))
                                {
                                    // Built as dd/MM/yyyy from the first eight characters, and any
                                    // characters after them are ignored. A value under eight
                                    // characters throws in Substring and, like a day of 32, lands
                                    // in the catch as a failure.
                                    DateTime.ParseExact(tstStr.Substring(0, 2) + "/" + tstStr.Substring(2, 2) + "/" + tstStr.Substring(4, 4), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    if (tstStr.Trim() != string.Empty && tstStr.Trim() != "00000000")
                                    {
                                        DateTime.ParseExact(tstStr.Substring(0, 2) + "/" + tstStr.Substring(2, 2) + "/" + tstStr.Substring(4, 4), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }
                            }
                            catch
                            {
                                // No ErrMessage is set here, so the generic message at the end
                                // applies.
                                valRetour = false;
                            }
                            break;
                        default:
                            // Sets the instance MsgErr rather than fmt.ErrMessage, so ValidFmtEnr
                            // stops with this as the record message and Optionnel is not
                            // consulted.
                            this.MsgErr = "Type référence contrôle inconnu.";
                            return (false);
                    }
                    break;
                case "regex"://Contrôle REGEX ici.
                    //Controle format "specifique" differencie date des zones qui sont"numeriques" la reference = "\d" 
                    if (fmt.NomChamp.Contains("Quantité acte 1") || fmt.NomChamp.Contains("Quantité acte 2") || fmt.NomChamp.Contains("Quantité acte 3") || fmt.NomChamp.Contains("Quantité acte 4") || fmt.NomChamp.Contains("Quantité acte 5"))
                    {
                        // Act quantity fields 1 to 5 pass without matching when blank or "00".
                        if (tstStr.Trim() != string.Empty && tstStr.Trim() != "00")
                        {
                            // IsMatch finds the pattern anywhere in tstStr unless the pattern is
                            // anchored. tstStr is upper-cased and, for droite or gauche, trimmed.
                            valRetour = Regex.IsMatch(tstStr, fmt.RefCtl);
                        }
                    }
                    else
                    {
                        valRetour = Regex.IsMatch(tstStr, fmt.RefCtl);
                    }
                    
                    if (!valRetour)
                    {
                        // The message quotes the raw value before alignment and upper-casing.
                        fmt.ErrMessage = "\"" + sChpATester + "\" n'est pas conforme au format.";
                    }
                    break;
                case "ref"://Contrôle code dans ref_x
                    // The file only has to exist under RepRef, since its contents were loaded at
                    // construction. If it is missing, MsgErr is set and FileNotFoundException
                    // propagates out of ValidFic.
                    if (File.Exists(this.RepRef + "\\" + fmt.RefCtl))
                    {
                        if (fmt.TailleRefCtl != -1) // si la taille est définit, taille de reference de controle <> taille champs complet.
                        {
                            if (tstStr.Length >= fmt.TailleRefCtl)// taille minimum pour valider le tronçon + le resultat de la méthode.
                            {
                                // With TailleRefCtl 4 and value "AB1 X", the prefix "AB1 " trims
                                // to "AB1", which the three-argument IsValDansRef rejects as
                                // shorter than 4.
                                valRetour = this.IsValDansRef(tstStr.Substring(0, fmt.TailleRefCtl).Trim(), fmt.RefCtl, fmt.TailleRefCtl);
                            }
                            else
                            {
                                valRetour = false;
                            }
                        }
                        else
                        {
                            //controle de "conformité" du code a controler.
                            //code "specifique" concernant cette condition "Code acte 1" && "Code acte 2"
                            //code "specifique" concernant cette condition "Code acte 3" && "Code acte 4" && "Code acte 5"
                            if (fmt.NomChamp.Contains("Code acte 1") || fmt.NomChamp.Contains("Code acte 2") || fmt.NomChamp.Contains("Code acte 3") || fmt.NomChamp.Contains("Code acte 4") || fmt.NomChamp.Contains("Code acte 5"))
                            {
                                // For act code fields 1 to 5, blank or zero values pass unchecked.
                                if (tstStr.Trim() != string.Empty)
                                {
                                    int valInt = 0;
                                    if (int.TryParse(tstStr, out valInt)) //test parsage int.
                                    {
                                        if (valInt != 0)
                                        {
                                            // Looked up without leading zeros: "000123" is
                                            // searched as "123".
                                            valRetour = this.IsValDansRef(valInt.ToString(), fmt.RefCtl);
                                        }
                                    }
                                    else//parsage impossible donc contenu alphanumerique donc BNAP
                                    {
                                        valRetour = false;
                                    }
                                }
                                ;
                            }
                            else
                            {
                                // Other reference fields look up the trimmed, upper-cased value.
                                valRetour = this.IsValDansRef(tstStr.Trim(), fmt.RefCtl);
                            }
                        }
                        if (!valRetour)
                        {
                            // Quotes the raw value, as the regex branch does.
                            fmt.ErrMessage = "\"" + sChpATester + "\" n'est pas une valeur autorisée.";
                        }
                    }
                    else
                    {
                        this.MsgErr = "Fichier de reférences (" + this.RepRef + "\\" + fmt.RefCtl + ") introuvable.";
                        throw new System.IO.FileNotFoundException("Fichier de référence [" + this.RepRef + "\\" + fmt.RefCtl + "] introuvable.");
                    }
                    break;
                default:
                    this.MsgErr = "Type de contrôle inconnu.";
                    return (false);
            }
            // message d'erreur générique si message d'erreur non renseignée.
            if (!valRetour && string.Compare(fmt.ErrMessage, string.Empty) == 0)
            {
                // Used when a check failed without its own message, such as a date that does not
                // parse.
                fmt.ErrMessage = "Format incorrect.";
            }
            // An optional field that failed returns true with its ErrMessage still set.
            return (valRetour || fmt.Optionnel);
        }


        /// <summary>
        /// Returns field iNoChp by summing the sizes of the fields before it: sizes 3, 5 and 2 with
        /// iNoChp 2 give offset 8 and length 2.
        /// </summary>
        private string RecupChp(String sEnr, int iNoChp, System.Collections.ArrayList aFmtFic)
        {
            int Idx = 0;
            for (int iC = 0; iC < iNoChp; iC++)
            {
                Idx += ((CChampFmtFic)aFmtFic[iC]).Taille;
            }
            return sEnr.Substring(Idx, ((CChampFmtFic)aFmtFic[iNoChp]).Taille);
        }

        /// <summary>
        /// Searches the in-memory list of the named reference file; any other name returns false.
        /// </summary>
        private bool IsValDansRef(String sValRech, String sFicRef)
        {
            switch (sFicRef)
            {
                case "ccam.ref":
                    // IndexOf compares case-sensitively, and CtlChamp has already upper-cased the
                    // value, so lines with lower-case letters never match.
                    return (this.ccam_ref.IndexOf(sValRech.Trim()) > -1);
                case "codeactersf.ref":
                    return (this.codeactersf_ref.IndexOf(sValRech.Trim()) > -1);
                case "ghsght.ref":
                    return (this.ghsght_ref.IndexOf(sValRech.Trim()) > -1);
                case "nabm.ref":
                    try
                    {
                        // Convert.ToInt32 drops leading zeros, so "0042" is looked up as "42". A
                        // non-numeric value raises an Exception quoting the value and the parse
                        // error.
                        return (this.nabm_ref.Contains(Convert.ToInt32(sValRech).ToString()));
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Problème de parse ligne RSFL, Code de l'acte non numerique :"
                                            + sValRech
                                            + e.Message);
                    }
                default:
                    break;
            }
            return (false);
        }

        private bool IsValDansRef(String sValRech, String sFicRef, int tailleCtl)
        {
            // The && skips the lookup when the value is shorter than tailleCtl; otherwise only its
            // first tailleCtl characters are searched.
            return sValRech.Length >= tailleCtl && this.IsValDansRef(sValRech.Substring(0, tailleCtl), sFicRef);
        }

    }
}
