using System;

namespace TelreRex.Client
{
    /// <summary>
    /// A source of key presses (a window's keyboard, a joystick, the console) that tells them by the
    /// key's name, as hot key bindings store it.
    /// </summary>
    public interface IHotKeysInputProvider
    {
        event EventHandler<string> HotKeyPressed;

        event EventHandler<string> HotKeyReleased;
    }
}
