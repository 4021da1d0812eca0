/*
 * A button that carries an arbitrary result object alongside its text, set through the
 * two-argument constructor or later through Result.
 */
using System.Windows.Forms;
using System.Media;

namespace Quatevia.Windows.Forms
{
    #region "public class SpeechBalloonButton : System.Windows.Forms.Button"
    public class SpeechBalloonButton : System.Windows.Forms.Button
    {
        /// <summary>
        /// Forwards every message to the base button unchanged, so it adds no message handling of
        /// its own.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        #region "private object result;"
        /// <summary>
        /// Stays null unless the two-argument constructor or the Result setter assigns it.
        /// </summary>
        private object result;
        #endregion

        #region "public SpeechBalloonButton()"
        public SpeechBalloonButton()
        {
            // Both constructors apply the same standard style and zero flat border size.
            FlatStyle = FlatStyle.Standard;
            FlatAppearance.BorderSize = 0;
        }
        #endregion

        #region "public SpeechBalloonButton(object _result, string _text)"
        public SpeechBalloonButton(object _result, string _text)
        {
            result = _result;
            Text = _text;
            FlatStyle = FlatStyle.Standard;
            FlatAppearance.BorderSize = 0;
            
        }
        #endregion

        #region "public object Result...{get;set;}"
        public object Result { get { return result; } set { result = value; } }
        #endregion

    }
    #endregion

}
