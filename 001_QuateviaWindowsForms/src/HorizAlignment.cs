/*
 * Byte-backed enum of left, center and right, numbered 0, 1, 2.
 */
namespace Quatevia.Windows.Forms
{
    #region enum HorizAlignment : byte { dhaLeft, dhaCenter, dhaRight }
    public enum HorizAlignment : byte { dhaLeft, dhaCenter, dhaRight }
    #endregion

}
