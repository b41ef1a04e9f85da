/*
 * Bridges WPF command bindings to a native parent window: every overridden Executed handler checks
 * that the stored handle still names a window, then sends one fixed private message with zero
 * parameters. The handle comes from the constructor and can be replaced later through SetWnd.
 */
using System.Windows;
using System.Windows.Input;
using AvalonPage;

/// <summary>
/// 親ウィンドウにコマンド実行をメッセージする.
/// </summary>
/// <seealso cref="AvalonPage.CCmdAction" />
public class AvCmdAction : CCmdAction
{
    /// <summary>
    /// Ids lie in the application-private range above WM_USER (0x0400), and the parent's window
    /// procedure must handle these same values; only the id tells the commands apart, since both
    /// parameters are zero.
    /// </summary>
    private const uint WM_USER_SWITCH_THUMB = 0x5400;
    private const uint WM_USER_ADD_AUDIO = 0x5401;
    private const uint WM_USER_DELETE_AUDIO = 0x5402;
    private const uint WM_USER_PLAY_AUDIO = 0x5403;
    private const uint WM_USER_PROPERTIES = 0x5404;
    private const uint WM_USER_SAVE_AS = 0x5405;

    /// <summary>
    /// Raw native handle that this class only stores; nothing here closes or destroys it.
    /// </summary>
    private unsafe HWND__* m_hParentWnd;  // 親ウィンドウハンドル

    /// <summary>
    /// 指定するウインドウに対して処理を行う.
    /// </summary>
    /// <param name="hWnd">The parent window that receives the command messages.</param>
    public unsafe AvCmdAction(HWND__* hWnd)
    {
        m_hParentWnd = hWnd;
    }

    /// <summary>Switches the thumbnail display.</summary>
    public override unsafe void SwitchThumbExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // IsWindow filters out a null or already destroyed handle, so the command then silently
        // does nothing; SendMessageA blocks until the parent's window procedure returns.
        if (Module1.IsWindow(m_hParentWnd) != 0)
            Module1.SendMessageA(m_hParentWnd, WM_USER_SWITCH_THUMB, 0, 0);
    }

    public override unsafe void SaveAsExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (Module1.IsWindow(m_hParentWnd) != 0)
            Module1.SendMessageA(m_hParentWnd, WM_USER_SAVE_AS, 0, 0);
    }

    public override unsafe void AddAudioExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (Module1.IsWindow(m_hParentWnd) != 0)
            Module1.SendMessageA(m_hParentWnd, WM_USER_ADD_AUDIO, 0, 0);
    }
    public override unsafe void DeleteAudioExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (Module1.IsWindow(m_hParentWnd) != 0)
            Module1.SendMessageA(m_hParentWnd, WM_USER_DELETE_AUDIO, 0, 0);
    }

    public override unsafe void PlayAudioExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (Module1.IsWindow(m_hParentWnd) != 0)
            Module1.SendMessageA(m_hParentWnd, WM_USER_PLAY_AUDIO, 0, 0);
    }

    public override unsafe void PropertiesExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (Module1.IsWindow(m_hParentWnd) != 0)
            Module1.SendMessageA(m_hParentWnd, WM_USER_PROPERTIES, 0, 0);
    }

    /// <summary>Sets the window.</summary>
    /// <param name="hWnd">The new parent window.</param>
    public unsafe void SetWnd(HWND__* hWnd)
    {
        m_hParentWnd = hWnd;
    }
}
