/*
 * Holds two ints in declared order with one-byte packing, so there is no padding.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public sealed class PackedPair
{
    public int FirstValue;
    public int SecondValue;
    public PackedPair(){}
}
