namespace Quatevia.Windows.Forms
{
    /// <summary>
    /// Arguments of LookupEditRequireDataEventHandler: the host supplies data through them.
    /// </summary>
    public class LookupEditRequireDataEventArgs : System.EventArgs
    {
    }
}
