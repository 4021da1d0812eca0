/*
 * Names shared by the Agraf queries: the tables, columns, date bounds, field layout, index and
 * select statements of the database built around MED_PAT and PIP_PAT and their _EXP export tables.
 * Utils builds its date bounds from Bornes, and the Index and most Select statements work on
 * CPTENR, the column that links a row to its export row.
 */
namespace Quatevia.Pmsi.Agraf
{
    public class Constants
    {
        public class Tables
        {
            public const string medPatExp = "MED_PAT_EXP";
            public const string pipPatExp = "PIP_PAT_EXP";
        }

        public class Champs
        {
            public const string dateDisp = "DATEDEB";
            public const string dateFin = "DATEFIN";
            public const string datePose = "DATEPOSE";
            /// <summary>
            /// dateMedPatExp is the DATEDISP column of med_PAT_EXP, the one reqBorneBasseMed reads;
            /// dateDisp holds DATEDEB.
            /// </summary>
            public const string dateMedPatExp = "DATEDISP";
            public const string dateRsaAdm = "DATENT";
        }

        public class Bornes
        {
            public const string LowerLimit = "0101";
            /// <summary>
            /// Month-end days written ddmm, one for each month in order. Utils.DateFinPeriode
            /// indexes this with the period minus one, and period 0 stands for 12, so period "12"
            /// picks "3112" after the year.
            /// </summary>
            public static string[] datesFin =  {"3101",
                                                "2802",
                                                "3103",
                                                "3004",
                                                "3105",
                                                "3006",
                                                "3107",
                                                "3108",
                                                "3009",
                                                "3110",
                                                "3011",
                                                "3112"};
        }

        public class Positions
        {
            /// <summary>
            /// Paired by name with Tailles.noAdminSej: the stay number field starts at 11 and is 20
            /// wide.
            /// </summary>
            public const int noAdminSej = 11;
        }

        public class Tailles
        {
            public const int noAdminSej = 20;
        }

        public class Index
        {
            /// <summary>
            /// Indexes on CPTENR, the join column of the export checks in Select; WITH IGNORE NULL
            /// leaves rows without a CPTENR out of the index.
            /// </summary>
            public const string IdxMedPatCptEnr = "CREATE INDEX idx1 ON med_PAT(CPTENR) WITH IGNORE NULL";
            public const string IdxMedPatExpCptEnr = "CREATE INDEX idx2 ON med_PAT_EXP(CPTENR) WITH IGNORE NULL";
            public const string IdxPIPPatCptEnr = "CREATE INDEX idx13 ON PIP_PAT(CPTENR) WITH IGNORE NULL";
            public const string IdxPIPPatExpCptEnr = "CREATE INDEX idx14 ON PIP_PAT_EXP(CPTENR) WITH IGNORE NULL";
        }

        public class Select
        {
            /// <summary>
            /// Rows whose export row has DATEDEB 01/05/1968, the value that Utils' bounds exclude;
            /// the equality test in WHERE keeps only rows that have a matching export row.
            /// </summary>
            public const string medSansDateAdministration = "SELECT * FROM MED_PAT WHERE CPTENR IN " +
                                                            "(SELECT med_PAT.CPTENR FROM med_PAT " +
                                                            "LEFT JOIN med_PAT_EXP ON med_PAT.CPTENR = med_PAT_EXP.CPTENR " +
                                                            "WHERE med_PAT_EXP.DATEDEB='01/05/1968')";
            public const string medCodesUCDnExistePas = "SELECT * FROM MED_PAT " +
                                                        "WHERE TRIM(MED_PAT.CODEUCD) NOT IN " +
                                                        "(SELECT LISTE_UCD.CODEUCD from LISTE_UCD)";
            /// <summary>
            /// The LEFT JOIN with IS NULL keeps the rows that have no export row; PIPNonExportes
            /// does the same for PIP_PAT, sorted by stay and then by CPTENR.
            /// </summary>
            public const string medNonExportes = "SELECT * FROM med_PAT WHERE CPTENR IN " +
                                                 "(SELECT med_PAT.CPTENR FROM med_PAT " +
                                                 "LEFT JOIN med_PAT_EXP ON med_PAT.CPTENR = med_PAT_EXP.CPTENR " +
                                                 "WHERE med_PAT_EXP.CPTENR IS NULL)";
            public const string PIPNonExportes = "SELECT * FROM PIP_PAT WHERE CPTENR IN" +
                                                 " (SELECT PIP_PAT.CPTENR FROM PIP_PAT LEFT JOIN PIP_PAT_EXP ON PIP_PAT.CPTENR = PIP_PAT_EXP.CPTENR WHERE PIP_PAT_EXP.CPTENR IS NULL)" +
                                                 " ORDER BY PIP_PAT.ADMNOSEJ,PIP_PAT.CPTENR";
        }
    }
}
