/*
 * Tests the any2ansi conversion, which rewrites a text file in Windows-1252 with line feeds and
 * sends lines outside the length bounds to the log. The read, ignored and error counts come back
 * through the ref arguments, and the return code tells which of the three files could not be
 * opened. Each test works in a fresh temporary folder made by Dossier.
 */
using System.IO;
using System.Text;
using QUATEVIA.API.PP.UTILS;
using Xunit;

namespace AGRAF.Tests
{
    public class Any2ansiTests
    {
        static string Dossier()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void ConvertsToAnsiAndFiltersLinesByLength()
        {
            string d = Dossier(), ent = Path.Combine(d, "in.txt"), sor = Path.Combine(d, "out.txt"), log = Path.Combine(d, "log.txt");
            // UTF-16 input with four lines and bounds 4 and 6: only "12ô45" (5 characters) is
            // written, the empty line is ignored because the flag is true, and "123" (3) and
            // "1234567" (7) are errors, logged as they stand.
            File.WriteAllText(ent, "12ô45\r\n\r\n123\r\n1234567\r\n", Encoding.Unicode);
            long lu = -1, ignore = -1, err = -1;

            int r = new Any2ansi().any2ansi(ent, sor, log, true, 4, 6, ref lu, ref ignore, ref err);

            Assert.Equal(0, r);
            Assert.Equal(new long[] { 4, 1, 2 }, new[] { lu, ignore, err });
            Assert.Equal(new byte[] { 0x31, 0x32, 0xF4, 0x34, 0x35, 0x0A }, File.ReadAllBytes(sor)); // Windows-1252, no byte-order mark
            Assert.Equal(new[] { "123", "1234567" }, File.ReadAllLines(log, Encoding.Default));
        }

        [Fact]
        public void WithoutTheFlagAnEmptyLineIsAnError()
        {
            string d = Dossier(), ent = Path.Combine(d, "in.txt");
            File.WriteAllText(ent, "1234\n\n");
            long lu = 0, ignore = 0, err = 0;

            new Any2ansi().any2ansi(ent, Path.Combine(d, "o"), Path.Combine(d, "l"), false, 4, 6, ref lu, ref ignore, ref err);

            // Two lines are read, and with the flag false the empty one counts as an error, not as
            // ignored.
            Assert.Equal(new long[] { 2, 0, 1 }, new[] { lu, ignore, err });
        }

        // 1: input cannot be opened, 2: output cannot be created, 3: log cannot be created.
        [Theory]
        [InlineData("absent.txt", "out.txt", "log.txt", 1)]
        [InlineData("in.txt", "nodir/out.txt", "log.txt", 2)]
        [InlineData("in.txt", "out.txt", "nodir/log.txt", 3)]
        public void ReturnCodeTellsWhichFileFailed(string ent, string sor, string log, int attendu)
        {
            // Each "nodir" path names a subfolder that is never created, so that one file cannot
            // be made.
            string d = Dossier();
            File.WriteAllText(Path.Combine(d, "in.txt"), "1234\n");
            long lu = 0, ignore = 0, err = 0;

            int r = new Any2ansi().any2ansi(Path.Combine(d, ent), Path.Combine(d, sor), Path.Combine(d, log), true, 0, 150, ref lu, ref ignore, ref err);

            Assert.Equal(attendu, r);
        }
    }
}
