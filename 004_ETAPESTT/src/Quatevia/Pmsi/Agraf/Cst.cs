/*
 * Gathers the fixed values that the processing shares, grouped in nested classes: key strings,
 * application file names, field offsets and widths for fixed-width record lines, step labels,
 * table and column names, month-end strings and SQL text. Nothing here runs logic; callers only
 * read these values. Each offset class is meant to be read with the same-named width in Tailles to
 * cut a field out of a line. Most members are const, so their values are copied into calling code
 * at compile time, while the static fields of Appli and Bornes are mutable state shared across the
 * process.
 */
namespace Quatevia.Pmsi.Agraf
{

    /// <summary>
    /// Valeurs constantes
    /// </summary>
    public class Cst
    {

        /// <summary>
        /// Valeurs constantes des Paramètres
        /// </summary>
        public class Param
        {

            /// <summary>
            /// Valeurs constantes des rubriques
            /// </summary>
            public class Rubrique
            {
                public const string Param = "Param";
                public const string Svg = "Svg";
                public const string Tables = "Tables";
            }

            /// <summary>
            /// Valeurs constantes des éléments pour l'automatisation du traitement AGRAF
            /// </summary>
            public class Automatisation
            {
                public const string Param = "Param";
                public const string FicXml = "Ficxml";
            }

            /// <summary>
            /// Valeurs constantes des éléments
            /// </summary>
            public class Element
            {
                public const string Report = "Report";
                public const string SvgEffectuee = "SvgEffectuee";
                public const string TblLISTEUMRecree = "TblLISTEUMRecree";
                public const string TblLISTEUMRecreePourModeHosp = "TblLISTEUMRecreePourModeHosp";
                public const string RepTravail = "RepTravail";
                public const string RepSauvegarde = "RepSauvegarde";
            }
        }

        /// <summary>
        /// Relatif au programme principal
        /// </summary>
        public class Appli
        {
            /// <summary>
            /// Const, so another assembly that reads this value only sees a change once it is
            /// rebuilt.
            /// </summary>
            public const string AnneeCampagne = "2016";
            public const string NomRepTravailGENRSA = "AGRAF";
            public const string nomFicIni = "wgenrsa.ini";
            public const string RepQUATEVIA = @"QUATEVIA";
            public const string Nom = "Genrsa";
            public const string chemin = @"\QUATEVIA\Genrsa";
            public const string nomBdd = "genrsa.mdb";
            public const string nomFicAllUsers = "allusers.par";
            public const string nomFicAllUsersTxt = "allusers.txt";
            public const string nomFicUser = "user.par";
            /// <summary>
            /// Static rather than const: modeSkipInterfaceUM and modeSilencieux can be switched at
            /// run time, and every reader in the process sees the new value.
            /// </summary>
            public static bool modeSkipInterfaceUM = false;
            public static bool modeSilencieux = false;
            /// <summary>
            /// Relative path with a trailing backslash, so a file name can be appended directly.
            /// </summary>
            public static string unzipfolder = @"temp\";
            public static string nomRefFiness = @"TableFiness.txt";
            /// <summary>
            /// Index 0 holds Janvier, so month number m maps to Mois[m - 1]; only the reference is
            /// static, and callers can still overwrite the elements.
            /// </summary>
            public static string[] Mois = new string[] { "Janvier", "Février", "Mars", "Avril", "Mai", "Juin", "Juillet", "Août", "Septembre", "Octobre", "Novembre", "Décembre" };
        }

        /// <summary>
        /// Positions des champs dans les lignes des fichiers
        /// </summary>
        public class Positions
        {
            /// <summary>
            /// This offset is separate from the nested classes' members of the same name, because
            /// each record type has its own offset.
            /// </summary>
            public const int noAdminSej = 11;

            /// <summary>
            /// Positions des éléments dans la ligne du fichier RSS
            /// </summary>
            public class Rss
            {
                /// <summary>
                /// With the Tailles widths these fields sit back to back: noRss 27 + 20 = 47
                /// (noAdminSej), dateNaiss 77 + 8 = 85 (sexe), and 85 + 1 = 86 (noUM, 4 wide).
                /// </summary>
                public const int noAdminSej = 47;
                public const int noUM = 86;
                public const int dateNaiss = 77;
                public const int sexe = 85;
                public const int noRss = 27;
            }

