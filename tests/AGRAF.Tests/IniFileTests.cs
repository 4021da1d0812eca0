using System.IO;
using Ini;
using Xunit;

namespace AGRAF.Tests
{
    // The program's settings file (Agraf.ini) through Ini.IniFile, whose kernel32 profile calls
    // land in the native libkernel32.so (stubs/native/kernel32.c) beside the binaries.
    public class IniFileTests
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        [Fact]
        public void WritesValuesAndReadsThemBack()
        {
            string chemin = Path.Combine(dir, "Agraf.ini");
            IniFile ini = new IniFile(chemin);
            ini.IniWriteValue("section_param", "cle_finess", "930000001");
            ini.IniWriteValue("section_param", "cle_partie2", "2024");
            ini.IniWriteValue("UMDEF", "fichierUMComp", "/tmp/um.txt");
            // Written again, as RechParamFiness does on each new file: the value is replaced.
            ini.IniWriteValue("section_param", "cle_finess", "750000001");

            IniFile relu = new IniFile(chemin);
            Assert.Equal("750000001", relu.IniReadValue("section_param", "cle_finess"));
            Assert.Equal("2024", relu.IniReadValue("section_param", "cle_partie2"));
            Assert.Equal("/tmp/um.txt", relu.IniReadValue("UMDEF", "fichierUMComp"));
            Assert.Equal(new[] { "[section_param]", "cle_finess=750000001", "cle_partie2=2024", "[UMDEF]", "fichierUMComp=/tmp/um.txt" },
                         File.ReadAllLines(chemin));
        }

        // TraitUM and GestLog test the value read against "": a missing key, section or file
        // must read as "".
        [Theory]
        [InlineData("UM_DEF_FIC", "autre", true)]
        [InlineData("fileMra", "fileMra", true)]
        [InlineData("UM_DEF_FIC", "importUM", false)]
        public void AMissingKeyReadsAsEmpty(string section, string cle, bool fichierEcrit)
        {
            string chemin = Path.Combine(dir, "Agraf.ini");
            if (fichierEcrit)
                new IniFile(chemin).IniWriteValue("UM_DEF_FIC", "importUM", "_UM.fmt");

            Assert.Equal("", new IniFile(chemin).IniReadValue(section, cle));
        }

        [Fact]
        public void TwoInstancesKeepTheirOwnFile()
        {
            IniFile agraf = new IniFile(Path.Combine(dir, "Agraf.ini"));
            IniFile um = new IniFile(Path.Combine(dir, "umimport.ini"));

            agraf.IniWriteValue("UMDEF", "fichierUMComp", "a");
            um.IniWriteValue("UMDEF", "fichierUMComp", "b");

            Assert.Equal("a", agraf.IniReadValue("UMDEF", "fichierUMComp"));
            Assert.Equal("b", um.IniReadValue("UMDEF", "fichierUMComp"));
        }
    }
}
