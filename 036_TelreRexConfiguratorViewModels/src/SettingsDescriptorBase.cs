/*
 * Gives each descriptor Restarted and Stopped events plus public methods raising them; with no
 * subscribers, raising does nothing.
 */
using System;

namespace TelreRex.Configurator.ViewModels;

public class SettingsDescriptorBase : ISettingsDescriptor
{
    public event EventHandler? Restarted;
    public event EventHandler? Stopped;

    public void InvokeRestarted()
    {
        Restarted?.Invoke(this, EventArgs.Empty);
    }

    public void InvokeStopped()
    {
        Stopped?.Invoke(this, EventArgs.Empty);
    }
}
