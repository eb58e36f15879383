/*
 * Combines each user's channel permission flags into tri-state values, with one value per
 * permission across all users. A value is true when every user who is allowed to change that flag
 * has it set, false when none of them has it, and null when they differ. Setting a combined value
 * writes it to each user allowed to change that flag. Meanwhile a counter stops the item change
 * handlers from recomputing on every write, and the combined value is recomputed once at the end.
 * The constructor copies the list, computes all six values, then subscribes to each item's
 * Permissions and AudioPermissions events, which Dispose removes again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Catel;
using Catel.Collections;
using TelreRex.Configurator.SDK.Infrastructure;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.SDK.Models;

public class ChannelPermissionsForUserCollection: NotifyObject, IReadOnlyList<ChannelPermissionsForUser>, IDisposable
{
    /// <summary>
    /// Cached combined values, where null means the users disagree. They change only through the
    /// Update methods, which store them with SetProperty under the public property's name.
    /// </summary>
    private bool? _canConnect;
    private bool? _canSetup;
    private bool? _canReadArchive;
    private bool? _canControl;

    private bool? _canAudioConnect;
    private bool? _canAudioReadArchive;

    private readonly List<ChannelPermissionsForUser> _list;

    /// <summary>
    /// Nesting depth of active ignore monitors. While it is above zero, both item change handlers
    /// return at once without recomputing.
    /// </summary>
    private int _ignorePropertyChangedCounter;

    #region Properties

    public bool? CanConnect
    {
        get => _canConnect;
        set
        {
            // Any value other than true, including null, is applied as false, so assigning null
            // clears the flag for every user allowed to change it.
            var canConnect = value == true;
            using (CreateIgnorePropertyChangedMonitor())
            {
                foreach (var item in _list)
                {
                    // Users whose CanSetConnect is false keep their current value.
                    // DetectCompositeState also leaves them out of the combined result.
                    if (item.Permissions.CanSetConnect)
                        item.Permissions.CanConnect = canConnect;
                }
            }
            // Runs after the monitor is disposed, because the item events raised inside the loop
            // were ignored and this recompute replaces them.
            UpdateCanConnect();
        }
    }

    public bool? CanSetup
    {
        get => _canSetup;
        set
        {
            var canSetup = value == true;
            using (CreateIgnorePropertyChangedMonitor())
            {
                foreach (var item in _list)
                {
                    if (item.Permissions.CanSetSetup)
                        item.Permissions.CanSetup = canSetup;
                }
            }
            UpdateCanSetup();
        }
    }

    public bool? CanReadArchive
    {
        get => _canReadArchive;
        set
        {
            var canReadArchive = value == true;
            using (CreateIgnorePropertyChangedMonitor())
            {
                foreach (var item in _list)
                {
                    // The read-archive value is stored in CanPlayArchive and gated by
                    // CanSetReadArchive. The change handler and UpdateCanReadArchive use these
                    // same two names.
                    if (item.Permissions.CanSetReadArchive)
                        item.Permissions.CanPlayArchive = canReadArchive;
                }
            }
            UpdateCanReadArchive();
        }
    }

    public bool? CanControl
    {
        get => _canControl;
        set
        {
            var canControl = value is true;
            using (CreateIgnorePropertyChangedMonitor())
            {
                foreach (var item in _list)
                {
                    if (item.Permissions.CanSetControl)
                        item.Permissions.CanControl = canControl;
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
            var canAudioConnect = value is true;
            using (CreateIgnorePropertyChangedMonitor())
            {
                foreach (var item in _list)
                {
                    if (item.AudioPermissions.CanSetConnect)
                        item.AudioPermissions.CanConnect = canAudioConnect;
                }
            }
            // The audio archive value is refreshed too, the same way the audio change handler
            // refreshes both after a connect change.
            UpdateCanAudioConnect();
            UpdateCanAudioReadArchive();
        }
    }

    public bool? CanAudioReadArchive
    {
        get => _canAudioReadArchive;
        set
        {
            var canAudioReadArchive = value is true;
            using (CreateIgnorePropertyChangedMonitor())
            {
                foreach (var item in _list)
                {
                    if (item.AudioPermissions.CanSetReadArchive)
                        item.AudioPermissions.CanPlayArchive = canAudioReadArchive;
                }
            }
            UpdateCanAudioReadArchive();
        }
    }

    #endregion

    public ChannelPermissionsForUserCollection(IEnumerable<ChannelPermissionsForUser> collection)
    {
        // Copies the input, so later changes to the source sequence are not seen. The combined
        // values are computed before any handler is attached.
        _list = new List<ChannelPermissionsForUser>(collection);

        UpdateCanConnect();
        UpdateCanSetup();
        UpdateCanReadArchive();
        UpdateCanControl();
        UpdateCanAudioConnect();
        UpdateCanAudioReadArchive();

        foreach (var item in _list)
        {
            // Both event sources of each item are subscribed, and Dispose must detach exactly
            // these same handlers.
            item.Permissions.PropertyChanged += PermissionsOnPropertyChanged;
            item.AudioPermissions.PropertyChanged += AudioPermissionsOnPropertyChanged;
        }
    }

    public void Dispose()
    {
        foreach (var item in _list)
        {
            // Only the handlers are removed. The list is kept, so enumeration and indexing still
            // work after Dispose.
            item.Permissions.PropertyChanged -= PermissionsOnPropertyChanged;
            item.AudioPermissions.PropertyChanged -= AudioPermissionsOnPropertyChanged;
        }
    }

    #region Private

    private IDisposable CreateIgnorePropertyChangedMonitor()
    {
        // Catel's DisposableToken runs the first callback when it is created and the second when
        // it is disposed, so each using block raises the counter by one for its duration.
        // Interlocked keeps the updates atomic.
        return new DisposableToken(this, token => Interlocked.Increment(ref _ignorePropertyChangedCounter), 
            token => Interlocked.Decrement(ref _ignorePropertyChangedCounter));
    }

    private void PermissionsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Changes made by the property setters arrive here while the counter is raised and are
        // skipped, because the setter recomputes once after its loop.
        if (_ignorePropertyChangedCounter > 0)
            return;

        switch (args.PropertyName)
        {
            // A change to either the value or its "can set" flag refreshes the combined value,
            // since the filter and the value both decide the result.
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanConnect):
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanSetConnect):
                UpdateCanConnect();
                break;
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanSetup):
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanSetSetup):
                UpdateCanSetup();
                break;
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanPlayArchive):
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanSetReadArchive):
                UpdateCanReadArchive();
                break;
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanControl):
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanSetControl):
                UpdateCanControl();
                break;
        }
    }

    private void AudioPermissionsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (_ignorePropertyChangedCounter > 0)
            return;

        switch (args.PropertyName)
        {
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanConnect):
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanSetConnect):
                // CanAudioPlayArchive contingency
                UpdateCanAudioConnect();
                UpdateCanAudioReadArchive();
                break;
            // Archive changes refresh only the audio archive value and leave the audio connect
            // value as it is.
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanPlayArchive):
            case nameof(TelreRex.Settings.Security.SecurityPermissions.CanSetReadArchive):
                UpdateCanAudioReadArchive();
                break;
        }
    }

    private void UpdateCanConnect()
    {
        // Passes a value selector and a filter selecting users allowed to change the flag. The
        // result is stored under the public property's name.
        SetProperty(ref _canConnect, DetectCompositeState(item => item.Permissions.CanConnect, item => item.Permissions.CanSetConnect),
            nameof(CanConnect));
    }
    
    private void UpdateCanSetup()
    {
        SetProperty(ref _canSetup, DetectCompositeState(item => item.Permissions.CanSetup, item => item.Permissions.CanSetSetup),
            nameof(CanSetup));
    }
    
    private void UpdateCanReadArchive()
    {
        SetProperty(ref _canReadArchive, DetectCompositeState(item => item.Permissions.CanPlayArchive, item => item.Permissions.CanSetReadArchive),
            nameof(CanReadArchive));
    }
    
    private void UpdateCanControl()
    {
        SetProperty(ref _canControl, DetectCompositeState(item => item.Permissions.CanControl, item => item.Permissions.CanSetControl),
            nameof(CanControl));
    }
    
    private void UpdateCanAudioConnect()
    {
        SetProperty(ref _canAudioConnect, DetectCompositeState(item => item.AudioPermissions.CanConnect, item => item.AudioPermissions.CanSetConnect),
            nameof(CanAudioConnect));
    }
    
    private void UpdateCanAudioReadArchive()
    {
        SetProperty(ref _canAudioReadArchive, DetectCompositeState(item => item.AudioPermissions.CanPlayArchive,
                item => item.AudioPermissions.CanSetReadArchive),
            nameof(CanAudioReadArchive));
    }

    /// <summary>
    /// Example: three users pass the filter with values true, true and false. allChecked is false
    /// and allUnchecked is false, so the result is null.
    /// </summary>
    private bool? DetectCompositeState(Func<ChannelPermissionsForUser, bool> predicate, Func<ChannelPermissionsForUser, bool> filter)
    {
        var items = _list.Where(filter).ToArray();
        // The length check is needed because All returns true on an empty sequence. Without it,
        // having no settable users would report true.
        var allChecked = items.Length != 0 && items.All(predicate);

        // On an empty filtered set this is true, so a collection with no settable users, or no
        // users at all, reports false.
        var allUnchecked = items.All(item => !predicate(item));

        if (allChecked)
            return true;

        return allUnchecked ? false : (bool?)null;
    }

    #endregion

    /// <summary>
    /// Enumeration and indexing go straight to the copied list, in the order it was given.
    /// </summary>
    public IEnumerator<ChannelPermissionsForUser> GetEnumerator() => _list.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public int Count => _list.Count;

    public ChannelPermissionsForUser this[int index] => _list[index];
}
