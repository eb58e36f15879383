/*
 * Carries one non-null video server through a read-only property and otherwise behaves exactly as
 * the base descriptor.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class ServerConfigurationsDescriptor : SettingsDescriptorBase
{
    public IVideoServer Server { get; }

    public ServerConfigurationsDescriptor(IVideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }
}
