using System;

namespace Quatevia.ePOP3
{
    public class EPOPClientConfiguration
    {
        public string EpmsiUser { get; set; }
        public string EpmsiPassword { get; set; }
        public void LoadFromFile() { throw new NotImplementedException("issue 7: export et envoi"); }
    }
}
