/*
 * Tests ControlRSF.VerifierRSF from end to end, and CCtrlFmtFicSep one record at a time, on RSF
 * files. The constructor writes one format for each record type a, b, c, h, i, m, p and l into fmt
 * and four reference lists into ref, then points the checker at fresh wks and out folders and at
 * rsf.txt and rsf.res. VerifierRSF keeps the header and the accepted records in input order in
 * ResultFile and writes a log for each type, plus rsfinconnu and verifrsf, into OutputDir. A
 * failing step throws ControlRSFException.
 */
using System;
using System.IO;
using System.Linq;
using QUATEVIA.API.PP.MCO.AGRAF;
using Xunit;

namespace AGRAF.Tests
{
    // The RSF check as 004 runs it: formats and reference lists written here, the sort done by the
    // native libtrific.so (stubs/native/trific.c) beside the binaries. Paths are joined with "\"
    // (MONO_IOMAP=all in the test command).
    public class ControlRSFTests
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        readonly ControlRSF ctrl;

        static string Champ(string libelle, int taille, string type, string refctl, string cadrage = "exact", bool optionnel = false)
        {
            // Every field is written with an explicit optionnel attribute, "true" or "false", and
            // cadrage defaults to exact.
            return "  <champ libelle=\"" + libelle + "\">\n    <taille>" + taille + "</taille>\n    <typectl optionnel=\"" + optionnel.ToString().ToLower()
                 + "\">" + type + "</typectl>\n    <refctl>" + refctl + "</refctl>\n    <cadrage>" + cadrage + "</cadrage>\n  </champ>\n";
        }

        public ControlRSFTests()
        {
            string fmt = Dossier("fmt"), refs = Dossier("ref");
            foreach (char t in "abchimpl")
            {
                // Each record starts with its type letter in upper case, a 9-digit FINESS number
                // and an 8-character date, 18 characters in all. C adds an optional 7-character
                // CCAM code, and L adds an 8-character act code and a 2-digit quantity.
                string champs = Champ("Type", 1, "regex", "^" + char.ToUpper(t) + "$") + Champ("Finess", 9, "regex", "^[0-9]{9}$") + Champ("Date", 8, "natif", "date");
                if (t == 'c') champs += Champ("Code CCAM", 7, "ref", "ccam.ref", "gauche", true);
                if (t == 'l') champs += Champ("Code acte 1", 8, "ref", "nabm.ref", "droite") + Champ("Quantité acte 1", 2, "regex", "^[0-9]{2}$");
                File.WriteAllText(Path.Combine(fmt, "rsf_" + t + ".fmt"), "<format libelle=\"RSF " + t + "\" code=\"RSF" + t + "\">\n" + champs + "</format>\n");
            }
            File.WriteAllText(Path.Combine(refs, "ccam.ref"), "AAFA001\nAAFA002\n");
            File.WriteAllText(Path.Combine(refs, "codeactersf.ref"), "");
            File.WriteAllText(Path.Combine(refs, "ghsght.ref"), "");
            File.WriteAllText(Path.Combine(refs, "nabm.ref"), "1104\n0042\n");
            ctrl = new ControlRSF
            {
                FormatDescDir = fmt, ReferenceDir = refs, TemporyDir = Dossier("wks"), OutputDir = Dossier("out"),
                FileToControl = Path.Combine(dir, "rsf.txt"), ResultFile = Path.Combine(dir, "rsf.res"),
            };
        }

        string Dossier(string nom)
        {
            return Directory.CreateDirectory(Path.Combine(dir, nom)).FullName;
        }

        string Log(string nom)
        {
            return File.ReadAllText(Path.Combine(ctrl.OutputDir, nom), System.Text.Encoding.Default);
        }

        [Fact]
        public void ChecksAnRsfFileAndKeepsItsOrder()
        {
            // The header is a 9-digit number followed by 50 zeros, 59 characters, and it comes out
            // unchanged.
            string entete = "930000001" + new string('0', 50);
            File.WriteAllLines(ctrl.FileToControl, new[]
            {
                entete, "A12345678913012016", "C12345678901012016ZZZZ999", "L123456789010120160000110401",
                "L123456789010120160000004201", "X junk", "B12345678931022016",
            });

            ctrl.VerifierRSF();

            Assert.Equal(new[]
            {
                entete, "A12345678913012016", "C12345678901012016ZZZZ999", "L123456789010120160000110401",
                "L1234567890101201600000042", "B12345678931022016",
            }, File.ReadAllLines(ctrl.ResultFile));
            // Unknown records are logged as their 10-digit line number and the line itself, each
            // in brackets.
            Assert.Equal("[0000000006][X junk]", Log("rsfinconnu.log.txt").Trim());
            Assert.Contains("[Format : RSFc][Champs : Code CCAM]->\"ZZZZ999\" n'est pas une valeur autorisée.", Log("rsfc.log.txt"));
            Assert.Contains("[Champs : Code acte 1]->\"00000042\" n'est pas une valeur autorisée.", Log("rsfl.log.txt"));
            Assert.Contains("[Champs : Date]->Format incorrect.", Log("rsfb.log.txt"));
            Assert.Equal("", Log("rsfa.log.txt")); // 13 January, read ddMMyyyy whatever the culture
            string resume = Log("verifrsf.log.txt");
            Assert.Contains("RSF EXPLOITABLES                        : 1 (50 %)", resume);
            Assert.Contains("       - ERREURS NON BLOQUANTES         : 1 (100 %)", resume);
            // No working file is left in TemporyDir once the check ends.
            Assert.Empty(Directory.GetFiles(ctrl.TemporyDir));
        }

