/*
 * Holds one non-null video server, exposed read-only, with no behavior beyond the base
 * descriptor's events.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class ServerQualityControlDescriptor : SettingsDescriptorBase
{
    public IVideoServer Server { get; }

    public ServerQualityControlDescriptor(IVideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }
}
