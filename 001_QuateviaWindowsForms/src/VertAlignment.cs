/*
 * Byte-backed enum of top, center and bottom, numbered 0, 1, 2.
 */
namespace Quatevia.Windows.Forms
{
    #region enum VertAlignment : byte { dvaTop, dvaCenter, dvaBottom }
    public enum VertAlignment : byte { dvaTop, dvaCenter, dvaBottom }
    #endregion

}
