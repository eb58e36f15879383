/*
 * Keeps per-server notification flags, persists them to user settings, and keeps them in step with
 * the set of known servers. The constructor reads the current settings section, migrating markers
 * from an older section when the new one is empty, and the list is written back whenever the
 * storage raises BeforeSave. Adding or removing a server state adds an entry with the Error flag
 * or deletes the entry; these changes, like AddNotifications and RemoveNotifications, raise
 * FilterChanged with the old and new flags.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Catel.Data;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class AppEventsLogConfiguration : IAppEventsLogConfiguration
{
    /// <summary>
    /// Legacy section that stored only a marker array; it is read once and removed.
    /// </summary>
    private const string SectionNameOld = "ServersNotifications";
    private const string SectionName = "ServersNotificationsDictionary";

    private readonly IUserSettingsStorage _settingsStorage;
    private readonly ObservableCollection<ServerNotifications> _servers;
    /// <summary>
    /// Wraps the server-state collection so CollectionChanged can be subscribed here and released
    /// later with UnsubscribeFromAllEvents.
    /// </summary>
    private readonly ChangeNotificationWrapper _stateNotifications;
    
    public event EventHandler<FilterChangedEventArgs>? FilterChanged;

    #region observable

    public ReadOnlyObservableCollection<ServerNotifications> ObservableServers { get; }

    #endregion observable

    public AppEventsLogConfiguration(IUserSettingsStorage settingsStorage, IServersStatesService serversStatesService)
    {
        if (serversStatesService == null) throw new ArgumentNullException(nameof(serversStatesService));
        _settingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        // SystemEventsConfiguration 0 -> 1 версия. При переходе меняем формат хранения. А значит старый не подходит.

        // Небрежный переход.
        Marker[] old = settingsStorage.Deserialize(SectionNameOld, () => Array.Empty<Marker>());
        // The legacy section is removed whether or not its markers are migrated below.
        _settingsStorage.RemoveSection(SectionNameOld);
        
        ServerNotifications[] list = settingsStorage.Deserialize(SectionName, () => Array.Empty<ServerNotifications>());

        _servers = new ObservableCollection<ServerNotifications>(list);

        // Migration only fills an empty list: each legacy marker becomes an entry with the Error
        // flag, and if the new section already has entries the legacy markers are dropped.
        if (list.Length == 0 && old.Length != 0)
        {
            foreach (Marker marker in old)
            {
                _servers.Add(new ServerNotifications
                {
                    Marker = marker,
                    Flags = SystemEventsFlags.Error
                });
            }
        }
        
        // Read-only view over _servers, so Contains and the flag queries see every later change.
        ObservableServers = new ReadOnlyObservableCollection<ServerNotifications>(_servers);

        // State is written only when the storage is about to save, not on every change.
        _settingsStorage.BeforeSave += SettingsStorage_BeforeSave;

        _stateNotifications = new ChangeNotificationWrapper(serversStatesService.ServersStates);
        _stateNotifications.CollectionChanged += ServersStates_CollectionChanged;
    }
    
    public void Dispose()
    {
        _settingsStorage.BeforeSave -= SettingsStorage_BeforeSave;
        _stateNotifications.CollectionChanged -= ServersStates_CollectionChanged;
        _stateNotifications.UnsubscribeFromAllEvents();
    }

    public void AddNotifications(Marker marker, SystemEventsFlags configuration)
    {
        SystemEventsFlags oldFlags = SystemEventsFlags.None;
        ServerNotifications? exist =  _servers.FirstOrDefault(x => x.Marker == marker);
        // A new marker gets exactly the requested flags; an existing entry gets them ORed into its
        // current flags.
        if (exist == null)
        {
            ServerNotifications item = new()
            {
                Flags = configuration,
                Marker = marker
            };
            _servers.Add(item);
        }
        else
        {
            oldFlags = exist.Flags;
            exist.Flags |= configuration;
        }

        // NewFlags is the requested set, not the combined result, and OldFlags is the entry's
        // previous value, or None for a new marker.
        FilterChanged?.Invoke(this, new FilterChangedEventArgs
        {
            Action = FilterChangedAction.Add,
            NewFlags = configuration,
            OldFlags = oldFlags, 
            Marker = marker
        });
    }

    public void RemoveNotifications(Marker marker, SystemEventsFlags configuration)
    {
        ServerNotifications? exist = _servers.FirstOrDefault(x => x.Marker == marker);
        if (exist != null)
        {
            // Clears only the given bits; the entry stays in the list even when no flags remain.
            exist.Flags &= ~configuration;
            
            // Here OldFlags holds the removed bits and NewFlags the remaining value, the reverse
            // of AddNotifications; an unknown marker raises nothing.
            FilterChanged?.Invoke(this, new FilterChangedEventArgs
            {
                Action = FilterChangedAction.Remove,
                OldFlags = configuration,
                Marker = marker,
                NewFlags = exist.Flags
            });
        }
    }

    public bool Contains(Marker serverMarker)
    {
        return ObservableServers.FirstOrDefault(x => x.Marker == serverMarker) != null;
    }

    /// <summary>
    /// Single Flag!!
    /// </summary>
    public bool ContainsFlag(Marker serverMarker, SystemEventsFlags flag)
    {
        ServerNotifications? notifications = ObservableServers.FirstOrDefault(x => x.Marker == serverMarker);
        // Any shared bit yields true, so with a mask of several flags the result means at least
        // one of them is set, not all.
        return notifications != null && (notifications.Flags & flag) != 0;
    }

    public SystemEventsFlags GetFlags(Marker serverMarker)
    {
        // An unknown marker reports None.
        return ObservableServers.FirstOrDefault(x => x.Marker == serverMarker)?.Flags ?? SystemEventsFlags.None;
    }

    private void SettingsStorage_BeforeSave(object? sender, EventArgs e)
    {
        // Serializes a snapshot array of all entries under SectionName.
        _settingsStorage.Serialize(_servers.ToArray(), SectionName);
    }

    private void ServersStates_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        // Removing a server state deletes its entry and reports its last flags as OldFlags with
        // NewFlags None, so listeners can drop everything it had enabled.
        if (args.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (ServerSavedState state in args.OldItems!.Cast<ServerSavedState>())
            {
                var exist = _servers.FirstOrDefault(x => x.Marker == state.Marker);
                if (exist != null)
                {
                    _servers.Remove(exist);
                    FilterChanged?.Invoke(this, new FilterChangedEventArgs
                    {
                        Action = FilterChangedAction.Remove,
                        Marker = exist.Marker,
                        OldFlags = exist.Flags,
                        NewFlags = SystemEventsFlags.None
                    });
                }
            }
        }
        
        // Each new server state gets a fresh entry with only the Error flag, reported with
        // OldFlags None.
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (ServerSavedState state in args.NewItems!.Cast<ServerSavedState>())
            {
                ServerNotifications notifications = new()
                {
                    Marker = state.Marker,
                    Flags = SystemEventsFlags.Error
                };

                _servers.Add(notifications);
                
                FilterChanged?.Invoke(this, new FilterChangedEventArgs
                {
                    Action = FilterChangedAction.Add,
                    Marker = notifications.Marker,
                    OldFlags = SystemEventsFlags.None,
                    NewFlags = notifications.Flags
                });
            }
        }
    }
}