        // Act codes are looked up by their integer value; blank or zero act codes, quantities and
        // act dates pass.
        [Theory]
        [InlineData("L123456789010120160000110401", true)]
        [InlineData("L12345678901012016        01", true)]
        [InlineData("L123456789010120160000000000", true)]
        [InlineData("L123456789010120160000999901", false)]
        [InlineData("L1234567890101201611O4    01", false)]
        public void ActCodesAreCheckedAgainstNabm(string enr, bool attendu)
        {
            var fic = new CCtrlFmtFicSep(ctrl.ReferenceDir, ctrl.FormatDescDir);
            // The record is given a 10-digit line number in front, here 2, the form ValidFic
            // reads.
            File.WriteAllText(Path.Combine(dir, "l.tmp"), "0000000002" + enr + "\n");

            fic.ValidFic("L", Path.Combine(dir, "l.tmp"), Path.Combine(dir, "l.log"), Path.Combine(dir, "l.tt"), out int lu, out int ok, out int ko, out int nb);

            // The rows test act codes: 1104 is listed, a blank act code with quantity 01 passes,
            // act code 0 with quantity 00 passes, 9999 is not listed, and "11O4" holds a letter O
            // and is refused; ok is 1 only if the single record passed.
            Assert.Equal(attendu ? 1 : 0, ok);
        }

        // An empty line, such as a trailing blank line, goes to the unknown records.
        [Fact]
        public void AnEmptyLineIsAnUnknownRecord()
        {
            string entete = "930000001" + new string('0', 50);
            // WriteAllLines ends every line, including the last, so the file holds the header, the
            // A record and an empty third line.
            File.WriteAllLines(ctrl.FileToControl, new[] { entete, "A12345678913012016", "" });

            ctrl.VerifierRSF();

            Assert.Equal(new[] { entete, "A12345678913012016" }, File.ReadAllLines(ctrl.ResultFile));
            Assert.Equal("[0000000003][]", Log("rsfinconnu.log.txt").Trim());
        }

        // A CCAM code must be a whole line of ccam.ref: a blank or partial code is not listed
        // (non-blocking, the field is optional).
        [Theory]
        [InlineData("AAFA001", 0)]
        [InlineData("AAFA00 ", 1)]
        [InlineData("FA001  ", 1)]
        [InlineData("       ", 1)]
        public void CcamCodesMatchAWholeLine(string code, int nonBloquants)
        {
            var fic = new CCtrlFmtFicSep(ctrl.ReferenceDir, ctrl.FormatDescDir);
            File.WriteAllText(Path.Combine(dir, "c.tmp"), "0000000002C12345678901012016" + code + "\n");

            fic.ValidFic("C", Path.Combine(dir, "c.tmp"), Path.Combine(dir, "c.log"), Path.Combine(dir, "c.tt"), out int lu, out int ok, out int ko, out int nb);

            // "AAFA001" is listed. A code cut short, shifted or blank is not, yet the record still
            // passes with one non-blocking error because the field is optional.
            Assert.Equal(new[] { 1, nonBloquants }, new[] { ok, nb });
        }

        // A format written without whitespace between the elements gives the same fields; a line
        // that stops the check leaves the lines checked before it in the output.
        [Fact]
        public void CompactFormatAndStoppedCheck()
        {
            string a = Path.Combine(ctrl.FormatDescDir, "rsf_a.fmt"), tt = Path.Combine(dir, "a.tt");
            File.WriteAllText(a, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(a), @">\s+<", "><"));
            var fic = new CCtrlFmtFicSep(ctrl.ReferenceDir, ctrl.FormatDescDir);
            // The second record, "A1", is far shorter than the 18 characters rsf_a.fmt needs, and
            // it ends the check with ArgumentOutOfRangeException.
            File.WriteAllText(Path.Combine(dir, "a.tmp"), "0000000002A12345678913012016\nA1\n");

            Assert.Throws<ArgumentOutOfRangeException>(() => fic.ValidFic("A", Path.Combine(dir, "a.tmp"), Path.Combine(dir, "a.log"), tt, out int lu, out int ok, out int ko, out int nb));
            Assert.Equal(new[] { "0000000002A12345678913012016" }, File.ReadAllLines(tt));
        }

        /// <summary>
        /// Each row removes one input: the A format, so the format step fails; the RSF file itself,
        /// where the cause is null and the message ends with the step's name; or nothing, so the
        /// empty file fails at the sort.
        /// </summary>
        [Theory]
        [InlineData("rsf_a.fmt", "Contrôle totalité des formats de RSF", "introuvable.")]
        [InlineData("rsf.txt", "Fichier de RSF introuvable", null)]
        [InlineData(null, "Tri des RSF", "Fichier vide")]
        public void StopsWithTheStepThatFailed(string absent, string etape, string cause)
        {
            File.WriteAllText(ctrl.FileToControl, "");
            if (absent != null) File.Delete(absent == "rsf.txt" ? ctrl.FileToControl : Path.Combine(ctrl.FormatDescDir, absent));

            var e = Assert.Throws<ControlRSFException>(() => ctrl.VerifierRSF());

            // The message is the fixed title, a CRLF, then the name of the step that failed.
            Assert.StartsWith("Contrôle des RSF\r\n" + etape, e.Message);
            Assert.EndsWith(cause ?? etape, e.Message);
        }
    }
}
