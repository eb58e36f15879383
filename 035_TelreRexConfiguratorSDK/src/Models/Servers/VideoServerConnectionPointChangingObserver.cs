/*
 * Follows every server the provider lists and, when one reaches Connected, keeps a
 * network-settings observer if the server's Host equals its primary or second client adapter IP.
 * When that server disconnects, the observer's last IP for the matched adapter and its port are
 * compared with the server's Host and Port, and ConnectionPointChanged is raised if they differ.
 * Per-server PropertyChanged subscriptions are disposable tokens in an array rebuilt on each list
 * add, remove, replace or reset. Observers live in a concurrent dictionary keyed by server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using TelreRex.Configurator.SDK.Services;
using Catel;

namespace TelreRex.Configurator.SDK.Models.Servers;

/// <summary>
/// Old values are the endpoint the server is configured with; new values are the endpoint its
/// adapter settings last reported.
/// </summary>
public class ConnectionPointChangedArgs : EventArgs
{
    public IVideoServer Server { get; }

    public string OldHost { get; }

    public uint OldPort { get; }

    public string NewHost { get; }

    public uint NewPort { get; }

    public ConnectionPointChangedArgs(IVideoServer server, string oldHost, uint oldPort, string newHost, uint newPort)
    {
        Server = server;
        OldHost = oldHost;
        OldPort = oldPort;
        NewHost = newHost;
        NewPort = newPort;
    }
}

public class VideoServerConnectionPointChangingObserver : IVideoServerConnectionPointChangingObserver, IDisposable
{
    /// <summary>
    /// Remembers which adapter IP matched Host at connect time, so the disconnect check reads the
    /// same adapter.
    /// </summary>
    private class Record
    {
        public bool UseSecondaryAdapter { get; }

        public VideoServerClientAdaptersNetworkSettingsObserver Observer { get; }

        public Record(VideoServerClientAdaptersNetworkSettingsObserver observer, bool useSecondaryAdapter)
        {
            Observer = observer;
            UseSecondaryAdapter = useSecondaryAdapter;
        }
    }

    private readonly ConcurrentDictionary<IVideoServer, Record> _networkSettingsObservers = new();

    private readonly IServersProvider<IVideoServer> _serversProvider;

    private readonly IDisposableToken<INotifyCollectionChanged> _serversListChangedNotification;

    /// <summary>
    /// Null until the first subscription; afterwards each change assigns a new array instead of
    /// editing the old one.
    /// </summary>
    private IDisposableToken<IVideoServer>[] _notifications;

    public event EventHandler<ConnectionPointChangedArgs> ConnectionPointChanged; 

    public VideoServerConnectionPointChangingObserver(IServersProvider<IVideoServer> serversProvider)
    {
        _serversProvider = serversProvider;

        SubscribeToServersPropertiesChanged(_serversProvider.Servers);

        // Only a list that raises CollectionChanged is followed; otherwise later additions and
        // removals get no subscription and this token stays null, which Dispose allows for.
        if (_serversProvider.Servers is INotifyCollectionChanged notifyCollectionChanged) {
            _serversListChangedNotification = DisposableToken.Create(notifyCollectionChanged,
                                                                      token => token.Instance.CollectionChanged += NotifyCollectionChangedOnCollectionChanged,
                                                                      token => token.Instance.CollectionChanged -= NotifyCollectionChangedOnCollectionChanged);
        }
    }

    /// <summary>
    /// Has no effect for a server without a record, meaning one not connected through a matching
    /// adapter.
    /// </summary>
    public void ForceSettingsChanging(IVideoServer server, string ip1, string ip4, uint port)
    {
        if (_networkSettingsObservers.TryGetValue(server, out var observerRecord)) {
            observerRecord.Observer.ForceSettingsChanging(ip1, ip4, port);
        }
    }

    private void NotifyCollectionChangedOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        switch (args.Action) {
            case NotifyCollectionChangedAction.Add:
                SubscribeToServersPropertiesChanged(args.NewItems.OfType<IVideoServer>());
                break;
            case NotifyCollectionChangedAction.Remove:
                UnsubscribeFromServersPropertiesChanged(args.OldItems.OfType<IVideoServer>());
                break;
            case NotifyCollectionChangedAction.Replace:
                UnsubscribeFromServersPropertiesChanged(args.OldItems.OfType<IVideoServer>());
                SubscribeToServersPropertiesChanged(args.NewItems.OfType<IVideoServer>());
                break;
            // Reset carries no item lists, so every token is dropped and the provider's current
            // list is subscribed again from scratch.
            case NotifyCollectionChangedAction.Reset:
                foreach (var token in _notifications) {
                    token.Dispose();
                }

                _notifications = Array.Empty<IDisposableToken<IVideoServer>>();
                SubscribeToServersPropertiesChanged(_serversProvider.Servers);
                break;
        }
    }

    private void SubscribeToServersPropertiesChanged(IEnumerable<IVideoServer> servers)
    {
        var tokens = servers.Select(server => DisposableToken.Create(server,
                                                                     token => token.Instance.PropertyChanged += ServerOnPropertyChanged,
                                                                     token => token.Instance.PropertyChanged -= ServerOnPropertyChanged))
                            .ToArray();

        // The first call stores the new tokens directly; later calls append them to a copy.
        _notifications = _notifications is null ? tokens : _notifications.Concat(tokens).ToArray();
    }

    private void UnsubscribeFromServersPropertiesChanged(IEnumerable<IVideoServer> servers)
    {
        // Tokens are matched by the server instance they wrap.
        var tokensToRemove = _notifications.Where(token => servers.Contains(token.Instance)).ToArray();

        _notifications = _notifications.Except(tokensToRemove).ToArray();

        foreach (var token in tokensToRemove) {
            token.Dispose();
        }
    }

    private void ServerOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName != nameof(IVideoServer.ServerState)) {
            return;
        }

        var server = (IVideoServer)sender;

        switch (server.ServerState) {
            case ServerState.Connected: {
                var observer = server.CreateVideoServerClientAdaptersNetworkSettingsObserver();

                if (observer.Ip1 == server.Host) {
                    // TryAdd fails when this server already has a record, for example after a
                    // repeated Connected. The new observer is then disposed and the existing one
                    // is kept.
                    if (_networkSettingsObservers.TryAdd(server, new(observer, false)) is false) {
                        observer.Dispose();
                    }
                }
                else if (observer.Ip4 == server.Host) {
                    if (_networkSettingsObservers.TryAdd(server, new(observer, true)) is false) {
                        observer.Dispose();
                    }
                }
                else {
                    observer.Dispose();
                }
                break;
            }
            case ServerState.Disconnected: {
                if (_networkSettingsObservers.TryRemove(server, out var record)) {
                    // The values are read before Dispose below, so they are the last ones the
                    // observer held.
                    var host = record.UseSecondaryAdapter ? record.Observer.Ip4 : record.Observer.Ip1;
                    var port = record.Observer.Port;

                    record.Observer.Dispose();

                    // An empty IP or a zero port means no usable endpoint was reported, so no
                    // event is raised.
                    if (string.IsNullOrEmpty(host) || port == 0) {
                        break;
                    }

                    if (server.Host != host || server.Port != port) {
                        ConnectionPointChanged?.Invoke(this, new(server, server.Host, server.Port, host, port));
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Unhooks the list handler, if one was attached, and every per-server PropertyChanged handler.
    /// </summary>
    public void Dispose()
    {
        _serversListChangedNotification?.Dispose();

        foreach (var token in _notifications) {
            token.Dispose();
        }
    }
}
