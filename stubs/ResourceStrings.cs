// Stand-in for the hidden-string table of the shipped build: the real strings are hidden from a
// reader, so Decode returns the number it is given, as invariant text, and decodes nothing.
using System.Globalization;

public static class ResourceStrings
{
    public static string Decode(int p)
    {
        return p.ToString(CultureInfo.InvariantCulture);
    }
}
