/*
 * Delegate signature: handlers receive the raising object and a LookupEditRequireDataEventArgs
 * instance, returning nothing.
 */
using System.Windows.Forms;

namespace Quatevia.Windows.Forms
{
    #region public delegate void LookupEditRequireDataEventHandler(object sender, LookupEditRequireDataEventArgs e)
    public delegate void LookupEditRequireDataEventHandler(object sender, LookupEditRequireDataEventArgs e);
    #endregion

}
