using System;
using TelreRex.Client.Models;

namespace TelreRex.Client
{
    /// <summary>
    /// The commands that hot keys (and joystick buttons) run: one event per binding of the key
    /// pressed or released, raised on the UI thread. While IsHotKeysEnabled is false no key runs a
    /// command (the key settings capture keys then).
    /// </summary>
    public interface IHotKeysCommandsProvider
    {
        event EventHandler<HotKeyEventArgs> HotKeyPressed;

        event EventHandler<HotKeyEventArgs> HotKeyReleased;

        bool IsHotKeysEnabled { get; set; }

        void RaiseHotKeyPressed(HotKeyBinding hotKeyBinding);

        void RaiseHotKeyReleased(HotKeyBinding hotKeyBinding);
    }
}
