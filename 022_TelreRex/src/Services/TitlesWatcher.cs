/*
 * Forwards title changes of watched uplinked servers and their channels to two callbacks. Watch
 * subscribes to a server's settings and to its channels' PropertyChanged events. A Caption change
 * updates the server's title and reports its Inn and caption; a channel Name change reports the
 * server's Inn, the channel ID and the new name. StopWatching and Dispose detach the same
 * handlers.
 */
using TelreRex.Enterprise.Domain.Shared;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;

namespace TelreRex.Services;

internal class TitlesWatcher : IDisposable
{
    private readonly Action<VideoServerId, string> _performServersTitleChanged;
    private readonly Action<VideoServerId, int, string> _performChannelsTitleChanged;
    private readonly ConcurrentDictionary<VideoServerId, UplinkedServer> _servers = new ConcurrentDictionary<VideoServerId, UplinkedServer>();

    public TitlesWatcher(
        Action<VideoServerId, string> performServersTitleChanged,
        Action<VideoServerId, int, string> performChannelsTitleChanged)
    {
        _performServersTitleChanged = performServersTitleChanged;
        _performChannelsTitleChanged = performChannelsTitleChanged;
    }

    public void Dispose()
    {
        foreach (UplinkedServer server in _servers.Values)
        {
            server.Settings.PropertyChanged -= ServerSettingsOnPropertyChanged;

            foreach (var channel in server.Channels)
            {
                channel.PropertyChanged -= ChannelOnPropertyChanged;
            }
        }

        _servers.Clear();
    }

    public void Watch(UplinkedServer server)
    {
        // TryAdd keyed by Inn keeps handlers from being attached twice; a second Watch for the
        // same Inn, even with another object, does nothing.
        if (_servers.TryAdd(server.Inn, server))
        {
            server.Settings.PropertyChanged += ServerSettingsOnPropertyChanged;

            // Only the channels present at this moment are subscribed.
            foreach (var channel in server.Channels)
            {
                channel.PropertyChanged += ChannelOnPropertyChanged;
            }
        }
    }

    public void StopWatching(UplinkedServer server)
    {
        // Handlers are detached from the given object even if it was never in the dictionary.
        _servers.TryRemove(server.Inn, out _);
        server.Settings.PropertyChanged -= ServerSettingsOnPropertyChanged;

        foreach (var channel in server.Channels)
        {
            channel.PropertyChanged -= ChannelOnPropertyChanged;
        }
    }

    private void ServerSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(TelreRexServerSettings.Caption))
        {
            TelreRexServerSettings settings = (TelreRexServerSettings)sender;
            // The casts assume the settings belong to an UplinkedServer; any other sender type
            // throws InvalidCastException.
            UplinkedServer server = (UplinkedServer)settings.Server;
            server.UpdateTitle(settings.Caption);
            _performServersTitleChanged.Invoke(server.Inn, settings.Caption);
        }
    }

    private void ChannelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(TelreRexChannel.Name))
        {
            TelreRexChannel channel = (TelreRexChannel)sender;
            _performChannelsTitleChanged(((UplinkedServer)channel.Server).Inn, channel.ChannelID, channel.Name);
        }
    }
}
