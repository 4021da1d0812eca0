using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CtrlFormatRSS;
using Xunit;

namespace AGRAF.Tests
{
    // Inputs with errors make CtrlFichierFormatRSS ask through a MessageBox whether to open the
    // error report (answered by Fenetres.Executer).
    public class CtrlRSSTests
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        // Version at [9,12), RSS number at [27,47), admission at [47,67), UM at [86,90), UM exit date at [102,110).
        static string Rum(string version, string noRss, string sortie)
        {
            return "abcdefghi" + version + new string('f', 15) + noRss.PadRight(20) + "adm1".PadRight(20)
                 + new string('g', 19) + "um01" + new string('h', 12) + sortie.PadRight(8) + new string('i', 10);
        }

        [Fact]
        public void ChecksAnRssFileAndUpperCasesIt()
        {
            string ent = Path.Combine(dir, "rss.txt"), sor = Path.Combine(dir, "rss.ok"), log = Path.Combine(dir, "rss.log");
            File.WriteAllLines(ent, new[] { Rum("117", "r1", "10032016"), Rum("117", "r1", "15032016"), Rum("117", "r2", "") });
            CtrlRSS.rssEnMajuscules = true;

            bool ok = CtrlRSS.CtrlFichierFormatRSS(ent, sor, log);

            Assert.True(ok);
            Assert.Equal(3, CtrlRSS.iNbLues);
            Assert.Equal(0, CtrlRSS.iNbErreur);
            string[] lignes = File.ReadAllLines(sor);
            Assert.Equal(3, lignes.Length);
            Assert.StartsWith("ABCDEFGHI117FFF", lignes[0]);
            Assert.Equal("R1".PadRight(20) + "ADM1".PadRight(20), lignes[1].Substring(27, 40));
            Assert.Equal("um01", lignes[2].Substring(86, 4));
        }

        [Fact]
        public void PadsRsfLinesOf168Characters()
        {
            string ent = Path.Combine(dir, "rsf.txt"), sor = Path.Combine(dir, "rsf.ok");
            File.WriteAllLines(ent, new[] { new string('a', 168), "short" });

            CtrlRSS.CtrlFichierFormatRSF(ent, sor);

            Assert.Equal(new[] { new string('a', 168) + new string(' ', 19), "short" }, File.ReadAllLines(sor));
        }

        // Answered Yes, the report goes to the desktop's opener (here an xdg-open on the PATH that
        // notes what it is given) and the check returns false.
        [Fact]
        public void AnsweredYesTheErrorReportGoesToTheOpener()
        {
            string ent = Path.Combine(dir, "rss.txt"), log = Path.Combine(dir, "rss.log"), ouvert = Path.Combine(dir, "ouvert.txt");
            File.WriteAllLines(ent, new[] { Rum("117", "r1", "10032016"), Rum("116", "r1", "15032016") });
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + ouvert + "\n");
            Process.Start("chmod", "+x " + Path.Combine(dir, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            bool ok = true;
            try
            {
                var messages = Fenetres.Executer(() => ok = CtrlRSS.CtrlFichierFormatRSS(ent, Path.Combine(dir, "rss.ok"), log), DialogResult.Yes);
                Assert.Single(messages);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }

            Assert.False(ok);
            for (int i = 0; i < 100 && !File.Exists(ouvert); i++) Thread.Sleep(50);
            Assert.Equal(log, File.ReadAllText(ouvert).Trim());
        }

        // Non-117 lines are logged with their line number. Called on the private step for the
        // file's last group (lines 1 to 3, lines 2 and 3 bad), which the public entry would follow
        // with a MessageBox.
        [Fact]
        public void NonRss117LinesOfTheLastGroupAreLoggedWithTheirLineNumber()
        {
            var t = typeof(CtrlRSS);
            const BindingFlags statique = BindingFlags.NonPublic | BindingFlags.Static;
            string log = Path.Combine(dir, "log.txt");
            using (var sw = new StreamWriter(log))
            {
                t.GetField("_swLog", statique).SetValue(null, sw);
                t.GetField("fin", statique).SetValue(null, true);
                CtrlRSS.iNbLues = 3;
                var args = new object[] { new ArrayList { Rum("117", "r1", ""), Rum("116", "r1", ""), Rum("118", "r1", "") }, null, "117" };
                t.GetMethod("TraiteRSS", statique).Invoke(null, args);
                Assert.Single((ArrayList)args[1]);
            }

            string journal = File.ReadAllText(log);
            Assert.Contains("Ligne n°2 : format RSS non 117 [abcdefghi116", journal);
            Assert.Contains("Ligne n°3 : format RSS non 117 [abcdefghi118", journal);
        }
    }
}
