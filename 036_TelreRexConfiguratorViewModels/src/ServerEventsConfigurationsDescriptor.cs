/*
 * Carries one non-null concrete video server behind a read-only property; no behavior is added
 * beyond the inherited descriptor events.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class ServerEventsConfigurationsDescriptor : SettingsDescriptorBase
{
    public VideoServer Server { get; }

    public ServerEventsConfigurationsDescriptor(VideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }
}
