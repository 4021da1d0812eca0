/*
 * Builds four labelled text boxes and moves the values of an EPOPClientConfiguration between its
 * file and this control. The Configuration property must be set first, because all four transfer
 * methods dereference it without a check. The file methods never touch the controls and the screen
 * methods never touch the file. Loading then showing, or reading the screen then saving, therefore
 * takes two calls in that order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quatevia.ePOP3.Interface.Client
{
    /// <summary>
    /// Saisie des paramètres du client de transmission ePOP (onglet de la fenêtre des paramètres).
    /// Configuration est la configuration éditée ; les méthodes la lisent ou l'écrivent dans son
    /// fichier et la montrent ou la relisent à l'écran.
    /// </summary>
    public class ConfigurationInterface : UserControl
    {
        private EPOPClientConfiguration _configuration;

        private Label lblAdresse;
        private Label lblPort;
        private Label lblUtilisateur;
        private Label lblMotDePasse;
        private TextBox txtAdresse;
        private TextBox txtPort;
        private TextBox txtUtilisateur;
        private TextBox txtMotDePasse;

        public ConfigurationInterface()
        {
            InitializeComponent();
        }

        public EPOPClientConfiguration Configuration
        {
            get { return _configuration; }
            set { _configuration = value; }
        }

        public void ConfigurationFromFile()
        {
            _configuration.LoadFromFile();
        }

        public void ConfigurationToFile()
        {
            _configuration.SaveToFile();
        }

        public void ConfigurationToScreen()
        {
            txtAdresse.Text = _configuration.ServerAddress;
            // The port is shown as decimal text, which ConfigurationFromScreen parses back with
            // int.Parse.
            txtPort.Text = _configuration.ServerPort.ToString();
            txtUtilisateur.Text = _configuration.EpmsiUser;
            txtMotDePasse.Text = _configuration.EpmsiPassword;
        }

        /// <summary>
        /// Reprend la saisie ; un port qui n'est pas un nombre lève une FormatException.
        /// </summary>
        public void ConfigurationFromScreen()
        {
            // Fields are assigned one by one. A bad port therefore leaves the address already
            // changed, while the user and password keep their old values.
            _configuration.ServerAddress = txtAdresse.Text;
            _configuration.ServerPort = int.Parse(txtPort.Text);
            _configuration.EpmsiUser = txtUtilisateur.Text;
            _configuration.EpmsiPassword = txtMotDePasse.Text;
        }

        /// <summary>
        /// Lays out four rows from parallel arrays at 52-pixel steps: the label at y = 16 + 52i and
        /// the box at 36 + 52i. The password row (i = 3) therefore sits at 172 and 192. After the
        /// loop, the port box is narrowed and the password is masked.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblAdresse = new Label();
            this.lblPort = new Label();
            this.lblUtilisateur = new Label();
            this.lblMotDePasse = new Label();
            this.txtAdresse = new TextBox();
            this.txtPort = new TextBox();
            this.txtUtilisateur = new TextBox();
            this.txtMotDePasse = new TextBox();
            this.SuspendLayout();

            Font police = new Font("Microsoft Sans Serif", 9.75F);
            Label[] libelles = { lblAdresse, lblPort, lblUtilisateur, lblMotDePasse };
            TextBox[] zones = { txtAdresse, txtPort, txtUtilisateur, txtMotDePasse };
            string[] textes = { "Adresse de la plateforme", "Port", "Utilisateur e-PMSI", "Mot de passe" };
            string[] noms = { "Adresse", "Port", "Utilisateur", "MotDePasse" };
            for (int i = 0; i < libelles.Length; i++)
            {
                libelles[i].AutoSize = true;
                libelles[i].Font = police;
                libelles[i].Location = new Point(8, 16 + i * 52);
                libelles[i].Name = "lbl" + noms[i];
                libelles[i].Text = textes[i];
                zones[i].Font = police;
                zones[i].Location = new Point(8, 36 + i * 52);
                zones[i].Name = "txt" + noms[i];
                zones[i].Size = new Size(400, 22);
                zones[i].TabIndex = i;
                this.Controls.Add(libelles[i]);
                this.Controls.Add(zones[i]);
            }
            this.txtPort.Size = new Size(80, 22);
            this.txtMotDePasse.PasswordChar = '*';

            this.Name = "ConfigurationInterface";
            this.Size = new Size(420, 237);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
