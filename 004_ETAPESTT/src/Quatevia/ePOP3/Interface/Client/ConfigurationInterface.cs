using System;
using System.Windows.Forms;

namespace Quatevia.ePOP3.Interface.Client
{
    public class ConfigurationInterface : UserControl
    {
        public EPOPClientConfiguration Configuration { get; set; }
        public void ConfigurationFromFile() { }
        public void ConfigurationToScreen() { }
        public void ConfigurationFromScreen() { }
        public void ConfigurationToFile() { }
    }
}
