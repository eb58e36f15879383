/*
 * Declares nullable Restarted and Stopped events, each with a method that raises it.
 */
using System;

namespace TelreRex.Configurator.ViewModels;

public interface ISettingsDescriptor
{
    event EventHandler? Restarted;
    event EventHandler? Stopped;

    void InvokeRestarted();
    void InvokeStopped();
}
