/*
 * Tests CCtrlFmtFicSep on one four-field format: a 3-character code looked up in codes.ref, an
 * optional 4-digit number and two 8-character dates, 23 characters in all. The constructor writes
 * the format and the reference list into a fresh temporary folder and builds the checker, and
 * xUnit runs it again for each test. Whole files go through ValidFic and single records through
 * the ValidFmtEnr overloads, which leave the message in MsgErr and the reformatted record in
 * ResFmt.
 */
using System.IO;
using QUATEVIA.API.PP.UTILS;
using Xunit;

namespace AGRAF.Tests
{
    // 003's generic record check driven by an XML format file; reference files are looked up as
    // dir + "\" + name (MONO_IOMAP=all in the test command).
    public class CCtrlFmtFicSepTests
    {
        /// <summary>
        /// Cadrage sets how each field is padded in the output: the code left-aligned, the number
        /// right-aligned and the dates kept exact; taillectl="2" is the width the code must reach
        /// for its lookup.
        /// </summary>
        const string Format = @"<format libelle=""Test"" code=""T1"">
  <champ libelle=""Code"">
    <taille>3</taille>
    <typectl>ref</typectl>
    <refctl taillectl=""2"">codes.ref</refctl>
    <cadrage>gauche</cadrage>
  </champ>
  <champ libelle=""Num"">
    <taille>4</taille>
    <typectl optionnel=""true"">regex</typectl>
    <refctl>^[0-9]+$</refctl>
    <cadrage>droite</cadrage>
  </champ>
  <champ libelle=""Debut"">
    <taille>8</taille>
    <typectl>natif</typectl>
    <refctl>date</refctl>
    <cadrage>exact</cadrage>
  </champ>
  <champ libelle=""Fin"">
    <taille>8</taille>
    <typectl>natif</typectl>
    <refctl>date</refctl>
    <cadrage>exact</cadrage>
  </champ>
</format>";

        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        readonly CCtrlFmtFicSep ctrl;

        public CCtrlFmtFicSepTests()
        {
            File.WriteAllText(Path.Combine(dir, "t1.fmt"), Format);
            File.WriteAllText(Path.Combine(dir, "codes.ref"), "<codes><code>AB</code><code>CD</code></codes>");
            ctrl = new CCtrlFmtFicSep(Path.Combine(dir, "t1.fmt"));
        }

        [Fact]
        public void ChecksAFixedWidthFileAgainstItsFormat()
        {
            string ent = Path.Combine(dir, "in.txt"), log = Path.Combine(dir, "log.txt"), sor = Path.Combine(dir, "out.txt");
            File.WriteAllLines(ent, new[] { "zz 12  0101201331012013", "ab 12  0101201331012013", "cd    70101201331012013" });

            bool ok = ctrl.ValidFic(ent, dir, log, sor, out int lu, out int nbOk, out int nbKo);

            // The result is false because one line failed, even though the other two are still
            // written.
            Assert.False(ok);
            Assert.Equal(new[] { 3, 2, 1 }, new[] { lu, nbOk, nbKo });
            Assert.Equal(new[] { "AB   120101201331012013", "CD    70101201331012013" }, File.ReadAllLines(sor));
            string journal = File.ReadAllText(log);
            Assert.Contains("[Ligne 1][zz 12  0101201331012013]", journal);
            Assert.Contains("[BLOQUANT][Format : T1 (Test)][Champs : Code]->ZZ n'est pas une valeur autorisee.", journal);
            // Only the line in error is logged.
            Assert.DoesNotContain("[Ligne 2]", journal);
        }

        [Fact]
        public void AnOptionalFieldInErrorDoesNotBlockTheRecord()
        {
            // "x1x " fails the Num regex, but the field is optional, so the record passes with a
            // non-blocking message.
            Assert.True(ctrl.ValidFmtEnr("abx1x  0101201331012013", dir));
            Assert.Equal("[NON BLOQUANT][Format : T1 (Test)][Champs : Num]->Format incorrect.", ctrl.MsgErr);
        }

        /// <summary>
        /// The dates are read as ddMMyyyy. The start may not fall before deb or after the end date,
        /// and the last row has 21 characters against the 23 the format needs.
        /// </summary>
        [Theory]
        [InlineData("ab 12  0101201331012013", "01012013", "31122013", true)]
        [InlineData("ab 12  0101201331012013", "01022013", "31122013", false)] // starts before the period
        [InlineData("ab 12  3101201301012013", "01012013", "31122013", false)] // start after end
        [InlineData("ab 12  3102201301032013", "01012013", "31122013", false)] // no 31 February
        [InlineData("ab 12  01012013310120", "01012013", "31122013", false)]   // length
        public void PeriodDatesMustLieInThePeriod(string enr, string deb, string fin, bool attendu)
        {
            Assert.Equal(attendu, ctrl.ValidFmtEnr(enr, deb, fin, dir));
        }

        [Fact]
        public void SeparatedRecordIsCheckedFieldByField()
        {
            Assert.False(ctrl.ValidFmtEnr("zz;12;01012013;31012013", ';', dir));
            // For a separated record, MsgErr has no BLOQUANT prefix and ends with a line feed.
            Assert.Equal("[Format : T1 (Test)][Champs : Code]->ZZ n'est pas une valeur autorisee.\n", ctrl.MsgErr);
            // This record has three fields where the format has four, so it fails.
            Assert.False(new CCtrlFmtFicSep(Path.Combine(dir, "t1.fmt")).ValidFmtEnr("ab;12;01012013", ';', dir));
        }

        // A format written without whitespace between the elements gives the same fields.
        [Fact]
        public void ACompactFormatFileKeepsItsFields()
        {
            // The regex strips the whitespace between tags, so the format file has no text between
            // its elements; the output must match what the indented format gives.
            File.WriteAllText(Path.Combine(dir, "t2.fmt"), System.Text.RegularExpressions.Regex.Replace(Format, @">\s+<", "><"));
            var compact = new CCtrlFmtFicSep(Path.Combine(dir, "t2.fmt"));

            Assert.True(compact.ValidFmtEnr("ab 12  0101201331012013", dir));
            Assert.Equal("AB   120101201331012013", compact.ResFmt);
        }

        // A code shorter than its lookup width is refused, and does not block when optional.
        [Fact]
        public void ACodeShorterThanItsLookupIsRefused()
        {
            File.WriteAllText(Path.Combine(dir, "t3.fmt"), Format.Replace("<typectl>ref", "<typectl optionnel=\"true\">ref"));

            // This blocks under the mandatory code: "a" has one character against a lookup width
            // of 2.
            Assert.False(ctrl.ValidFmtEnr("a  12  0101201331012013", dir));
            // In t3.fmt the code is optional, so an all-blank code no longer blocks the record.
            Assert.True(new CCtrlFmtFicSep(Path.Combine(dir, "t3.fmt")).ValidFmtEnr("   12  0101201331012013", dir));
        }

        [Fact]
        public void AMissingReferenceFileStopsTheCheck()
        {
            File.Delete(Path.Combine(dir, "codes.ref"));
            // A missing reference file is not reported as a field error: FileNotFoundException
            // reaches the caller.
            Assert.Throws<FileNotFoundException>(() => ctrl.ValidFmtEnr("ab 12  0101201331012013", dir));
        }
    }
}
