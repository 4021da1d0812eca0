/*
 * Delegate signature: handlers get the raising object and a LookupEditRequireSelectionEventArgs,
 * returning nothing.
 */
namespace Quatevia.Windows.Forms
{
    #region public delegate void LookupEditRequireSelectionEventHandler(object sender, LookupEditRequireSelectionEventArgs e)
    public delegate void LookupEditRequireSelectionEventHandler(object sender, LookupEditRequireSelectionEventArgs e);
    #endregion

}
