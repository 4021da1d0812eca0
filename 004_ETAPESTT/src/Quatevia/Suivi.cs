using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Quatevia.Pmsi.Agraf;
using Utilite;


namespace Quatevia
{
    /// <summary>
    /// Drives the main form's progress bar and status label through an export, and appends one line
    /// per step to a text log. The setters for the bar and label must run before any method here,
    /// because each method uses those controls without a null check.
    /// </summary>
    public static class Suivi
    {
        private static ProgressBar _progressBarMainForm;
        private static Label _labelMainForm;
        private static DateTime _dateHeureDebut;
        /// <summary>
        /// Log path, assigned only by Init, so every method that writes to the log needs Init to
        /// have run first.
        /// </summary>
        private static string _fichierSuivi;

        public static ProgressBar ProgressBarMainForm { set { _progressBarMainForm = value; } }
        public static Label MsgLabel { set { _labelMainForm = value; } }
        public static DateTime DateHeureDebut { get { return _dateHeureDebut; } set { _dateHeureDebut = value; } }

        public static void Init()
        {
            // The bar spans 0 to the step count, so the step numbers later passed to Renseigne
            // must stay in that range or ProgressBar.Value throws.
            _progressBarMainForm.Maximum = NbEtape();
            _progressBarMainForm.Value   = 0;
            _labelMainForm.Text          = string.Empty;
            // Lets the form repaint while the work continues on the UI thread.
            System.Windows.Forms.Application.DoEvents();

            try
            {
                _fichierSuivi = Rep.Agraf + Moteur.Finess + "_SUIVI.txt";
                // Deleting the previous log makes each run start an empty file that the later
                // appends fill.
                if (File.Exists(_fichierSuivi))
                {
                    File.Delete(_fichierSuivi);
                }
            }
            catch (Exception ex)
            {
                string titre = "Problème suppression fichier ";
                string msg = "Suppression fichier suivi log AGRAF\n" + ex.Message;
                MessageBox.Show(msg, titre, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// The step count is the bar's maximum; the end-of-run methods set the bar to it to show it
        /// full.
        /// </summary>
        private static int NbEtape()
        {
            return Convert.ToInt32(ProgressConstants.Bootstrapper.Etape.MAXSTEP);
        }

        /// <summary>
        /// Updates the UI for a step, then logs the step with its start time and the seconds spent
        /// since the previous mark held in Moteur.EntierTempsCalcule.
        /// </summary>
        public static void Renseigne(int noEtape, string titre)
        {
            StreamWriter sw = null;
            string ligne    = string.Empty;

            DateHeureDebut = System.DateTime.Now;
            _progressBarMainForm.Value = noEtape;
            _labelMainForm.Text = titre;
            System.Windows.Forms.Application.DoEvents();

            try
            {
                // The file is opened in append mode and closed on each call, so every line is
                // written to disk before the call returns.
                sw = new StreamWriter(_fichierSuivi, true, Encoding.Default);
                // TickCount counts milliseconds, so dividing by 1000 gives whole seconds since the
                // last mark.
                int tempsCalc = Environment.TickCount / 1000 - Moteur.EntierTempsCalcule;
                
                string tempsDebut ;
                // Worked example: tempsCalc = 3725 gives "1 heure 2 minutes 5 secondes ". A zero part
                // is left out, so 3600 gives "1 heure "; under a second gives " 0 minute ".
                tempsDebut  = tempsCalc / 3600 > 0 ?  Convert.ToString(tempsCalc / 3600) + (tempsCalc/3600 > 1 ? " heures " : " heure " ) : "";
                tempsDebut += tempsCalc % 3600 / 60 > 0 ? Convert.ToString(tempsCalc % 3600 / 60) + (tempsCalc%3600/60 > 1 ? " minutes " : " minute ") : "";
                tempsDebut += tempsCalc % 3600 % 60 > 0 ? Convert.ToString(tempsCalc % 3600 % 60) + (tempsCalc%3600%60 > 1 ? " secondes " : " seconde ") : (tempsDebut == "" ? " 0 minute " : "");
                
                // The mark is reset only after the gap has been measured. If opening the file
                // failed, this line is skipped, so the next step's time also includes this one.
                Moteur.EntierTempsCalcule = Environment.TickCount / 1000;
                ligne = "Etape : " + noEtape + " - " + titre + " /heureDebut: " + DateHeureDebut.ToLongTimeString() + " /Temps calcul depuis demarrage :" + tempsDebut;
                sw.WriteLine(ligne);
            }
            catch (Exception ex)
            {
                String titre2 = "Problème ECRITURE du fichier ";
                String msg = "Ecriture suivi log AGRAF\n" + ex.Message;
                MessageBox.Show(msg, titre2, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Writes a bare step line, without touching the bar, the label, the start time or the
        /// timing mark.
        /// </summary>
        public static void RenseigneInit(int noEtape, string titre)
        {
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(_fichierSuivi, true, Encoding.Default);
                string ligne = "Etape : " + noEtape + " - " + titre;
                sw.WriteLine(ligne);
            }
            catch (Exception ex)
            {
                String titre2 = "Problème suppression fichier ";
                String msg = "Ecriture suivi log AGRAF\n" + ex.Message;
                MessageBox.Show(msg, titre2, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        public static void RenseigneMsgLabel(string titre)
        {
            _labelMainForm.Text = titre;
            Application.DoEvents();
        }

        /// <summary>
        /// Fills the bar and shows an interruption message. Nothing is written to the log.
        /// </summary>
        public static void InterrompreProgression()
        {
            _progressBarMainForm.Value = NbEtape();
            _labelMainForm.Text     = "! Export INTERROMPU !";
            System.Windows.Forms.Application.DoEvents();
        }

        public static void TraitementErrone()
        {
            _progressBarMainForm.Value = NbEtape();
            _labelMainForm.Text = "! Export en ERREUR !";
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Logs and displays the time elapsed since Moteur.EntierTempsCalculeTotal. Because the bar
        /// and label are updated inside the try, a failure to open the file leaves them unchanged.
        /// </summary>
        public static void TraitementFini()
        {
            StreamWriter sw = null;
            string tempsPasse = string.Empty;

            try
            {
                sw = new StreamWriter(_fichierSuivi, true, Encoding.Default);
                tempsPasse = "temps total : " + Util.ConvertSToHMS(Environment.TickCount / 1000 - Moteur.EntierTempsCalculeTotal);
                sw.WriteLine(tempsPasse);
                _progressBarMainForm.Value = NbEtape();
                _labelMainForm.Text = tempsPasse;
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erreur à l'écriture du fichier de suivi" + ex.Message);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Same end state as the other closing methods, but with text supplied by the caller and no
        /// log line.
        /// </summary>
        public static void TraitementTermine(string leTexte)
        {
            _progressBarMainForm.Value = NbEtape();
            _labelMainForm.Text = leTexte;
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
