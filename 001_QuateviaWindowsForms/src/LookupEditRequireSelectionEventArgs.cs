namespace Quatevia.Windows.Forms
{
    /// <summary>
    /// Arguments of LookupEditRequireSelectionEventHandler: the host supplies a selection through them.
    /// </summary>
    public class LookupEditRequireSelectionEventArgs : System.EventArgs
    {
    }
}
