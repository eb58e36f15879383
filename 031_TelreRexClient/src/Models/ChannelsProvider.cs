/*
 * Maintains two observable channel lists built from the server provider's servers: every channel,
 * and only those whose IsEnabled is true, each paired with a marker lookup for finds. Server
 * additions, removals, replacements and resets, and changes to a server's Channels property, are
 * turned into range adds and removes. A channel's IsEnabled change moves it into or out of the
 * enabled list. Every mutation goes through the dispatcher service's BeginInvokeIfRequired and
 * runs under one lock, so each list changes together with its lookup. Dispose detaches the
 * change-notification wrappers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Catel.Data;
using Catel.Services;

namespace TelreRex.Client.Models;

public class ChannelsProvider : NotifyObject, IChannelsProvider
{
  /// <summary>
  /// Protects both lists and both lookups; each mutation updates a lookup and its list inside one
  /// lock, so finds never see them out of step.
  /// </summary>
  private readonly object _syncRoot = new();
  private readonly AdvancedObservableCollection<IServerChannel> _allChannels = new ();
  private readonly AdvancedObservableCollection<IServerChannel> _enabledChannels = new ();
  private readonly ChangeNotificationWrapper _serversNotifications;
  private readonly ChangeNotificationWrapper _allChannelsNotifications;
  /// <summary>
  /// Keyed by channel marker; FindAnyChannel reads this rather than scanning the list.
  /// </summary>
  private readonly MarkerLookup<IServerChannel> _allChannelsLookup = new();
  private readonly MarkerLookup<IServerChannel> _enabledChannelsLookup = new();

  public ChannelsProvider(IServerProvider serverProvider, IDispatcherService dispatcherService)
  {
    ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
    DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
    AllChannels = new ReadOnlyObservableCollection<IServerChannel>(_allChannels);
    EnabledChannels = new ReadOnlyObservableCollection<IServerChannel>(_enabledChannels);

    // Existing servers are loaded before the wrappers subscribe, so only later changes reach the
    // handlers.
    AddServers(ServerProvider.Servers);

    _serversNotifications = new ChangeNotificationWrapper(ServerProvider.Servers);
    _serversNotifications.CollectionChanged += Servers_CollectionChanged;
    _serversNotifications.CollectionItemPropertyChanged += Server_PropertyChanged;

    // Item property changes on the all-channels list are how IsEnabled toggles are noticed.
    _allChannelsNotifications = new ChangeNotificationWrapper(_allChannels);
    _allChannelsNotifications.CollectionItemPropertyChanged += AllChannels_PropertyChanged;
  }

  /// <summary>
  /// The sender is the channel whose property changed: an enabled channel is queued for the enabled
  /// list and a disabled one for removal. The lock only covers reading IsEnabled, since the change
  /// itself may run later on the dispatcher thread.
  /// </summary>
  private void AllChannels_PropertyChanged(object? sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == nameof(IServerChannel.IsEnabled))
    {
      lock (_syncRoot)
      {
        IServerChannel channel = (IServerChannel) sender!;
        if (channel.IsEnabled)
        {
          EnabledChannelsAdd(channel);
        }
        else
        {
          EnabledChannelsRemove(channel);
        }
      }
    }
  }

  private IServerProvider ServerProvider { get; }
  private IDispatcherService DispatcherService { get; }
  public ReadOnlyObservableCollection<IServerChannel> AllChannels { get; }
  public ReadOnlyObservableCollection<IServerChannel> EnabledChannels { get; }

  /// <summary>
  /// Reads the lookup under the lock, so it sees the state either before or after a queued
  /// mutation, not part way through one.
  /// </summary>
  public IServerChannel? FindAnyChannel(Marker marker)
  {
    lock (_syncRoot)
    {
      return _allChannelsLookup.Find(marker);
    }
  }

  public IServerChannel? FindEnabledChannel(Marker marker)
  {
    lock (_syncRoot)
    {
        return _enabledChannelsLookup.Find(marker);
    }
  }

  private void AddServers(IEnumerable<IServer> servers)
  {
    // ToList materialises the channels once; if the servers have no channels at all, AddChannels
    // returns early.
    var channels = servers.SelectMany(s => s.Channels).ToList();
    AddChannels(channels);
  }

  private void RemoveServers(IEnumerable<IServer> servers)
  {
    var channels = servers.SelectMany(s => s.Channels).ToList();

    RemoveChannels(channels);
  }


  /// <summary>
  /// Reads the server's current Channels; paired with UnsetServer when a server's channel set is
  /// replaced.
  /// </summary>
  private void SetServer(IServer server)
  {
      AddChannels(server.Channels);
  }

  private void AddChannels(IReadOnlyCollection<IServerChannel> channels)
  {
    // Empty input is skipped, so no dispatcher work item is queued.
    if (channels.Count < 1)
      return;
    AllChannelsAddRange(channels);
    // Only channels enabled at this moment enter the enabled list; later toggles come through
    // AllChannels_PropertyChanged. Example: channels A (enabled) and B (disabled) give all = [A,
    // B] and enabled = [A].
    EnabledChannelsAddRange(channels.Where(ch => ch.IsEnabled).ToArray());
  }

  /// <summary>
  /// Matches by server reference against the current list, because the server's Channels property
  /// may already hold the new set.
  /// </summary>
  private void UnsetServer(IServer server)
  {
    IServerChannel[] channels;
    lock (_syncRoot)
    {
      channels = _allChannels.Where(c => c.Server == server).ToArray();
    }
    RemoveChannels(channels);
  }

  private void RemoveChannels(IReadOnlyCollection<IServerChannel> channels)
  {
    if (channels.Count < 1)
      return;
    AllChannelsRemoveRange(channels);
    // The whole set is passed, not just the enabled channels, so the enabled side is cleared
    // without checking IsEnabled.
    EnabledChannelsRemoveRange(channels);
  }

  /// <summary>
  /// A new Channels value is handled as remove then add: the server's old channels are queued for
  /// removal before its current ones are queued for addition.
  /// </summary>
  private void Server_PropertyChanged(object? sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == nameof(IServer.Channels))
    {
      var sendingServer = (IServer)sender!;
      UnsetServer(sendingServer);
      SetServer(sendingServer);
    }
  }

  /// <summary>
  /// Each action maps to range operations; Replace removes the old servers' channels before adding
  /// the new ones, and an unknown action value throws.
  /// </summary>
  private void Servers_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add:
        var newServers = e.NewItems!.Cast<IServer>();
        AddServers(newServers);
        break;
      case NotifyCollectionChangedAction.Remove:
        var removedServers = e.OldItems!.Cast<IServer>();
        RemoveServers(removedServers);
        break;
      case NotifyCollectionChangedAction.Replace:
        RemoveServers(e.OldItems!.Cast<IServer>());
        AddServers(e.NewItems!.Cast<IServer>());
        break;
      // Move changes no channel set here and is ignored.
      case NotifyCollectionChangedAction.Move:
        break;
      case NotifyCollectionChangedAction.Reset:
        // Reset rebuilds from the provider's full server list rather than from the event args,
        // which carry no items for a reset.
        var channels = ServerProvider.Servers.SelectMany(s => s.Channels).ToList();
        Reset(channels);
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
  }

  public void Dispose()
  {
    _serversNotifications.CollectionChanged -= Servers_CollectionChanged;
    _serversNotifications.CollectionItemPropertyChanged -= Server_PropertyChanged;
    _serversNotifications.UnsubscribeFromAllEvents();

    _allChannelsNotifications.CollectionItemPropertyChanged -= AllChannels_PropertyChanged;
    _allChannelsNotifications.UnsubscribeFromAllEvents();
  }

  private void AllChannelsAdd(IServerChannel channel)
  {
    DispatcherService.BeginInvokeIfRequired(() =>
    {
      lock (_syncRoot)
      {
        _allChannelsLookup.AddOrUpdate(channel);
        _allChannels.Add(channel);
      }
    });
  }

  /// <summary>
  /// The lookup is updated first and then the list in one batch call, both inside the lock, so a
  /// find cannot see one change without the other.
  /// </summary>
  private void AllChannelsAddRange(IReadOnlyCollection<IServerChannel> channels)
  {
    DispatcherService.BeginInvokeIfRequired(() =>
    {
      lock (_syncRoot)
      {
        foreach (var ch in channels)
        {
          _allChannelsLookup.AddOrUpdate(ch);
        }

        _allChannels.AddItems(channels);
      }
    });
  }

  private void AllChannelsRemove(IServerChannel channel)
  {
    DispatcherService.BeginInvokeIfRequired(() =>
    {
      lock (_syncRoot)
      {
        _allChannelsLookup.Remove(channel);
        _allChannels.Remove(channel);
      }
    });
  }

  private void AllChannelsRemoveRange(IReadOnlyCollection<IServerChannel> channels)
  {
    DispatcherService.BeginInvokeIfRequired(() =>
    {
      lock (_syncRoot)
      {
        foreach (var ch in channels)
        {
          _allChannelsLookup.Remove(ch);
        }

        _allChannels.RemoveItems(channels);
      }
    });
  }

  private void EnabledChannelsAdd(IServerChannel channel)
  {
    DispatcherService.BeginInvokeIfRequired(() =>
    {
      lock (_syncRoot)
      {
        _enabledChannelsLookup.AddOrUpdate(channel);
        _enabledChannels.Add(channel);
      }
    });
  }

  /// <summary>
  /// Callers pass an array filtered at call time, so the queued work uses the IsEnabled values from
  /// when it was queued.
  /// </summary>
  private void EnabledChannelsAddRange(IReadOnlyCollection<IServerChannel> channels)
  {
    DispatcherService.BeginInvokeIfRequired(() =>
    {
      lock (_syncRoot)
      {
        foreach (var ch in channels)
        {
          _enabledChannelsLookup.AddOrUpdate(ch);
        }

        _enabledChannels.AddItems(channels);
      }
    });
  }

  private void EnabledChannelsRemove(IServerChannel channel)
  {
    DispatcherService.BeginInvokeIfRequired(() =>
    {
      lock (_syncRoot)
      {
        _enabledChannelsLookup.Remove(channel);
        _enabledChannels.Remove(channel);
      }
    });
  }

  private void EnabledChannelsRemoveRange(IReadOnlyCollection<IServerChannel> channels)
  {
    DispatcherService.BeginInvokeIfRequired(() =>
    {
      lock (_syncRoot)
      {
        foreach (var ch in channels)
        {
          _enabledChannelsLookup.Remove(ch);
        }

        _enabledChannels.RemoveItems(channels);
      }
    });
  }

  /// <summary>
  /// Clears and refills both lookups, then replaces the contents of each list in one call. Here the
  /// enabled set is recomputed from IsEnabled when the queued work runs. Example: channels A
  /// (enabled), B (disabled) and C (enabled) give all = [A, B, C] and enabled = [A, C].
  /// </summary>
  private void Reset(IReadOnlyCollection<IServerChannel> channels)
  {
    DispatcherService.BeginInvokeIfRequired(() =>
    {
      lock (_syncRoot)
      {
        _allChannelsLookup.Clear();
        _enabledChannelsLookup.Clear();

        foreach (var ch in channels)
        {
          _allChannelsLookup.AddOrUpdate(ch);
          if (ch.IsEnabled)
            _enabledChannelsLookup.AddOrUpdate(ch);
        }

        _allChannels.SetItems(channels);
        _enabledChannels.SetItems(channels.Where(ch => ch.IsEnabled));
      }
    });
  }
}
