/*
 * Checks that a SpeechBalloonButton keeps its constructor values.
 */
using Quatevia.Windows.Forms;
using Xunit;

namespace AGRAF.Tests
{
    public class SpeechBalloonButtonTests
    {
        [Fact]
        public void ResultButtonKeepsItsResultAndText()
        {
            // The first argument is Result, the second Text.
            var bouton = new SpeechBalloonButton("OUI", "Oui");
            Assert.Equal("OUI", bouton.Result);
            Assert.Equal("Oui", bouton.Text);
        }
    }
}