            /// <summary>
            /// Positions des éléments dans la ligne du fichier HospPmsi ano
            /// </summary>
            public class AnoHosp
            {
                /// <summary>
                /// noAnonyme 23 + 17 = 40, where noAdminSej begins; noAdminSejMere at 158 is read
                /// with its own 20-character width.
                /// </summary>
                public const int noAdminSej = 40;
                public const int noAdminSejMere = 158;
                public const int noAnonyme = 23;
            }
            /// <summary>
            /// Positions des éléments dans la ligne du fichier HospPmsi
            /// </summary>
            public class HospPmsi
            {
                /// <summary>
                /// noRSS at 0 and noAdminSej at 20, each 20 wide, exactly fill the 40 characters of
                /// Tailles.LigneHospPmsi.
                /// </summary>
                public const int noAdminSej = 20;
                public const int noRSS = 0;
            }

            public class AnoPmsi
            {
                /// <summary>
                /// Read with Tailles.noRss, this field spans 25 up to 45.
                /// </summary>
                public const int noRSS = 25;
            }

            /// <summary>
            /// Positions des éléments dans la ligne du fichier actes anonymisés
            /// </summary>
            public class Ano
            {
                /// <summary>
                /// Ends are 30 + 17 = 47, 52 + 10 = 62 and 173 + 32 = 205, so a line shorter than
                /// 205 characters cannot hold noAnoMereEnfant.
                /// </summary>
                public const int noAnonyme = 30;
                public const int numseqPMSI = 52;
                public const int noAnoMereEnfant = 173;
            }

        }

        /// <summary>
        /// Tailles d'éléments de lignes de fichiers
        /// </summary>
        public class Tailles
        {
            /// <summary>
            /// Widths are looked up by the same member name as the offset in Positions;
            /// LigneHospPmsi gives the full 40-character span of the HospPmsi fields.
            /// </summary>
            public const int noAdminSej = 20;
            public const int noAdminSejMere = 20;
            public const int noAnoMereEnfant = 32;
            public const int noUM = 4;
            public const int sexe = 1;
            public const int dateNaiss = 8;
            public const int noRss = 20;
            public const int lgEnregFicImportUM = 28;
            public const int LigneHospPmsi = 40;
            public const int noAnonyme = 17;
            public const int numseqPMSI = 10;
        }

        public class FichiersTest
        {
            /// <summary>
            /// RSS repeats repBase written out in full, followed by a file name, so editing one of
            /// them leaves the other unchanged.
            /// </summary>
            public const string repBase = @"P:\API\pole pmsi\MCO\2014\M08\GENRSA\11.5.2.8\Tests\sansLamda\light\";
            public const string RSS = @"P:\API\pole pmsi\MCO\2014\M08\GENRSA\11.5.2.8\Tests\sansLamda\light\000000001.2014.1.rsa.rss";
        }

        public class EtapesAgraf
        {
            /// <summary>
            /// Display texts only; this class holds no execution order.
            /// </summary>
            public const string anonymisationRSA = "Anonymisation du fichier RSA";
            public const string analyseFactures = "Analyse des factures";
            public const string couplageRSSetRSF = "Couplage des RSS et des RSF";
            public const string creationFicLegEtSta = "Création des fichiers LEG et STA";
            public const string controleRsf = "Contrôle des factures";
            public const string mappageCodesRetour = "Mappage des codes retour";
            public const string calculeNbAnoDistincts = "Calcul du nombre de n° ANO distincts";
            public const string chainageMereEnfant = "Chaînage mère enfant";
            public const string traitementFichComp = "Traitement des fichiers FICHCOMP";
            public const string gestionLog = "Gestion des fichiers de log";
            public const string paddeDesFichiers = "Padding des fichiers de sortie";
            public const string creationSauvegarde = "Création des fichiers de sauvegarde";
            public const string creationExport = "Création du fichier d'Export e-PMSI";
            public const string finTraitement = "Fin du traitement";
        }

        public class EtapesFichComp
        {
            public const string CreerRSSAdmin = "Création fichier RSS Admin";
            public const string ttDmi = "Traitement des DMI";
            public const string ttMed = "Traitement MED";
            public const string ttMedAtu = "Traitement MED ATU";
            public const string ttMedThrombo = "Traitement MED THROMBO";
            public const string ttPo = "Traitement PO";
            public const string ttPie = "Traitement PIE";
            public const string ttDip = "Traitement DIP";
            public const string ttOrp = "Traitement ORP";
        }

