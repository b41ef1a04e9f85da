using System.Runtime.InteropServices;

/// <summary>
/// The viewer's window record: window handle at offset 0, page count at 4, current document path
/// from 8 and annotation file path from 528, 1048 bytes in all.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
internal unsafe struct CPMXpsWnd
{
    public int hWnd;
    public int nPageCount;
    public fixed sbyte szFilePathName[520];
    public fixed sbyte szAnnotPathName[520];
}
