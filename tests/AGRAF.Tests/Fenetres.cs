using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AGRAF.Tests
{
    /// <summary>
    /// Runs program code that shows message boxes or modal dialogs: each one that opens is recorded
    /// (its caption and text) and closed, so the code goes on as if the user had answered.
    /// </summary>
    public static class Fenetres
    {
        public static List<string> Executer(Action action, DialogResult reponse = DialogResult.OK)
        {
            var messages = new List<string>();
            var dejaOuvertes = Application.OpenForms.Cast<Form>().ToList();
            using (var minuterie = new Timer { Interval = 50 })
            {
                minuterie.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (f.Modal && !dejaOuvertes.Contains(f))
                        {
                            // Mono's message box keeps its text in a field of its own, not in a control.
                            var texte = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            messages.Add(f.Text + ": " + (texte != null ? texte.GetValue(f) : string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text))));
                            f.DialogResult = reponse;
                            f.Close();
                        }
                    }
                };
                minuterie.Start();
                action();
            }
            return messages;
        }
    }
}
