/*
 * Tests CtrlFinessSrv, which loads an encrypted, semicolon-separated list of establishments, looks
 * rows up by column and says whether a pair of FINESS numbers carries an activity. ListeChiffree
 * encrypts the text into LISTEFINESS.csv in a fresh temporary folder, and each test builds its own
 * service from that file.
 */
using System;
using System.IO;
using System.Text;
using ControlFiness;
using Quatevia.Cryptographie;
using Xunit;

namespace AGRAF.Tests
{
    // The FINESS list is encrypted with RijndaelSimple under the key literal of CtrlFinessSrv.
    public class ControlFinessTests
    {
        const string Clef = "<FILE_ENCRYPTION_KEY>";
        /// <summary>
        /// Each row has 11 fields: three FINESS numbers, a name whose quotes are dropped on load,
        /// four Oui/Non activity flags and three numbers. Both rows share their first two numbers,
        /// so a search on either column finds both.
        /// </summary>
        const string Liste = "310000001;310000001;310000002;\"CLINIQUE A\";Oui;Non;Non;Non;1;1;2016\r\n"
                           + "310000001;310000001;310000003;;Non;Oui;Non;Non;2;1;2016\r\n";

        static string ListeChiffree(string texte)
        {
            string f = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "LISTEFINESS.csv");
            File.WriteAllText(f, new RijndaelSimple().crypterChaine(Clef, texte), Encoding.Default);
            return f;
        }

        [Fact]
        public void LoadsTheEncryptedListAndLooksEstablishmentsUp()
        {
            var srv = new CtrlFinessSrv(ListeChiffree(Liste));

            Assert.Equal(2, srv.LstFinessReferentiel.Count);
            Assert.Equal("CLINIQUE A", srv.LstFinessReferentiel[0].RaiSocEt);
            Assert.Equal("310000003", srv.RechListFinessParCol(NomColonne.finessPmsi, "310000001")[1].NoFinessEta);
            Assert.Equal(2, srv.RechListFinessParCol(NomColonne.noFinessJur, "310000001").Count);
            Assert.Empty(srv.RechListFinessParCol(NomColonne.noFinessEta, "310000009"));
        }

        /// <summary>
        /// Medicine reads the first flag and Rehabilitation the second: 310000002 has Oui;Non and
        /// 310000003 has Non;Oui. GEOGRAPHIQUE only needs the pair to be listed.
        /// </summary>
        [Theory]
        [InlineData("310000002", Champ.Medicine, true)]
        [InlineData("310000003", Champ.Medicine, false)]   // flag "Non"
        [InlineData("310000003", Champ.Rehabilitation, true)]
        [InlineData("310000003", Champ.GEOGRAPHIQUE, true)] // the pair exists, whatever the flags
        [InlineData("310000004", Champ.GEOGRAPHIQUE, false)]
        public void ExistFinessNeedsThePairAndTheActivityFlag(string eta, Champ champ, bool attendu)
        {
            var srv = new CtrlFinessSrv(ListeChiffree(Liste));

            Assert.Equal(attendu, srv.ExistFiness("310000001", eta, champ));
        }

        /// <summary>
        /// The rows hold blank lines in the text, an empty first field, a tab taken as an empty MCO
        /// flag, and a row of 10 fields. For the last row the cause is null, so only the fixed
        /// prefix of the message is checked.
        /// </summary>
        [Theory]
        [InlineData("310000001;310000001;310000002;A;Oui;Non;Non;Non;1;1;2016\n\n", "Attention, le fichier doit contenir 1 seul caractère délimiteur à la fois.")]
        [InlineData(";310000001;310000002;A;Oui;Non;Non;Non;1;1;2016", "Le numéro FINESS de l'entité juridique du PMSI est vide dans le fichier source. Insertion annulée.")]
        [InlineData("310000001;310000001;310000002;A;\t;Non;Non;Non;1;1;2016", "Les données MCO sont vides dans le fichier source. Insertion annulée.")]
        [InlineData("310000001;310000001;310000002;A;Oui;Non;Non;Non;1;1", null)] // 10 fields
        public void AFaultyLineStopsTheLoad(string texte, string cause)
        {
            var e = Assert.Throws<Exception>(() => new CtrlFinessSrv(ListeChiffree(texte)));

            Assert.StartsWith("Erreur en constituant la liste des établissements, provenance: " + cause, e.Message);
            Assert.EndsWith("; Consequence:", e.Message);
        }
    }
}
