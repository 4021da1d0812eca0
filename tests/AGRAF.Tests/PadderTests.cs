/*
 * Checks that PadderMCO rewrites RSA, ANO and RSFA text files in place into a wider fixed-width
 * layout. Each test writes lines to a temporary file, runs one Pad method on it and reads the file
 * back. Lines already in the target shape must stay untouched, and the year argument decides
 * whether a line is padded and toward which format.
 */
using System.IO;
using Padder;
using Xunit;

namespace AGRAF.Tests
{
    public class PadderTests
    {
        static string Fichier(params string[] lignes)
        {
            // Each call creates a new random temporary directory, so tests never share a file even
            // though the file name is fixed.
            string f = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "930000001.2013.1.RSA");
            File.WriteAllLines(f, lignes);
            return f;
        }

        [Fact]
        public void PadsAnRsaLineToTheNextLayout()
        {
            // Format "218" at [9,12), 2 acts at [50,52), 1 asymmetric act at [123], then the
            // 7-character asymmetric block, two 40-character acts and the rest.
            string ligne = "123456789218" + new string('x', 38) + "02" + new string('y', 71) + "1" + new string('z', 92)
                         + "ASYM001" + "A1" + new string('a', 22) + "bbbbbbbbcccccccc" + "A2" + new string('d', 22) + "eeeeeeeeffffffff" + "REST";
            string deja = "123456789220" + new string('w', 300);
            string f = Fichier(ligne, deja);

            new PadderMCO().PadRSA(f, "2013", false);

            string[] sortie = File.ReadAllLines(f);
            // The format becomes 220, one space goes in after 108 characters and six after 123,
            // and each 40-character act gains nine spaces before each of its two 8-character
            // fields, so 307 characters grow to 350.
            string attendu = "123456789220" + ligne.Substring(12, 96) + " " + ligne.Substring(108, 15) + "      " + ligne.Substring(123, 93)
                           + "ASYM001" + "A1" + new string('a', 22) + new string(' ', 9) + "bbbbbbbb" + new string(' ', 9) + "cccccccc"
                           + "A2" + new string('d', 22) + new string(' ', 9) + "eeeeeeee" + new string(' ', 9) + "ffffffff" + "REST";
            Assert.Equal(new[] { attendu, deja }, sortie);
            Assert.Equal(350, sortie[0].Length);
            // The working copy written beside the file must be deleted once padding finishes.
            Assert.False(File.Exists(f + ".tmp.txt"));
        }

        [Theory]
        [InlineData("2013", "219")]
        [InlineData("2014", "220")]
        public void TheYearChoosesTheTargetFormat(string annee, string autre)
        {
            string ligne = "123456789" + autre + new string('x', 38) + "00" + new string('y', 71) + "0" + new string('z', 92);
            string f = Fichier(ligne);

            new PadderMCO().PadRSA(f, annee, true);

            // 2013 targets format 220 and 2014 targets 219, so each input starts in the other
            // format.
            Assert.Equal(annee == "2013" ? "220" : "219", File.ReadAllLines(f)[0].Substring(9, 3));
        }

        [Fact]
        public void PadsAnAnoLineOfTheOldLength()
        {
            string ancienne = new string('A', 28) + new string('B', 186), nouvelle = new string('C', 216);
            string f = Fichier(ancienne, nouvelle);

            new PadderMCO().PadANO(f, "2013");

            // Only the 214-character line gets 00 inserted after 28 characters; the 216-character
            // line already has the new length.
            Assert.Equal(new[] { new string('A', 28) + "00" + new string('B', 186), nouvelle }, File.ReadAllLines(f));
        }

        [Fact]
        public void PadsRsfaLinesWithDayCountsFromTheEntryDate()
        {
            string a = "0123456789A" + new string('a', 96) + "01012013" + new string('t', 32);
            string b = "0123456789B" + new string('b', 100) + "31012013";
            string l = "0123456789L" + new string('l', 101) + "01012013" + "02012013" + "        " + "31122012" + "xxxxxxxx";
            string f = Fichier(a, b, l, "0123456789Z-unchanged");

            new PadderMCO().PadRSFA(f, "2013");

            // Character 10 is the record type. The A line's date is removed and serves as the
            // entry date. Each B or L date becomes a 5-character day count from it, so 31012013
            // gives 30. Blank or invalid dates become spaces, and other types are kept.
            Assert.Equal(new[]
            {
                "0123456789A" + new string('a', 96) + new string('t', 32),
                "0123456789B" + new string('b', 10) + "   30" + new string('b', 90),
                "0123456789L" + new string('l', 27) + "    0" + new string('l', 16) + "    1" + new string('l', 16)
                    + "     " + new string('l', 16) + "   -1" + new string('l', 16) + "     " + new string('l', 10),
                "0123456789Z-unchanged",
            }, File.ReadAllLines(f));
        }

        [Fact]
        public void RsfaIsLeftAsIsForAnotherYear()
        {
            string f = Fichier("0123456789B" + new string('b', 100) + "31012013");

            new PadderMCO().PadRSFA(f, "2014");

            Assert.Equal(new[] { "0123456789B" + new string('b', 100) + "31012013" }, File.ReadAllLines(f));
        }

        /// <summary>
        /// The count is right-aligned in five characters, blank when a date is empty or invalid,
        /// and clamped to 99999 or -9999.
        /// </summary>
        [Theory]
        [InlineData("01012013", "31012013", "   30")]
        [InlineData("31012013", "01012013", "  -30")]
        [InlineData("", "01012013", "     ")]
        [InlineData("31022013", "01012013", "     ")]
        [InlineData("01011900", "31122199", "99999")]
        [InlineData("31122199", "01011900", "-9999")]
        public void CountsDaysBetweenTwoDates(string d1, string d2, string attendu)
        {
            Assert.Equal(attendu, PadderMCO.NbJoursEntre2Dates(d1, d2));
        }
    }
}
