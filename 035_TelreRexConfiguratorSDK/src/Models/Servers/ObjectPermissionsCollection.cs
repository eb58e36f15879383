/*
 * Aggregates a fixed set of per-object permission wrappers (servers, channels, logs) into
 * tri-state bulk flags for a permissions editor, and defines those wrapper types. Each aggregate
 * flag is true when every item whose matching "can set" flag is on has the permission granted,
 * false when none do, and null when they are mixed. Setting an aggregate writes the value to every
 * settable item while per-item change events are muted, then recomputes the affected aggregates
 * once. Item changes made elsewhere reach the collection through PropertyChanged subscriptions
 * made in the constructor, which must be released by calling Dispose.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Catel;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings.Security;

public class ObjectsPermissionsCollection : NotifyObject, IReadOnlyCollection<ObjectPermissions>, IDisposable
{
    #region Поля

    private bool? _canConnect;

    private bool? _canSetup;

    private bool? _canReadArchive;

    private bool? _canControl;

    private bool? _canAudioConnect;

    private bool? _canAudioReadArchive;

    private readonly List<ObjectPermissions> _list;

    /// <summary>
    /// Nesting depth of bulk writes in progress; while above zero, both item change handlers return
    /// early so each item write does not trigger a full recompute.
    /// </summary>
    private int _ignorePropertyChangedCounter;

    #endregion

    #region Свойства

    public bool? CanConnect
    {
        get => _canConnect;
        set
        {
            // A null value, as a tri-state checkbox may send, is treated as false, so a null never
            // reaches the individual items.
            var newValue = value ?? false;
            using (CreateIgnorePropertyChangedMonitor())
            {
                // When granting, the sort key for the server group is false, so servers are
                // written first (false sorts before true); when revoking, servers are written
                // last. CanSetConnect is read as each item is reached, so it reflects any writes
                // made earlier in this loop.
                var items = _list
                    .GroupBy(p => p is ServerPermissions)
                    .OrderBy(g => newValue ? !g.Key : g.Key);
                foreach (var group in items)
                {
                    foreach (var permissions in group)
                    {
                        if (permissions.Permissions.CanSetConnect)
                        {
                            permissions.Permissions.CanConnect = newValue;
                        }
                    }
                }
            }

            // Events were muted during the writes, so every aggregate is recomputed here; the
            // handler below treats a server's connect flag as affecting all of the other
            // aggregates as well.
            UpdateCanConnect();
            UpdateCanSetup();
            UpdateCanControl();
            UpdateCanReadArchive();
            UpdateCanAudioConnect();
            UpdateCanAudioReadArchive();
        }
    }

    public bool? CanSetup
    {
        get => _canSetup;
        set
        {
            var newValue = value ?? false;
            using (CreateIgnorePropertyChangedMonitor())
            {
                foreach (var permissions in _list)
                {
                    if (permissions.Permissions.CanSetSetup)
                    {
                        permissions.Permissions.CanSetup = newValue;
                    }
                }
            }

            // Only setup, connect and read-archive are refreshed, matching the aggregates the
            // handler refreshes when a server's setup flag changes.
            UpdateCanSetup();
            UpdateCanConnect();
            UpdateCanReadArchive();
        }
    }

    public bool? CanReadArchive
    {
        get => _canReadArchive;
        set
        {
            var newValue = value ?? false;
            using (CreateIgnorePropertyChangedMonitor())
            {
                // Same ordering as in CanConnect: server entries are written first when the value
                // is true and last when it is false.
                var items = _list
                    .GroupBy(p => p is ServerPermissions)
                    .OrderBy(g => newValue ? !g.Key : g.Key);
                foreach (var group in items)
                {
                    foreach (var permissions in group)
                    {
                        if (permissions.Permissions.CanSetReadArchive)
                        {
                            permissions.Permissions.CanPlayArchive = newValue;
                        }
                    }
                }
            }

            UpdateCanReadArchive();
            UpdateCanControl();
        }
    }
    
    public bool? CanControl
    {
        get => _canControl;
        set
        {
            var newValue = value ?? false;
            using (CreateIgnorePropertyChangedMonitor())
            {
                foreach (var permissions in _list)
                {
                    if (permissions.Permissions.CanSetControl)
                    {
                        permissions.Permissions.CanControl = newValue;
                    }
                }
            }

            UpdateCanControl();
        }
    }

    public bool? CanAudioConnect
    {
        get => _canAudioConnect;
        set
        {
            var newValue = value ?? false;
            using (CreateIgnorePropertyChangedMonitor())
            {
                // Audio permissions exist only on channel entries, so server and log entries are
                // skipped entirely.
                foreach (var permissions in _list.OfType<ChannelPermissions>())
                {
                    if (permissions.AudioPermissions.CanSetConnect)
                    {
                        permissions.AudioPermissions.CanConnect = newValue;
                    }
                }
            }

            UpdateCanAudioConnect();
            UpdateCanAudioReadArchive();
        }
    }

    public bool? CanAudioReadArchive
    {
        get => _canAudioReadArchive;
        set
        {
            var newValue = value ?? false;
            using (CreateIgnorePropertyChangedMonitor())
            {
                foreach (var permissions in _list.OfType<ChannelPermissions>())
                {
                    if (permissions.AudioPermissions.CanSetReadArchive)
                    {
                        permissions.AudioPermissions.CanPlayArchive = newValue;
                    }
                }
            }

            UpdateCanAudioReadArchive();
        }
    }

    #endregion

    #region Конструктор

    public ObjectsPermissionsCollection(IEnumerable<ObjectPermissions> collection)
    {
        // The input is copied once here; nothing in this class adds to or removes from the list
        // later, so Count and the indexer describe this snapshot.
        _list = new List<ObjectPermissions>(collection);

        // Aggregates are computed before the subscriptions below are made, so the initial
        // SetProperty calls cannot be re-entered by item events.
        UpdateCanConnect();
        UpdateCanSetup();
        UpdateCanReadArchive();
        UpdateCanControl();
        UpdateCanAudioConnect();
        UpdateCanAudioReadArchive();
        foreach (var permissions in _list)
        {
            // Each subscription made here is matched by an unsubscription in Dispose; without
            // calling Dispose, the items keep references to this collection through their event
            // handlers.
            permissions.Permissions.PropertyChanged += PermissionsOnPropertyChanged;

            if (permissions is ChannelPermissions channelPermissions)
            {
                channelPermissions.AudioPermissions.PropertyChanged += AudioPermissionsOnPropertyChanged;
            }
        }
    }

    #endregion

    #region Методы

    /// <inheritdoc />
    public void Dispose()
    {
        // Only detaches the handlers; the wrapped items themselves are not disposed here, and any
        // later use of the setters still writes to them.
        foreach (var permissions in _list)
        {
            permissions.Permissions.PropertyChanged -= PermissionsOnPropertyChanged;

            if (permissions is ChannelPermissions channelPermissions)
            {
                channelPermissions.AudioPermissions.PropertyChanged -= AudioPermissionsOnPropertyChanged;
            }
        }
    }

    /// <summary>
    /// The counter is raised when the token is created and lowered when it is disposed, so a using
    /// block covers exactly the bulk writes. A counter rather than a bool keeps nested blocks
    /// correct.
    /// </summary>
    private IDisposable CreateIgnorePropertyChangedMonitor()
    {
        return new DisposableToken(this,
            token => Interlocked.Increment(ref _ignorePropertyChangedCounter), 
            token => Interlocked.Decrement(ref _ignorePropertyChangedCounter));
    }

    /// <summary>
    /// The sender is the inner security-permissions object, not the wrapper, which is why the type
    /// test below is against ServerSecurityPermissions.
    /// </summary>
    private void PermissionsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (_ignorePropertyChangedCounter > 0)
        {
            return;
        }

        switch (args.PropertyName)
        {
            case nameof(SecurityPermissions.CanConnect):
            // A change to a "can set" flag alters which items are counted by DetectCompositeState,
            // so it needs the same recompute as a change to the value.
            case nameof(SecurityPermissions.CanSetConnect):
                UpdateCanConnect();
                // A server-level change triggers a recompute of further aggregates, not only the
                // one whose property changed.
                if (sender is ServerSecurityPermissions)
                {
                    UpdateCanSetup();
                    UpdateCanControl();
                    UpdateCanReadArchive();
                    UpdateCanAudioConnect();
                    UpdateCanAudioReadArchive();
                }
                break;

            case nameof(SecurityPermissions.CanSetup):
            case nameof(SecurityPermissions.CanSetSetup):
                UpdateCanSetup();
                if (sender is ServerSecurityPermissions)
                {
                    UpdateCanControl();
                    UpdateCanReadArchive();
                }
                break;

            case nameof(SecurityPermissions.CanPlayArchive):
            case nameof(SecurityPermissions.CanSetReadArchive):
                UpdateCanReadArchive();
                if (sender is ServerSecurityPermissions)
                {
                    UpdateCanControl();
                }
                break;

            case nameof(SecurityPermissions.CanControl):
            case nameof(SecurityPermissions.CanSetControl):
                UpdateCanControl();
                break;
        }
    }

    private void AudioPermissionsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (_ignorePropertyChangedCounter > 0)
        {
            return;
        }

        switch (args.PropertyName)
        {
            case nameof(SecurityPermissions.CanConnect):
            case nameof(SecurityPermissions.CanSetConnect):
                // Audio connect also refreshes audio archive, matching what the CanAudioConnect
                // setter refreshes.
                UpdateCanAudioConnect();
                UpdateCanAudioReadArchive();
                break;

            case nameof(SecurityPermissions.CanPlayArchive):
            case nameof(SecurityPermissions.CanSetReadArchive):
                UpdateCanAudioReadArchive();
                break;
        }
    }

    private void UpdateCanConnect()
    {
        // SetProperty stores the value and raises a change notification for CanConnect when the
        // computed state differs from the stored one.
        SetProperty(ref _canConnect, DetectCompositeState(item => item.Permissions.CanConnect, item => item.Permissions.CanSetConnect), nameof(CanConnect));
    }

    private void UpdateCanSetup()
    {
        SetProperty(ref _canSetup, DetectCompositeState(item => item.Permissions.CanSetup, item => item.Permissions.CanSetSetup), nameof(CanSetup));
    }

    private void UpdateCanReadArchive()
    {
        SetProperty(ref _canReadArchive, DetectCompositeState(item => item.Permissions.CanPlayArchive, item => item.Permissions.CanSetReadArchive), nameof(CanReadArchive));
    }

    private void UpdateCanControl()
    {
        SetProperty(ref _canControl, DetectCompositeState(item => item.Permissions.CanControl, item => item.Permissions.CanSetControl), nameof(CanControl));
    }

    private void UpdateCanAudioConnect()
    {
        // These lambdas read AudioPermissions, so they select the ChannelPermissions overload,
        // which looks only at channel entries.
        SetProperty(ref _canAudioConnect, DetectCompositeState(item => item.AudioPermissions.CanConnect, item => item.AudioPermissions.CanSetConnect), nameof(CanAudioConnect));
    }

    private void UpdateCanAudioReadArchive()
    {
        SetProperty(ref _canAudioReadArchive, DetectCompositeState(item => item.AudioPermissions.CanPlayArchive, item => item.AudioPermissions.CanSetReadArchive), nameof(CanAudioReadArchive));
    }

    private bool? DetectCompositeState(Func<ObjectPermissions, bool> predicate, Func<ObjectPermissions, bool> filter)
    {
        // The filter keeps only items the current user may change. Example: three settable items
        // with values true, false, true give allChecked false and allUnchecked false, so the
        // result is null.
        var items = _list.Where(filter).ToArray();
        var allChecked = items.Length != 0 && items.All(predicate);
        // All on an empty sequence is true, so when no item is settable (or the list is empty) the
        // result is false, not true; the Length check above exists to prevent that case from
        // reading as true.
        var allUnchecked = items.All(item => !predicate(item));
        if (allChecked)
        {
            return true;
        }
        if (allUnchecked)
        {
            return false;
        }
        return null;
    }

    private bool? DetectCompositeState(Func<ChannelPermissions, bool> predicate, Func<ChannelPermissions, bool> filter)
    {
        // Same rules as the overload above, but only over channel entries; a collection with no
        // channels yields false.
        var items = _list.OfType<ChannelPermissions>().Where(filter).ToArray();
        var allChecked = items.Length != 0 && items.All(predicate);
        var allUnchecked = items.All(item => !predicate(item));
        if (allChecked)
        {
            return true;
        }
        if (allUnchecked)
        {
            return false;
        }
        return null;
    }

    #endregion

    #region Члены IEnumerable<ObjectPermissions>

    public IEnumerator<ObjectPermissions> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <inheritdoc />
    public int Count => _list.Count;

    /// <summary>
    /// Read-only positional access into the snapshot; an out-of-range index throws from the
    /// underlying list.
    /// </summary>
    public ObjectPermissions this[int index] => _list[index];

    #endregion
}

/// <summary>
/// Permission wrapper for a camera channel that also exposes the channel's separate audio
/// permissions.
/// </summary>
public class ChannelPermissions : ObjectPermissions
{
    #region Свойства

    public string CameraName { get; }

    public SecurityPermissions AudioPermissions { get; }

    #endregion
    
    #region Конструктор

    public ChannelPermissions(string name, ChannelSecurityPermissions permissions)
        : base(permissions)
    {
        CameraName = name;
        // Kept as a property so both this wrapper and ObjectsPermissionsCollection can subscribe
        // to the audio permission changes.
        AudioPermissions = permissions.AudioPermissions;

        // Unsubscribed in Dispose, which must run before this wrapper is dropped so the audio
        // permissions stop holding a reference to it.
        AudioPermissions.PropertyChanged += AudioPermissionsOnPropertyChanged;
    }

    /// <inheritdoc />
    public override void Dispose()
    {
        AudioPermissions.PropertyChanged -= AudioPermissionsOnPropertyChanged;
        base.Dispose();
    }
    
    #endregion

    #region Методы

    private void AudioPermissionsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Only the granted values trigger PerformChanged; changes to the audio "can set" flags are
        // ignored here.
        if (args.PropertyName == nameof(AudioPermissions.CanConnect) || args.PropertyName == nameof(AudioPermissions.CanPlayArchive))
        {
            PerformChanged();
        }
    }
    
    #endregion
}

/// <summary>
/// Wrapper for log permissions with no extra data; the collection counts it among the non-server
/// entries when ordering bulk writes.
/// </summary>
public class LogPermissions : ObjectPermissions
{
    public LogPermissions(SecurityPermissions permissions)
        : base(permissions)
    {
    }
}

/// <summary>
/// Server-level wrapper; ObjectsPermissionsCollection groups on this type to decide the order of
/// bulk connect and archive writes.
/// </summary>
public class ServerPermissions : ObjectPermissions
{
    #region Свойства

    public string ServerName { get; }

    #endregion

    #region Конструктор

    public ServerPermissions(string name, SecurityPermissions permissions)
        : base(permissions)
    {
        ServerName = name;
    }
    #endregion
}

/// <summary>
/// Channel wrapper bound to one user's settings, carrying the maximum access level supplied by the
/// caller alongside the camera permissions.
/// </summary>
public class ChannelPermissionsForUser : ChannelPermissions
{
    #region Свойства

    /// <summary>
    /// Delegates to the wrapped settings, so it reflects the current value held there rather than a
    /// copy taken at construction.
    /// </summary>
    public string UserName => UserPermissions.UserName;

    public UserSecurityPermissionsSettings UserPermissions { get; }
    
    public AccessLevel MaxUserAccessLevel { get; }

    #endregion

    #region Конструктор

    public ChannelPermissionsForUser(UserSecurityPermissionsSettings userPermissions, ChannelSecurityPermissions camPermissions, string cameraName, AccessLevel maxUserAccessLevel)
        : base(cameraName, camPermissions)
    {
        UserPermissions = userPermissions;
        MaxUserAccessLevel = maxUserAccessLevel;
    }

    #endregion
}
