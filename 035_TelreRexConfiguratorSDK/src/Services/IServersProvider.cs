/*
 * Exposes servers as a plain enumerable of IServer.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using System.Collections.Generic;

namespace TelreRex.Configurator.SDK.Services;

public interface IServersProvider
    {
        IEnumerable<IServer> Servers { get; }
    }
