/*
 * Holds one non-null video server and, on request, returns the camera discovery settings that
 * server provides, keeping nothing between calls.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class OnvifCamerasDiscoveryDescriptor : SettingsDescriptorBase
{
    public IVideoServer Server { get; }

    public OnvifCamerasDiscoveryDescriptor(IVideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }

    public CamerasDiscoverySettings CreateOnvifCamerasDiscoverySettings()
    {
        return Server.GetCamerasDiscoverySettings();
    }
}
