/*
 * Exposes the server's id, its information, its current configuration, its channels keyed by int
 * and its storage settings. Each of these except the id comes with a change event, and the last
 * two events pass a value of their own type.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Configuration;

public interface IConfigurationProvider
{
    string ServerId { get; }

    ServerInformation ServerInformation { get; }
    event EventHandler ServerInformationChanged;

    ServerConfig CurrentConfiguration { get; }
    event EventHandler CurrentConfigurationChanged;

    IReadOnlyDictionary<int, Channel> Channels { get; }
    event Action<IReadOnlyDictionary<int, Channel>> ChannelsChanged;

    StorageConfiguration Storage { get; }
    event Action<StorageConfiguration> StorageChanged;

}
