/*
 * Saves system or user configuration on every server, or restarts every server, in parallel,
 * returning one task for all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class ManyServerConfigurations : NotifyObject
{
    private readonly IReadOnlyList<IVideoServer> _servers;

    public ManyServerConfigurations(IReadOnlyList<IVideoServer> servers)
    {
        _servers = servers;
    }
    
    public Task SaveSystemConfigurationsAsync()
    {
        return WhenAllServersDoneAsync(x => x.SaveSystemConfiguration);
    }

    public Task SaveUserConfigurationsAsync()
    {
        return WhenAllServersDoneAsync(x => x.SaveUserConfiguration);
    }

    public Task RestartAllAsync()
    {
        return WhenAllServersDoneAsync(x => x.Restart);
    }

    /// <summary>
    /// Each action runs on the thread pool. An empty list completes at once, and failures fault the
    /// combined task only after every action ends.
    /// </summary>
    private Task WhenAllServersDoneAsync(Func<IVideoServer, Action> serverFunction)
    {
        return Task.WhenAll(
            _servers
            .Select(x => Task.Run(serverFunction(x))));
    }
}
