/*
 * Holds a non-null server list, reports a shared default-root-password flag and builds combined
 * users management over it.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Configurator.ViewModels;

public class ManyServersUsersListDescriptor : SettingsDescriptorBase
{
    private readonly IReadOnlyList<IVideoServer> _servers;
    /// <summary>
    /// Enumerable.All is true for an empty list, so zero servers reads as true; evaluated anew on
    /// each read.
    /// </summary>
    public bool IsRootHasDefaultPassword => _servers.All(x => x.IsRootHasDefaultPassword);

    public ManyServersUsersListDescriptor(IReadOnlyList<IVideoServer> servers)
    {
        _servers = servers ?? throw new ArgumentNullException(nameof(servers));
    }

    public ManyServersUsersManagement GetUsersManagement()
    {
        return new ManyServersUsersManagement(_servers);
    }
}
