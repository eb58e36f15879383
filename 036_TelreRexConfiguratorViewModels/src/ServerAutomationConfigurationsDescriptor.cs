/*
 * Only carries one non-null video server behind a read-only property; all other behavior comes
 * from the inherited Restarted and Stopped events.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class ServerAutomationConfigurationsDescriptor : SettingsDescriptorBase
{
    public VideoServer Server { get; }

    public ServerAutomationConfigurationsDescriptor(VideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }
}
