using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// The server configuration: its channels by id.
/// </summary>
public class ServerConfig
{
    public IReadOnlyDictionary<int, Channel> Channels { get; set; } = new Dictionary<int, Channel>();
}
