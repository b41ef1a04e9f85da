/// <summary>
/// Opaque native window handle; only pointers to it are passed around.
/// </summary>
public struct HWND__
{
    public int unused;
}
