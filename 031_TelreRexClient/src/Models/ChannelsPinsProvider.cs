/*
 * Keeps flat, observable lists of the GPIO input pins and output pins of the channels provider's
 * enabled channels, plus one combined list of both. The constructor seeds the lists from the
 * channels that are already enabled. It then hands add and remove callbacks for that enabled
 * collection to a change handler. Each added channel's own pin collections are also subscribed, so
 * later pin changes flow into the same lists. Lookups and mutations share one lock object, and
 * Dispose stops watching channels and strips the pins of the channels still enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.Models;

public class ChannelsPinsProvider : IChannelsPinsProvider
{
  /// <summary>
  /// Guards the three pin lists. In the channel add and remove paths it is taken inside a channel's
  /// pin-collection SyncRoot, so keep that nesting order wherever both locks are held.
  /// </summary>
  private readonly object _syncRoot = new();
  private readonly AdvancedObservableCollection<ICameraPin> _allPins = new();
  private readonly AdvancedObservableCollection<ICameraInPin> _inPins = new();
  private readonly AdvancedObservableCollection<ICameraOutPin> _outPins = new();
  private readonly CollectionChangedHandler<IServerChannel> _channelsCollectionChangedHandler;

  public ChannelsPinsProvider(IChannelsProvider channelsProvider)
  {
    ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
    // Consumers only get read-only views; the backing lists change only through the methods of
    // this class.
    AllPins = new ReadOnlyObservableCollection<ICameraPin>(_allPins);
    InPins = new ReadOnlyObservableCollection<ICameraInPin>(_inPins);
    OutPins = new ReadOnlyObservableCollection<ICameraOutPin>(_outPins);

    // Channels that already exist are added here, before the change handler below is created.
    AddPinsFromChannels(ChannelsProvider.EnabledChannels);

    _channelsCollectionChangedHandler = new CollectionChangedHandler<IServerChannel>(ChannelsProvider.EnabledChannels,
      AddPinsFromChannels, RemovePinsFromChannels);
  }
  public ReadOnlyObservableCollection<ICameraPin> AllPins { get; }
  public ReadOnlyObservableCollection<ICameraInPin> InPins { get; }
  public ReadOnlyObservableCollection<ICameraOutPin> OutPins { get; }

  private IChannelsProvider ChannelsProvider { get; }

  /// <summary>
  /// Scans the combined list linearly under the lock and returns the first pin whose marker
  /// matches, or null if none does.
  /// </summary>
  public ICameraPin? FindAnyPin(Marker marker)
  {
    lock (_syncRoot)
    {
      return AllPins.FirstOrDefault(pin => pin.Marker == marker);
    }
  }

  public ICameraInPin? FindInPin(Marker marker)
  {
    lock (_syncRoot)
    {
        return InPins.FirstOrDefault(pin => pin.Marker == marker);
    }
  }

  public ICameraOutPin? FindOutPin(Marker marker)
  {
    lock (_syncRoot)
    {
      return OutPins.FirstOrDefault(pin => pin.Marker == marker);
    }
  }

  /// <summary>
  /// Holding the pin collection's SyncRoot while copying keeps the copy consistent with writers
  /// that take the same lock; in pins and out pins are copied under separate lock pairs.
  /// </summary>
  private void AddPinsFromChannels(IEnumerable<IServerChannel> channels)
  {
    foreach (var channel in channels)
    {
      var inPins = channel.Gpio.InPins;
      var outPins = channel.Gpio.OutPins;

      lock (inPins.SyncRoot)
      {
        lock (_syncRoot)
        {
          _allPins.AddItems(inPins);
          _inPins.AddItems(inPins);
        }
      }

      lock (outPins.SyncRoot)
      {
        lock (_syncRoot)
        {
          _allPins.AddItems(outPins);
          _outPins.AddItems(outPins);
        }
      }

      // From here on, pin additions and removals on this channel arrive through the OnIn and OnOut
      // handlers instead.
      inPins.CollectionChanged += InPinsOnCollectionChanged;
      outPins.CollectionChanged += OutPinsOnCollectionChanged;
    }
  }

  /// <summary>
  /// Passes the event args and the out-pin add and remove callbacks to the shared handler helper.
  /// </summary>
  private void OutPinsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    CollectionChangedHandler<ICameraOutPin>.ProcessCollectionChangedEventArgs(e,
      OnOutPinsAdded, OnOutPinsRemoved);
  }

  private void InPinsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    CollectionChangedHandler<ICameraInPin>.ProcessCollectionChangedEventArgs(e,
      OnInPinsAdded, OnInPinsRemoved);
  }

  private void RemovePinsFromChannels(IEnumerable<IServerChannel> channels)
  {
    foreach (var channel in channels)
    {
      var inPins = channel.Gpio.InPins;
      var outPins = channel.Gpio.OutPins;

      // Handlers are detached before the pins are removed, so that change events from a dropped
      // channel no longer reach the lists.
      inPins.CollectionChanged -= InPinsOnCollectionChanged;
      outPins.CollectionChanged -= OutPinsOnCollectionChanged;

      lock (inPins.SyncRoot)
      {
        lock (_syncRoot)
        {
          _allPins.RemoveItems(inPins);
          _inPins.RemoveItems(inPins);
        }
      }

      lock (outPins.SyncRoot)
      {
        lock (_syncRoot)
        {
          _allPins.RemoveItems(outPins);
          _outPins.RemoveItems(outPins);
        }
      }
    }
  }

  /// <summary>
  /// ToArray materialises the removed pins once, so the same set is taken out of both the out list
  /// and the combined list.
  /// </summary>
  private void OnOutPinsRemoved(IEnumerable<ICameraOutPin> removedPins)
  {
    lock (_syncRoot)
    {
      var pinsToRemove = removedPins.ToArray();
      _outPins.RemoveItems(pinsToRemove);
      _allPins.RemoveItems(pinsToRemove);
    }
  }

  private void OnOutPinsAdded(IEnumerable<ICameraOutPin> addedPins)
  {
    lock (_syncRoot)
    {
      var pinsToAdd = addedPins.ToArray();
      _outPins.AddItems(pinsToAdd);
      _allPins.AddItems(pinsToAdd);
    }
  }

  private void OnInPinsRemoved(IEnumerable<ICameraInPin> removedPins)
  {
    lock (_syncRoot)
    {
      var pinsToRemove = removedPins.ToArray();
      _inPins.RemoveItems(pinsToRemove);
      _allPins.RemoveItems(pinsToRemove);
    }
  }

  private void OnInPinsAdded(IEnumerable<ICameraInPin> addedPins)
  {
    lock (_syncRoot)
    {
      var pinsToAdd = addedPins.ToArray();
      _inPins.AddItems(pinsToAdd);
      _allPins.AddItems(pinsToAdd);
    }
  }

  /// <summary>
  /// First stops listening to the enabled-channels collection, then removes pins and detaches
  /// handlers for the channels still enabled.
  /// </summary>
  public void Dispose()
  {
    _channelsCollectionChangedHandler.Dispose();
    RemovePinsFromChannels(ChannelsProvider.EnabledChannels);
  }
}
