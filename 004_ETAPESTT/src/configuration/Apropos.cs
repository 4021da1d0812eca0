/*
 * Builds a fixed-size dialog in code with two labels and an OK button. The labels are filled from
 * OConf only when Initialise is called.
 */
using System.Windows.Forms;

namespace configuration
{
    /// <summary>
    /// Fenêtre "A propos": nom et version du logiciel.
    /// </summary>
    public class Apropos : Form
    {
        private readonly Label lblLogiciel = new Label();
        private readonly Label lblVersion = new Label();
        private readonly Button btnOk = new Button();

        /// <summary>
        /// Must be set before Initialise, which calls two methods on it without a null check.
        /// </summary>
        public OConfig OConf { get; set; }

        public Apropos()
        {
            this.Text = "A propos";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(300, 120);
            this.lblLogiciel.SetBounds(20, 20, 260, 20);
            this.lblVersion.SetBounds(20, 45, 260, 20);
            this.btnOk.SetBounds(110, 80, 80, 25);
            this.btnOk.Text = "OK";
            // Setting DialogResult closes a dialog shown with ShowDialog without needing a click
            // handler. AcceptButton makes Enter do the same.
            this.btnOk.DialogResult = DialogResult.OK;
            this.AcceptButton = this.btnOk;
            this.Controls.AddRange(new Control[] { this.lblLogiciel, this.lblVersion, this.btnOk });
        }

        /// <summary>
        /// Call this after setting OConf and before showing the form; the constructor leaves both
        /// labels empty.
        /// </summary>
        public void Initialise()
        {
            this.lblLogiciel.Text = OConf.RenvoiNomLogiciel();
            this.lblVersion.Text = "Version " + OConf.RenvoiVersionLogiciel();
        }
    }
}
