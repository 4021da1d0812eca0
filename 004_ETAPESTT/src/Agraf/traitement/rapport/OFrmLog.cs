using System.IO;
using System.Windows.Forms;

namespace Agraf.traitement.rapport
{
    /// <summary>
    /// Fenêtre d'affichage d'un compte rendu (fichier XML) ou du dossier des journaux.
    /// </summary>
    public class OFrmLog : Form
    {
        private readonly TextBox txtLog = new TextBox();

        public OFrmLog(string sTitre)
        {
            this.Text = sTitre;
            this.Width = 800;
            this.Height = 600;
            this.txtLog.Multiline = true;
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = ScrollBars.Both;
            this.txtLog.WordWrap = false;
            this.txtLog.Dock = DockStyle.Fill;
            this.Controls.Add(this.txtLog);
        }

        /// <summary>
        /// Met le compte rendu XML dans la fenêtre, indenté.
        /// </summary>
        public void ViewLog(string sFichierXml)
        {
            System.Xml.XmlDocument oDoc = new System.Xml.XmlDocument();
            oDoc.Load(sFichierXml);
            StringWriter sw = new StringWriter();
            System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(sw) { Formatting = System.Xml.Formatting.Indented };
            oDoc.WriteTo(xw);
            this.txtLog.Text = sw.ToString().Replace("\n", "\r\n");
        }

        /// <summary>
        /// Ouvre le dossier des journaux.
        /// </summary>
        public void AfficheLog(string sDossier)
        {
            Utilite.Util.Affiche(sDossier);
        }
    }
}