        public class Tables
        {
            /// <summary>
            /// The same table that Index and Select refer to as med_PAT_EXP.
            /// </summary>
            public const string medPatExp = "MED_PAT_EXP";
        }

        public class Champs
        {
            /// <summary>
            /// Use the string values, not the member names: dateDisp holds DATEDEB and
            /// dateMedPatExp holds DATEDISP.
            /// </summary>
            public const string dateDisp = "DATEDEB";
            public const string dateFin = "DATEFIN";
            public const string datePose = "DATEPOSE";
            public const string dateMedPatExp = "DATEDISP";
            public const string dateRsaAdm = "DATENT";
        }

        public class Bornes
        {
            /// <summary>
            /// Four digits, day then month, so inf is day 01 of month 01.
            /// </summary>
            public const string inf = "0101";

            /// <summary>
            /// Twelve entries indexed by month minus one, with the same indexing as Appli.Mois:
            /// month 2 gives datesFin[1] = "2902".
            /// </summary>
            public static string[] datesFin = new string[] { "3101", "2902", "3103", "3004", "3105", "3006", "3107", "3108", "3009", "3110", "3011", "3112" };
        }

        public class Index
        {
            /// <summary>
            /// Jet SQL for the .mdb database; WITH IGNORE NULL leaves rows with a null CPTENR out
            /// of the index, and the Select queries join on this column.
            /// </summary>
            public const string IdxMedPatCptEnr = "CREATE INDEX idx1 ON med_PAT(CPTENR) WITH IGNORE NULL";
            public const string IdxMedPatExpCptEnr = "CREATE INDEX idx2 ON med_PAT_EXP(CPTENR) WITH IGNORE NULL";
            public const string IdxPIPPatCptEnr = "CREATE INDEX idx13 ON PIP_PAT(CPTENR) WITH IGNORE NULL";
            public const string IdxPIPPatExpCptEnr = "CREATE INDEX idx14 ON PIP_PAT_EXP(CPTENR) WITH IGNORE NULL";
        }

        public class Select
        {
            /// <summary>
            /// Selects med_PAT rows whose export row has DATEDEB equal to a fixed literal.
            /// </summary>
            public const string medSansDateAdministration = "SELECT * FROM MED_PAT WHERE CPTENR IN (SELECT med_PAT.CPTENR FROM med_PAT LEFT JOIN med_PAT_EXP ON med_PAT.CPTENR = med_PAT_EXP.CPTENR WHERE med_PAT_EXP.DATEDEB='01/05/1968')";
            /// <summary>
            /// The five queries differ only in the CAUSEREJET code, '1' to '5', each returning the
            /// rejected rows for one cause.
            /// </summary>
            public const string medATUerreurFINESS = "SELECT * FROM MED_PAT_REJ WHERE CAUSEREJET='1'";
            public const string medATUerreurTypePrest = "SELECT * FROM MED_PAT_REJ WHERE CAUSEREJET='2'";
            public const string medATUerreurRSSFacture = "SELECT * FROM MED_PAT_REJ WHERE CAUSEREJET='3'";
            public const string medATUerreurDateEntree = "SELECT * FROM MED_PAT_REJ WHERE CAUSEREJET='4'";
            public const string medATUerreurHorsPeriode = "SELECT * FROM MED_PAT_REJ WHERE CAUSEREJET='5'";
            /// <summary>
            /// A UCD code counts as missing when the outer join matches it in neither CODEUCD7 nor
            /// CODEUCD13.
            /// </summary>
            public const string medCodesUCDnExistePas = "SELECT * FROM MED_PAT WHERE TRIM(MED_PAT.CODEUCD) in (select MED_PAT.CODEUCD from MED_PAT LEFT OUTER JOIN LISTE_UCD on MED_PAT.CODEUCD = LISTE_UCD.CODEUCD7 or MED_PAT.CODEUCD = LISTE_UCD.CODEUCD13 where LISTE_UCD.CODEUCD13 is null and LISTE_UCD.CODEUCD7 is null)";
            /// <summary>
            /// The LEFT JOIN with IS NULL keeps the med_PAT rows that have no med_PAT_EXP row with
            /// the same CPTENR.
            /// </summary>
            public const string medNonExportes = "SELECT * FROM med_PAT WHERE CPTENR IN (SELECT med_PAT.CPTENR FROM med_PAT LEFT JOIN med_PAT_EXP ON med_PAT.CPTENR = med_PAT_EXP.CPTENR WHERE med_PAT_EXP.CPTENR IS NULL)";
        }
    }
}
