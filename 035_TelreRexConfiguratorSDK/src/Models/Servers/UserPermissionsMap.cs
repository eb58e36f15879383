/*
 * Turns a user's security settings into a flat list of permission objects (a server entry, a log
 * entry and one entry per channel) and raises one user-level Changed event when the user's access
 * level or a tracked flag on any entry changes. Each ObjectPermissions subscribes to its
 * SecurityPermissions when constructed, and UserPermissionsMap subscribes to every entry and to
 * the user settings. Dispose detaches these handlers and disposes the entries and the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Settings;
using TelreRex.Settings.Security;

namespace TelreRex.Configurator.SDK.Models.Servers;

/// <summary>
/// Объект доступа
/// </summary>
public abstract class ObjectPermissions : IDisposable
{
    public SecurityPermissions Permissions { get; }

    public event Action<ObjectPermissions>? Changed;

    protected ObjectPermissions(SecurityPermissions permissions)
    {
        Permissions = permissions;
        Permissions.PropertyChanged += PermissionsOnPropertyChanged;
    }

    private void PermissionsOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        // Only these four flags raise Changed; changes to any other property are ignored.
        if (args.PropertyName == nameof(SecurityPermissions.CanConnect)
            || args.PropertyName == nameof(SecurityPermissions.CanSetup)
            || args.PropertyName == nameof(SecurityPermissions.CanPlayArchive)
            || args.PropertyName == nameof(SecurityPermissions.CanControl))
        {
            PerformChanged();
        }
    }

    /// <summary>
    /// Virtual so derived entries can release more; the base only detaches its handler.
    /// </summary>
    public virtual void Dispose()
    {
        Permissions.PropertyChanged -= PermissionsOnPropertyChanged;
    }

    protected void PerformChanged()
    {
        Changed?.Invoke(this);
    }
}

public class UserPermissionsMap : IDisposable
{
    private readonly List<Catel.DisposableToken<ObjectPermissions>> _permissionsNotifications;
    public UserSecurityPermissionsSettings Permissions { get; }

    public ObjectsPermissionsCollection PermissionsList { get; }
    public string UserName => Permissions.UserName;

    public event Action<UserPermissionsMap>? Changed;

    public UserPermissionsMap(UserSecurityPermissionsSettings permissions, string serverName, Func<int, string> getCameraName)
    {
        Permissions = permissions ?? throw new ArgumentNullException(nameof(permissions));
        // Capacity is the channel count plus two for the server and log entries, e.g. 3 channels
        // give 5 items: server, log, then the channels in settings order.
        var list = new List<ObjectPermissions>(permissions.ChannelsPermissions.Count + 2)
        {
            new ServerPermissions(serverName, permissions.ServerPermissions),
            new LogPermissions(permissions.LogPermissions),
        };
        // getCameraName is called once per channel here, with its ChannelId.
        list.AddRange(permissions.ChannelsPermissions.Select(p => new ChannelPermissions(getCameraName(p.ChannelId), p)));
        PermissionsList = new ObjectsPermissionsCollection(list);

        Permissions.PropertyChanged += UserPermissionsOnPropertyChanged;

        _permissionsNotifications = new List<Catel.DisposableToken<ObjectPermissions>>(PermissionsList.Count);
        foreach (var p in PermissionsList)
        {
            // Each token is given an attach and a detach action for the entry's Changed event.
            _permissionsNotifications.Add(new Catel.DisposableToken<ObjectPermissions>(
                p,
                t=>t.Instance.Changed += PermissionsOnPropertyChanged,
                t=>t.Instance.Changed -= PermissionsOnPropertyChanged,
                null));
        }
    }

    public void Dispose()
    {
        Permissions.PropertyChanged -= UserPermissionsOnPropertyChanged;
        // Entry handlers are detached before the entries themselves and the collection are
        // disposed.
        foreach (var p in _permissionsNotifications)
            p.Dispose();
        foreach (var p in PermissionsList)
            p.Dispose();
        PermissionsList.Dispose();
    }

    private void UserPermissionsOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(Permissions.UserAccessLevel))
        {
            Changed?.Invoke(this);
        }
    }

    /// <summary>
    /// Any entry change is reported as a change of the whole map, without saying which entry
    /// changed.
    /// </summary>
    private void PermissionsOnPropertyChanged(ObjectPermissions objectPermissions)
    {
        Changed?.Invoke(this);
    }
}
