// Stand-in for the program's hidden string table (StringTable.StringTable.Get(n)): the real texts
// are hidden, so each number gives its own decimal text ("41456" for 41456). Nothing is decoded.
namespace StringTable
{
    public static class StringTable
    {
        public static string Get(int n)
        {
            return n.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

/// <summary>
/// Stand-in for the hidden string lookup StringLookup.Get(n): the number's decimal text.
/// </summary>
public static class StringLookup
{
    public static string Get(int n)
    {
        return StringTable.StringTable.Get(n);
    }
}
