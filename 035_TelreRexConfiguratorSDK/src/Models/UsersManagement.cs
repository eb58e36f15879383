/*
 * Exposes the server's enabled users as a read-only observable list of descriptors and keeps that
 * list current as users change. Every server user, enabled or not, gets a PropertyChanged
 * subscription tracked by a disposable token, and an IsEnabled change adds or removes that user's
 * descriptor. Collection events on the server's user list maintain the subscriptions, and removals
 * also drop descriptors. Descriptors open per-user UserSettings, remove users and close the server
 * connection. CopySecuritySettingsAsync copies the transfer limit and adapter restriction, then
 * channel, audio, log and server permissions and the access level, from one named user to another.
 */
using JetBrains.Annotations;
using TelreRex.Configurator.SDK.Diagnostics;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings.Security;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models
{
    public class UsersManagement : IUsersManagement
    {
        private readonly DirectConnectedServer _server;
        /// <summary>
        /// Backing list for Users; it holds descriptors of enabled users only.
        /// </summary>
        private readonly ObservableCollection<IUserDescriptor> _users;

        public AccessLevel MaxUserAccessLevel { get; }

        public ReadOnlyObservableCollection<IUserDescriptor> Users { get; }

        /// <summary>
        /// One token per subscribed user; disposing a token unsubscribes the handler and removes
        /// the token from this list.
        /// </summary>
        private readonly List<Catel.IDisposableToken<TelreRexUser>> _subscriptions = new List<Catel.IDisposableToken<TelreRexUser>>();

        public UsersManagement([NotNull] DirectConnectedServer server)
        {
            _server = server;

            MaxUserAccessLevel = _server.AccessLevel <= AccessLevel.MaxUserLevel ? _server.AccessLevel : AccessLevel.MaxUserLevel;

            var usersEnabled = server.Security.Users.Where(u => u.IsEnabled);
            // Descriptors are built only for users enabled at construction; disabled users are
            // still subscribed below, so enabling one later adds its descriptor.
            _users = new ObservableCollection<IUserDescriptor>(usersEnabled.Select(u => new UserDescriptor(u.ID, u.Login, _server)));
            Users = new ReadOnlyObservableCollection<IUserDescriptor>(_users);

            foreach (var user in server.Security.Users)
            {
                SubscribeNotifications(user);
            }

            server.Security.Users.CollectionChanged += UsersOnCollectionChanged;
        }

        public void Dispose()
        {
            _server.Security.Users.CollectionChanged -= UsersOnCollectionChanged;

            // Detaches the handler from each current user directly rather than through the tokens.
            foreach (var user in _server.Security.Users)
            {
                user.PropertyChanged -= UserOnPropertyChanged;
            }
        }

        /// <inheritdoc />
        public void AddUser(NewUserSettings newUser)
        {
            // Only asks the server to create the user; _users gains a descriptor solely through an
            // IsEnabled change handled in UserOnPropertyChanged.
            _server.AdministrativeMethods.CreateNewUser(newUser.Name, newUser.Password, newUser.AccessLevel);
        }

        /// <inheritdoc />
        public async Task CopySecuritySettingsAsync(
            string targetUserName,
            string sourceUserName,
            Action<string> trace,
            bool suppressReconnection,
            CancellationToken cancellationToken)
        {
            // Blank names, or copying a user onto itself, do nothing.
            if (string.IsNullOrWhiteSpace(targetUserName)
                || string.IsNullOrWhiteSpace(sourceUserName)
                || targetUserName == sourceUserName)
            {
                return;
            }

            // Names are matched exactly among enabled users only; if either user is missing, the
            // settings step is skipped but permissions are still copied.
            var targetUserDesc = _users.FirstOrDefault(x => x.Name == targetUserName);
            var sourceUserDesc = _users.FirstOrDefault(x => x.Name == sourceUserName);

            if (targetUserDesc != null && sourceUserDesc != null)
            {
                // Both settings objects are disposed after the save, which detaches their
                // watchers.
                using (var targetUser = targetUserDesc.GetUserSettings())
                using (var sourceUser = sourceUserDesc.GetUserSettings())
                {
                    targetUser.TxLimit = sourceUser.TxLimit;
                    targetUser.NetworkAdaptersRestriction = sourceUser.NetworkAdaptersRestriction;

                    // Saving the target's settings is bounded by four seconds as well as by the
                    // caller's token; whichever fires first cancels the save.
                    using (var timeoutTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(4)))
                    using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutTokenSource.Token))
                    {
                        await targetUser.SaveAsync(trace, linkedTokenSource.Token)
                                        .ConfigureAwait(false);
                    }
                }
            }

            // Fetches the full permissions set, edits the target's entries and then applies the
            // whole set back to the server.
            var permissions = _server.GetSecurityPermissions();

            var targetUserPermissions = permissions.UserPermissions.FirstOrDefault(x => x.UserName == targetUserName);
            var sourceUserPermissions = permissions.UserPermissions.FirstOrDefault(x => x.UserName == sourceUserName);

            // If either user is missing from the permissions, the method ends before anything is
            // applied.
            if (targetUserPermissions == null || sourceUserPermissions == null)
            {
                return;
            }

            // Only channels already listed for the target are visited; a channel the source lacks
            // keeps the target's values.
            foreach (var targetChannelPermission in targetUserPermissions.ChannelsPermissions)
            {
                var sourceChannelPermissions = sourceUserPermissions.ChannelsPermissions.FirstOrDefault(x => x.ChannelId == targetChannelPermission.ChannelId);

                if (sourceChannelPermissions != null)
                {
                    CopyPermission(targetChannelPermission.AudioPermissions, sourceChannelPermissions.AudioPermissions);
                    CopyPermission(targetChannelPermission, sourceChannelPermissions);
                }
            }

            CopyPermission(targetUserPermissions.LogPermissions, sourceUserPermissions.LogPermissions);
            CopyPermission(targetUserPermissions.ServerPermissions, sourceUserPermissions.ServerPermissions);

            targetUserPermissions.UserAccessLevel = sourceUserPermissions.UserAccessLevel;

            await _server.ApplySettingsAsync(permissions, trace, suppressReconnection, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies each of the four flags only where the target allows setting it; for example, with
        /// CanSetSetup false, target.CanSetup keeps its value whatever the source holds.
        /// CanPlayArchive is guarded by CanSetReadArchive.
        /// </summary>
        private static void CopyPermission(SecurityPermissions target, SecurityPermissions source)
        {
            if (target.CanSetControl)
            {
                target.CanControl = source.CanControl;
            }

            if (target.CanSetSetup)
            {
                target.CanSetup = source.CanSetup;
            }

            if (target.CanSetReadArchive)
            {
                target.CanPlayArchive = source.CanPlayArchive;
            }

            if (target.CanSetConnect)
            {
                target.CanConnect = source.CanConnect;
            }
        }

        private void UsersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Added users are only subscribed; they enter _users once an IsEnabled change
                    // reports them enabled.
                    foreach (TelreRexUser user in args.NewItems)
                    {
                        SubscribeNotifications(user);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (TelreRexUser user in args.OldItems)
                    {
                        UnsubscribeNotifications(user);
                        // _users is filled only with UserDescriptor instances by this class, so
                        // the cast succeeds.
                        var removed = _users.FirstOrDefault(desc => ((UserDescriptor)desc).Id == user.ID);
                        if (removed != null)
                        {
                            _users.Remove(removed);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                    // A replace swaps subscriptions only; descriptors are left unchanged.
                    foreach (TelreRexUser user in args.OldItems)
                    {
                        UnsubscribeNotifications(user);
                    }

                    foreach (TelreRexUser user in args.NewItems)
                    {
                        SubscribeNotifications(user);
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Iterates a copy because disposing each token removes it from _subscriptions.
                    foreach (var token in _subscriptions.ToArray())
                    {
                        token.Dispose();
                    }

                    // Every user now in the server list is subscribed again; descriptors are not
                    // rebuilt.
                    foreach (var user in _server.Security.Users)
                    {
                        SubscribeNotifications(user);
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                default:
                    // A move changes no membership, so nothing is done.
                    return;
            }
        }

        private void SubscribeNotifications(TelreRexUser user)
        {
            // The first action runs on creation and subscribes at once; the second runs on
            // disposal and also drops the token from the list.
            _subscriptions.Add(new Catel.DisposableToken<TelreRexUser>(user, token => token.Instance.PropertyChanged += UserOnPropertyChanged, token =>
            {
                token.Instance.PropertyChanged -= UserOnPropertyChanged;
                _subscriptions.Remove(token);
            }));
        }

        private void UnsubscribeNotifications(TelreRexUser user)
        {
            // Finds the first token by user ID; nothing happens if the user has no token.
            var token = _subscriptions.FirstOrDefault(t => t.Instance.ID == user.ID);
            token?.Dispose();
        }

        private void UserOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only IsEnabled changes affect the list: enabling adds a new descriptor, and
            // disabling removes the one with the same ID.
            if (args.PropertyName == nameof(TelreRexUser.IsEnabled))
            {
                var user = (TelreRexUser)sender;

                if (user.IsEnabled)
                {
                    _users.Add(new UserDescriptor(user.ID, user.Login, _server));
                }
                else
                {
                    var item = _users.FirstOrDefault(desc => ((UserDescriptor)desc).Id == user.ID);
                    if (item != null)
                    {
                        _users.Remove(item);
                    }
                }
            }
        }

        private class UserDescriptor : IUserDescriptor
        {
            private readonly DirectConnectedServer _server;

            public UserDescriptor(Int32 id, String name, [NotNull] DirectConnectedServer server)
            {
                Id = id;
                Name = name ?? String.Empty;

                _server = server ?? throw new ArgumentNullException(nameof(server));
            }

            public Int32 Id { get; }

            public String Name { get; }

            /// <summary>
            /// True for the two built-in accounts only, matched by their exact names.
            /// </summary>
            public Boolean IsEmbeddedUser => Name == "root" || Name == "guest";

            public Boolean IsRoot => Name == "root";

            public IUserSettings GetUserSettings()
            {
                // Each call creates a new UserSettings with its own watcher, which the caller
                // should dispose.
                return new UserSettings(Id, _server);
            }

            public Task RemoveUserAsync(CancellationToken cancellationToken)
            {
                return _server.AdministrativeMethods.RemoveExistingUserAsync(Id, cancellationToken);
            }

            public void CloseAssociatedServers()
            {
                // Closes the server connection this descriptor was created with, which other
                // descriptors share.
                _server.Close();
            }

            protected Boolean Equals(UserDescriptor other)
            {
                // Two descriptors are equal when their servers are equal by Equals and their user
                // IDs match; the name is ignored.
                return Object.Equals(_server, other._server) && Id == other.Id;
            }

            public override Boolean Equals(Object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                if (obj.GetType() != GetType())
                {
                    return false;
                }

                return Equals((UserDescriptor)obj);
            }

            /// <summary>
            /// Combines the server hash and Id consistently with Equals; for example, a server hash
            /// of 1 and Id 5 give 397 ^ 5 = 392.
            /// </summary>
            public override Int32 GetHashCode() => ((_server != null ? _server.GetHashCode() : 0) * 397) ^ Id;
        }
    }
}
