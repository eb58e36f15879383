/*
 * Carries the hot key binding that fired and exposes its command name directly, rejecting a null
 * binding at construction.
 */
using System;

using TelreRex.Client.Models;

namespace TelreRex.Client
{
    public class HotKeyEventArgs : EventArgs
    {
        public HotKeyBinding HotKeyBinding { get; }

        public string CommandName => HotKeyBinding.CommandName;

        public HotKeyEventArgs(HotKeyBinding hotKeyBinding)
        {
            this.HotKeyBinding = hotKeyBinding ?? throw new ArgumentNullException(nameof(hotKeyBinding));
        }
    }
}
