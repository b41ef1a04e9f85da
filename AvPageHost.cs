/*
 * Keeps a single hosted page and its HwndSource in static fields shared across the process.
 */
using AvalonPage;
using System.Windows.Interop;

public class AvPageHost
{
    public static AvPage hostedPage;
    public static HwndSource source;
}
