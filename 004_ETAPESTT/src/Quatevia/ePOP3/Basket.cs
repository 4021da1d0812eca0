using System;

namespace Quatevia.ePOP3
{
    public class Basket
    {
        public Basket() { }
        public Basket(string sNom) { }
        public void AddFile(string sFichier) { throw new NotImplementedException("issue 7: export et envoi"); }
        public void Export(string sDossier) { throw new NotImplementedException("issue 7: export et envoi"); }
    }
}
