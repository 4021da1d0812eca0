namespace CtrlFormatRSS
{
    /// <summary>
    /// Zero-based character offsets and widths of fixed-width fields in one summary line; every
    /// Substring, Remove and Insert in the control routine takes its offset and width from
    /// here.
    /// </summary>
    class Cst
    {
        public class Positions
        {
            public class Rss
            {
                public const int noVersionFormatRss = 9;
                public const int noRss = 27;
                /// <summary>
                /// Stay number starts right after the summary number: 27 + 20 = 47.
                /// </summary>
                public const int noAdminSej = noRss + Tailles.Rss.noRSS;
                public const int noUM = 86;
                public const int dateSortieUM = 102;
                /// <summary>
                /// 102 + 8 + 23 = 133; nothing in the control routine reads this offset.
                /// </summary>
                public const int nbDA = dateSortieUM + Tailles.Rss.dateSortieUM + 23;
                public const int nbDAD = nbDA + Tailles.Rss.nbDA;
            }
        }
        public class Tailles
        {
            public class Rss
            {
                public const int noVersionFormatRss = 3;
                public const int noRSS = 20;
                public const int noAdminSej = 20;
                public const int noUM = 4;
                public const int dateSortieUM = 8;
                public const int nbDA = 2;
            }
        }
    }
}
