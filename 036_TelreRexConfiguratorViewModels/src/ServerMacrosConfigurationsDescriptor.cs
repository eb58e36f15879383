/*
 * Exposes one non-null concrete video server read-only and adds nothing else to the inherited
 * Restarted and Stopped events.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class ServerMacrosConfigurationsDescriptor : SettingsDescriptorBase
{
    public VideoServer Server { get; }

    public ServerMacrosConfigurationsDescriptor(VideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }
}
