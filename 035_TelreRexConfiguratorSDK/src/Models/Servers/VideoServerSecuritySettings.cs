/*
 * Edits a directly connected server's security permissions through per-user and per-channel
 * permission maps and the server access settings. All of them are built from one snapshot cloned
 * from the settings read at construction. Every change event from those views recompares the
 * original with the snapshot to set HasUnsavedChanges. External changes are detected by an access
 * watcher and one watcher per server user. Their events go through a DelayedAction with a
 * two-second delay before the server's current permissions are re-read and compared with the
 * original. SaveAsync sends the snapshot and re-clones the original from it. Dispose detaches
 * every subscription and disposes the watchers and maps.
 */
using Catel;
using Catel.Data;
using Catel.Logging;
using Microsoft.Extensions.Logging;
using TelreRex.Configurator.SDK.Helpers;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings.Security;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class VideoServerSecuritySettings : NotifyObject, ISecuritySettings
{
    #region Fields

    private bool _hasUnsavedChanges;
    private bool _hasExternalChanges;
    private readonly DirectConnectedServer _server;
    private readonly ServerAccessSetttingsWatcher _accessWatcher;
    private readonly List<UserAccessSetttingsWatcher> _denyWatchers;
    private readonly DelayedAction _delayedCheckForExternalChanges;
    private readonly List<DisposableToken<UserPermissionsMap>> _usersNotifications;
    private readonly List<DisposableToken<ChannelPermissionsMap>> _channelsAccessLevelsNotifications;
    /// <summary>
    /// The snapshot is never replaced, so Users, Channels and ServerAccess stay bound to it for the
    /// object's lifetime. Only the original is refreshed after a save.
    /// </summary>
    private readonly SecurityPermissionsSettings _securitySettingsSnapshot;
    private SecurityPermissionsSettings _securitySettingsOriginal;
    #endregion

    #region Properties

    public IReadOnlyList<UserPermissionsMap> Users { get; }

    public IReadOnlyList<ChannelPermissionsMap> Channels { get; }

    public ServerAccessSettings ServerAccess => _securitySettingsSnapshot.ServerAccessSettings;

    public bool HasUnsavedChanges
    {
        get => _hasUnsavedChanges;
        private set => SetProperty(ref _hasUnsavedChanges, value);
    }

    public bool HasExternalChanges
    {
        get => _hasExternalChanges;
        private set => SetProperty(ref _hasExternalChanges, value);
    }

    /// <summary>
    /// A root connection offers up to AccessLevel.MaxUserLevel; any other account is offered its
    /// own level as the maximum.
    /// </summary>
    public AccessLevel MaxUserAccessLevel => _server.AccessLevel.IsRoot ? AccessLevel.MaxUserLevel : _server.AccessLevel;
    #endregion

    public VideoServerSecuritySettings(DirectConnectedServer server)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));

        // Watcher events only trigger the delayed action, which runs CheckForExternalChanges with
        // a two-second delay.
        _delayedCheckForExternalChanges = new(CheckForExternalChanges, TimeSpan.FromSeconds(2));

        _securitySettingsOriginal = server.GetSecurityPermissions();
        _securitySettingsSnapshot = _securitySettingsOriginal.Clone();

        // The account named "root" is left out of the editable user list by exact name match.
        var users = new List<UserPermissionsMap>(_securitySettingsSnapshot.UserPermissions
            .Where(item => item.UserName != "root")
            .Select(CreateUserPermissionsMap));
        // Case-insensitive ordinal sort, so "admin" comes before "Bob" although 'B' has a lower
        // code than 'a'.
        users.Sort((x, y) => string.Compare(x.UserName, y.UserName, StringComparison.OrdinalIgnoreCase));
        Users = users;
            
        // One map per server channel, in the server's channel order, each built from the
        // snapshot's channel access and user permission entries.
        Channels = new List<ChannelPermissionsMap>(server.Channels.Select(channel => 
            CreateChannelPermissionsMap(channel, _securitySettingsSnapshot.ChannelAccessSettings, _securitySettingsSnapshot.UserPermissions)));
            
        ServerAccess.PropertyChanged += ServerAccessOnPropertyChanged;
        // Each token pairs a subscription with the lambda that removes it; Dispose disposes these
        // tokens.
        _usersNotifications = new(Users.Select(u => new DisposableToken<UserPermissionsMap>(u, 
            token => token.Instance.Changed += UserPermissionsOnPropertyChanged,
            token => token.Instance.Changed -= UserPermissionsOnPropertyChanged)));
        // The audio part of a channel's access is subscribed to separately from the access object
        // itself, so edits to either mark unsaved changes.
        _channelsAccessLevelsNotifications = new(Channels.Select(cam => new DisposableToken<ChannelPermissionsMap>(cam,
            token =>
            {
                token.Instance.Access.PropertyChanged += ChannelAccessOnPropertyChanged;
                token.Instance.Access.Audio.PropertyChanged += ChannelAccessOnPropertyChanged;
            }, token =>
            {
                token.Instance.Access.PropertyChanged -= ChannelAccessOnPropertyChanged;
                token.Instance.Access.Audio.PropertyChanged -= ChannelAccessOnPropertyChanged;
            })));
        _accessWatcher = new(server);
        _accessWatcher.Changed += AccessWatcherOnChanged;
            
        // These watchers cover every user on the server; unlike Users, this list does not filter
        // out root.
        _denyWatchers = new(server.Security.Users.Count);
        foreach (var user in server.Security.Users)
        {
            var watcher = new UserAccessSetttingsWatcher(user);
            watcher.Changed += DenyWatcherOnChanged;
            _denyWatchers.Add(watcher);
        }
    }

    /// <summary>
    /// Subscriptions are removed through the tokens and watchers before the user and channel maps
    /// themselves are disposed.
    /// </summary>
    public void Dispose()
    {
        _delayedCheckForExternalChanges.Dispose();
        ServerAccess.PropertyChanged -= ServerAccessOnPropertyChanged;
        foreach (var userNotification in _usersNotifications)
        {
            userNotification.Dispose();
        }
        foreach (var camAccessNotification in _channelsAccessLevelsNotifications)
        {
            camAccessNotification.Dispose();
        }
            
        _accessWatcher.Changed -= AccessWatcherOnChanged;
        _accessWatcher.Dispose();

        foreach (var denyWatcher in _denyWatchers)
        {
            denyWatcher.Changed -= DenyWatcherOnChanged;
            denyWatcher.Dispose();
        }
            
        foreach (var userPermissions in Users)
        {
            userPermissions.Dispose();
        }

        foreach (var channelPermissions in Channels)
        {
            channelPermissions.Dispose();
        }
    }

    /// <summary>
    /// The value returned by ApplySettingsAsync is not used; the snapshot that was sent becomes the
    /// new baseline through a fresh clone.
    /// </summary>
    public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken, bool suppressReconnection = false)
    {
        await _server.ApplySettingsAsync(_securitySettingsSnapshot, trace, suppressReconnection, cancellationToken)
            .ConfigureAwait(false);
        _securitySettingsOriginal = _securitySettingsSnapshot.Clone();
        HasUnsavedChanges = HasExternalChanges = false;
    }

    /// <summary>
    /// Re-reads the permissions from the server and compares them with the original, not the
    /// snapshot, so pending local edits do not count as external.
    /// </summary>
    private void CheckForExternalChanges()
    {
        var security = _server.GetSecurityPermissions();
        HasExternalChanges = !_securitySettingsOriginal.Equals(security);
    }
    
    private void CheckForUnsavedChanges()
    {
        HasUnsavedChanges = _securitySettingsOriginal.Equals(_securitySettingsSnapshot) is false;
    }

    private void ChannelAccessOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        CheckForUnsavedChanges();
    }
    private void ServerAccessOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        CheckForUnsavedChanges();
    }

    private void UserPermissionsOnPropertyChanged(UserPermissionsMap userPermissions)
    {
        CheckForUnsavedChanges();
    }

    private void AccessWatcherOnChanged(SecuritySetttingsWatcher _)
    {
        _delayedCheckForExternalChanges.Invoke();
    }

    private void DenyWatcherOnChanged(SecuritySetttingsWatcher _)
    {
        _delayedCheckForExternalChanges.Invoke();
    }

    private UserPermissionsMap CreateUserPermissionsMap(UserSecurityPermissionsSettings userPermissions)
    {
        return new(userPermissions, _server.Settings.Caption, GetCameraName);
    }

    /// <summary>
    /// For each user, only a permission entry whose ChannelId matches this channel is taken; users
    /// without one are left out of this channel's map.
    /// </summary>
    private ChannelPermissionsMap CreateChannelPermissionsMap(
        TelreRexChannel channel,
        IReadOnlyList<ChannelAccessSettings> channelAccessSettings,
        IReadOnlyList<UserSecurityPermissionsSettings> usersPermissionsMap)
    {
        var usersPermissions = new List<ChannelPermissionsForUser>(usersPermissionsMap.Count);
        foreach (var userPermissionsSettings in usersPermissionsMap)
        {
            var camPermissions = userPermissionsSettings.ChannelsPermissions
                .FirstOrDefault(cam => cam.ChannelId == channel.ChannelID);
            if(camPermissions is null) continue;

            // Each per-user entry receives MaxUserAccessLevel as computed for the connected
            // account.
            var userPermissions = new ChannelPermissionsForUser(userPermissionsSettings, camPermissions, GetCameraName(channel), MaxUserAccessLevel);
            usersPermissions.Add(userPermissions);
        }

        var access = channelAccessSettings.FirstOrDefault(a => a.ChannelID == channel.ChannelID);
            
        return new ChannelPermissionsMap(
            usersPermissions,
            access,
            GetCameraName(channel));
    }

    /// <summary>
    /// Ids outside the channel list get the default name with a one-based number: with four
    /// channels, camId 7 gives the default name followed by 8. Valid ids index the channel list by
    /// position.
    /// </summary>
    private string GetCameraName(int camId)
    {
        if (camId < 0 || camId >= _server.Channels.Count)
            return $"{Localization.ChannelDefaultName} {camId + 1}";

        return GetCameraName(_server.Channels[camId]);
    }

    /// <summary>
    /// A null or empty channel name falls back to the default name plus ChannelID + 1, so channel 0
    /// shows as the default name followed by 1.
    /// </summary>
    private static string GetCameraName(TelreRexChannel channel)
    {
        var name = channel.Name;
        return string.IsNullOrEmpty(name) ? $"{Localization.ChannelDefaultName} {channel.ChannelID + 1}" : name;
    }
}
