/*
 * Read-only view of a channel's id, name, endpoint and status flags; every property is get-only,
 * so changes surface only through PropertyChanged.
 */
using System.ComponentModel;

namespace TelreRex.Configurator.SDK.Models.Channels;

public interface IChannel : INotifyPropertyChanged
{
    int ChannelId { get; }

    string Name { get; }

    string Host { get; }
    uint Port { get; }
    bool IsEnabled { get; }
    bool IsSignalLost { get; }
    bool IsAdam { get; }
}
