/*
 * Holds a non-null server list, wraps it in a shared network settings object on request, and
 * restarts its servers.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;
using System.Collections.Generic;

namespace TelreRex.Configurator.ViewModels;

public class ManyServersNetworkSettingsDescriptor : SettingsDescriptorBase
{
    private readonly IReadOnlyList<IVideoServer> _servers;

    public ManyServersNetworkSettingsDescriptor(IReadOnlyList<IVideoServer> servers)
    {
        _servers = servers ?? throw new ArgumentNullException(nameof(servers));
    }

    public ManyServersNetworkSettings Create()
    {
        return new ManyServersNetworkSettings(_servers);
    }

    /// <summary>
    /// Restarts servers in list order; an empty list does nothing, and an exception stops the
    /// remaining restarts.
    /// </summary>
    public void Restart()
    {
        foreach (var server in _servers)
        {
            server.Restart();
        }
    }
}
