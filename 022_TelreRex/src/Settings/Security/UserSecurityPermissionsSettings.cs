/*
 * Holds one user's editable permissions for a server: a default access level, server permissions,
 * log permissions and one permission object per channel. It is built from the server's user record
 * or cloned with new access settings. In both cases the log object is created after, and from, the
 * server permissions. Changes to server permissions, to server access levels or to UserAccessLevel
 * are pushed down to the log and channel objects through event handlers. Apply writes the whole
 * set to a server through SetPermissionsHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;

using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;
using TelreRex.Utils;
using AccessLevel = TelreRex.Enterprise.Domain.Shared.Security.AccessLevel;

namespace TelreRex.Settings.Security
{
    /// <summary>
    ///   Класс, управляющий настройкой прав доступа к серверу для заданного пользователя.
    /// </summary>
    public class UserSecurityPermissionsSettings : NotifyObject
    {
        #region Конструкторы

        public string UserName { get; }

        public int UserID { get; }

        public bool IsRoot { get; }

        internal UserSecurityPermissionsSettings([NotNull] SecurityPermissionsSettings parent, [NotNull] TelreRexServer server, [NotNull] TelreRexUser user)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            if (user == null)
                throw new ArgumentNullException("user");

            UserName = user.Login;
            UserID = user.ID;
            // Root is recognized only by the exact, case-sensitive login root.
            IsRoot = UserName == "root";

            _userAccessLevel = user.AccessLevel;

            ServerPermissions = new ServerSecurityPermissions(parent.ServerAccessSettings, user.Deny, this);
            LogPermissions = new ServerLogSecurityPermissions(user.Deny, ServerPermissions, this);

            // ProtocolVersion 0 is passed to every channel object as the older-protocol flag.
            bool olderSupportVersion = server.ProtocolVersion == 0;
            // The array is sized by the server's channel count, while slots are filled for indices
            // below parent.ChannelAccessSettings.Count; each index doubles as the channel id.
            ChannelSecurityPermissions[] channelsPermissions = new ChannelSecurityPermissions[server.Channels.Count];
            for (int channelID = 0; channelID < parent.ChannelAccessSettings.Count; ++channelID)
            {
                ChannelAccessSettings channelAccessSettings = parent.ChannelAccessSettings[channelID];

                channelsPermissions[channelID] = new ChannelSecurityPermissions(channelID, olderSupportVersion, channelAccessSettings, user.Deny, this);
            }
            ChannelsPermissions = channelsPermissions;


            // Handlers are attached only after every child exists, because they call into
            // LogPermissions and ChannelsPermissions.
            ServerPermissions.PropertyChanged += ServerPermissionsOnPropertyChanged;
            ServerPermissions.AccessLevels.PropertyChanged += ServerAccessLevelsOnPropertyChanged;
        }

        /// <summary>
        /// Used by Clone: each factory receives the new instance, plus the server permissions where
        /// needed, so children are created with their owner before the constructor finishes.
        /// </summary>
        private UserSecurityPermissionsSettings(
            string userName, int userId, AccessLevel userAccessLevel,
            [NotNull] Func<UserSecurityPermissionsSettings, ServerSecurityPermissions> createServerPermissions,
            [NotNull] Func<UserSecurityPermissionsSettings, ServerSecurityPermissions, ServerLogSecurityPermissions> createLogPermissions,
            [NotNull] Func<UserSecurityPermissionsSettings, ServerSecurityPermissions, IReadOnlyCollection<ChannelSecurityPermissions>> createChannelsPermissions)
        {
            _userAccessLevel = userAccessLevel;
            UserName = userName;
            UserID = userId;
            IsRoot = UserName == "root";
            ServerPermissions = createServerPermissions(this);
            LogPermissions = createLogPermissions(this, ServerPermissions);
            ChannelsPermissions = createChannelsPermissions(this, ServerPermissions);

            ServerPermissions.PropertyChanged += ServerPermissionsOnPropertyChanged;
            ServerPermissions.AccessLevels.PropertyChanged += ServerAccessLevelsOnPropertyChanged;
        }

        #endregion

        /// <summary>
        ///   Уровень доступа пользователя по умолчанию.
        /// </summary>
        [PublicAPI]
        public AccessLevel UserAccessLevel
        {
            get { return _userAccessLevel; }
            set
            {
                // The OnPropertyChanged override reacts to this property name by recomputing the
                // dependent permissions.
                SetProperty(ref _userAccessLevel, value, "UserAccessLevel");
            }
        }

        /// <summary>
        ///   Права доступа пользователя к серверу.
        /// </summary>
        [PublicAPI]
        public ServerSecurityPermissions ServerPermissions { get; }

        /// <summary>
        ///   Права доступа пользователя к журналу регистрации.
        /// </summary>
        [PublicAPI]
        public ServerLogSecurityPermissions LogPermissions { get; }

        /// <summary>
        ///  Права доступа пользователя к камерам.
        /// </summary>
        [PublicAPI]
        public IReadOnlyCollection<ChannelSecurityPermissions> ChannelsPermissions { get; }

        /// <summary>
        /// Looks the user up by UserID; the returned list index, not the ID, fills the user keys.
        /// Throws UserNotFoundException if the server no longer lists the user.
        /// </summary>
        internal void Apply(DirectConnectedServer server, Action<TelreRexServer, string, int> setValue)
        {
            if (!server.Security.Users.TryGetUserById(UserID, out TelreRexUser user, out int index))
                throw new UserNotFoundException(UserName, UserID);

            var helper = new SetPermissionsHelper(server, user, index, setValue);
            helper.ApplyUserAccessLevel(UserAccessLevel);

            // One accumulator seeded from the user's current deny values is shared by the server
            // and log steps. The server step runs first, so log flag checks see server bits
            // already changed in this pass.
            var accumulator = new DenyAccessAccumulator(user.Deny);
            helper.Apply(ServerPermissions, ref accumulator);
            helper.Apply(LogPermissions, ref accumulator);
            helper.Apply(ChannelsPermissions);
        }

        #region Реализации методов Object

        /// <summary>
        /// Channel permissions must match element by element in order.
        /// </summary>
        protected bool Equals(UserSecurityPermissionsSettings other)
        {
            return UserAccessLevel.Equals(other.UserAccessLevel) && ServerPermissions.Equals(other.ServerPermissions) && LogPermissions.Equals(other.LogPermissions) && ChannelsPermissions.SequenceEqual(other.ChannelsPermissions);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((UserSecurityPermissionsSettings)obj);
        }

        /// <summary>
        /// Combines member hashes with multiplier 397 in unchecked arithmetic, so overflow wraps
        /// instead of throwing; a null member counts as 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = _userAccessLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ (ServerPermissions != null ? ServerPermissions.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (LogPermissions != null ? LogPermissions.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ChannelsPermissions != null ? ChannelsPermissions.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Base notification runs first; a UserAccessLevel change then recomputes dependents, as a
        /// server access level change does.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "UserAccessLevel")
                OnAccessLevelsChanged();
        }

        #endregion

        #region Методы

        #region Управление доступом к серверу

        /// <summary>
        /// CanConnect and CanPlayArchive affect log and channel permissions, CanSetup affects only
        /// the log, and other property names are ignored.
        /// </summary>
        private void ServerPermissionsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "CanConnect":
                case "CanPlayArchive":
                    OnServerPermissionsChanged();
                    break;

                case "CanSetup":
                    LogPermissions.Update(ServerPermissions);
                    break;
            }
        }

        private void ServerAccessLevelsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnAccessLevelsChanged();
        }

        /// <summary>
        /// Server permissions are recomputed before their state is pushed to the log and channels,
        /// so the children see the updated values.
        /// </summary>
        private void OnAccessLevelsChanged()
        {
            ServerPermissions.Update();
            OnServerPermissionsChanged();
        }

        #endregion

        #region Нотификация об изменениях

        private void OnServerPermissionsChanged()
        {
            LogPermissions.Update(ServerPermissions);

            foreach (ChannelSecurityPermissions channelPermissions in ChannelsPermissions)
                channelPermissions.Update();
        }

        #endregion

        /// <summary>
        /// Inside the lambdas, ServerPermissions, LogPermissions and ChannelsPermissions still
        /// refer to this source object, while _this is the new copy. channelsAccesses is indexed by
        /// each channel's ChannelId, so it must cover every id present.
        /// </summary>
        public UserSecurityPermissionsSettings Clone([NotNull] SecurityPermissionsSettings parent, ServerAccessSettings serverAccessSettings, IReadOnlyList<ChannelAccessSettings> channelsAccesses)
        {
            return new UserSecurityPermissionsSettings(
                UserName, UserID, _userAccessLevel,
                _this => ServerPermissions.Clone(serverAccessSettings, _this),
                (_this, serverPermissions) => LogPermissions.Clone(serverPermissions, _this),
                (_this, serverPermissions)
                    => ChannelsPermissions
                       .Select(cam => cam.Clone(channelsAccesses[cam.ChannelId], _this))
                       .ToArray());
        }

        #endregion

        #region Данные

        /// <summary>
        /// Backing field for UserAccessLevel; the constructors assign it directly, without raising
        /// change notification.
        /// </summary>
        private AccessLevel _userAccessLevel;

        #endregion
    }
}
