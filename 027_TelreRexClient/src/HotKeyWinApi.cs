/*
 * Win32 imports for system-wide hot keys; WmHotKey is the WM_HOTKEY message value, and
 * SetLastError lets callers read the error code after a false return.
 */
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace TelreRex.Client;

class HotKeyWinApi
{
    public const int WmHotKey = 0x0312;

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool RegisterHotKey(
       IntPtr hWnd,
       int id,
       ModifierKeys fsModifiers,
       int vk
       );

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool UnregisterHotKey(
        IntPtr hWnd,
        int id
        );
}
