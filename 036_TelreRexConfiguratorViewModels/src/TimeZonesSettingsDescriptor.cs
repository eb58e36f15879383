/*
 * Holds one non-null video server privately and, each time it is asked, returns the time zone
 * settings that server supplies.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class TimeZonesSettingsDescriptor : SettingsDescriptorBase
{
    private readonly IVideoServer _server;

    public TimeZonesSettingsDescriptor(IVideoServer server)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));
    }

    public ServerTimeZonesSettings CreateTimeZonesSettings()
    {
        return _server.GetTimeZonesSettings();
    }
}
