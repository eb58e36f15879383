using System.Runtime.InteropServices;
using System.Windows.Input;

namespace TelreRex.UICommon.Helpers;

/// <summary>
/// Presses keys as the keyboard would (user32 keybd_event): the focused element gets the key down
/// and up, so the game pad can move the focus as the arrow and tab keys do.
/// </summary>
public static class KeySimulator
{
    private const uint KeyEventKeyUp = 0x0002;

    public static void PressKey(Key key)
    {
        var virtualKey = (byte)KeyInterop.VirtualKeyFromKey(key);
        keybd_event(virtualKey, 0, 0, UIntPtr.Zero);
        keybd_event(virtualKey, 0, KeyEventKeyUp, UIntPtr.Zero);
    }

    [DllImport("user32.dll")]
    private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
}
