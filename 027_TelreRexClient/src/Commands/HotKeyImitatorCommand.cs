/*
 * Lets pipe commands imitate hotkey input. "hotkey_cmd" raises a hotkey command by name through
 * the commands provider. "hotkey_key_press" and "hotkey_key_release" make this object briefly act
 * as a hotkey input provider and raise a press or release for the given key name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelreRex.Client.Models;
#pragma warning disable CS0067

namespace TelreRex.Client.Commands;

[ExternCommand("hotkey_cmd", 
    CommandSignature = "hotkey_cmd [commandName]", Description = "call command by command name")]
[ExternCommand("hotkey_key_press",
    CommandSignature = "hotkey_key_press [keyName]", Description = "imitate key pressed by key name")]
[ExternCommand("hotkey_key_release",
    CommandSignature = "hotkey_key_release [keyName]", Description = "imitate key released by key name")]
public class HotKeyImitatorCommand : CommandWithArgsExecutor, IHotKeysInputProvider
{
    protected override int NeededCommandArgsCount => 1;

    private IHotKeysCommandsProvider HotKeysCommandsProvider { get; }
    private IHotKeysManager Manager { get; }

    public HotKeyImitatorCommand(IHotKeysCommandsProvider hotKeysCommandsProvider,
        IHotKeysManager manager)
    {
        HotKeysCommandsProvider = hotKeysCommandsProvider ?? throw new ArgumentNullException(nameof(hotKeysCommandsProvider));
        Manager = manager;
    }
    
    protected override void Execute(string commandName, IReadOnlyList<string> commandArgs, TextWriter textWriter)
    {
        var arg = commandArgs[0];
        
        // Names are compared case-sensitively, and a name matching none of the three branches does
        // nothing.
        if (commandName == "hotkey_cmd")
        {
            // The binding carries only the command name; its key is a fixed placeholder, since no
            // real key was pressed.
            HotKeyBinding fakeBinding = new HotKeyBinding()
            {
                CommandName = arg,
                HotKey = "fake_hot_key"
            };
            HotKeysCommandsProvider.RaiseHotKeyPressed(fakeBinding);
            return;
        }

        if (commandName == "hotkey_key_press")
        {
            try
            {
                // The object is added to the manager only around the event raise. The finally
                // block removes it even when a handler throws. The event passes the key name
                // argument exactly as given.
                Manager.AddProvider(this);
                HotKeyPressed?.Invoke(this, arg);
            }
            finally
            {
                Manager.RemoveProvider(this);
            }
            
        } else if (commandName == "hotkey_key_release")
        {
            try
            {
                Manager.AddProvider(this);
                HotKeyReleased?.Invoke(this, arg);
            }
            finally
            {
                Manager.RemoveProvider(this);
            }
        }
    }

    public event EventHandler<string>? HotKeyPressed;
    public event EventHandler<string>? HotKeyReleased;
}
