/*
 * Only carries one non-null video server, exposed read-only; besides the inherited events it has
 * no behavior.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class OnvifCamerasWizzardDescriptor : SettingsDescriptorBase
{
    public IVideoServer Server { get; }

    public OnvifCamerasWizzardDescriptor(IVideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }
}
