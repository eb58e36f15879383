/*
 * Keeps the list of video servers it was given, rejecting null, and each Create call builds a new
 * combined configurations object over that same list reference; an empty list is accepted.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;
using System.Collections.Generic;

namespace TelreRex.Configurator.ViewModels;

public class ManyServerConfigurationsDescriptor : SettingsDescriptorBase
{
    private readonly IReadOnlyList<IVideoServer> _servers;

    public ManyServerConfigurationsDescriptor(IReadOnlyList<IVideoServer> servers)
    {
        _servers = servers ?? throw new ArgumentNullException(nameof(servers));
    }

    public ManyServerConfigurations Create()
    {
        return new ManyServerConfigurations(_servers);
    }
}
