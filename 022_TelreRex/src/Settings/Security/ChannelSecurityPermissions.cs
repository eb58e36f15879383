using JetBrains.Annotations;

namespace TelreRex.Settings.Security
{
    /// <summary>
    /// A user's rights on one channel's video and, in AudioPermissions, on its audio. A channel
    /// right is reachable only where the matching server right is granted and the user's level
    /// reaches the channel's access level.
    /// </summary>
    public class ChannelSecurityPermissions : SecurityPermissions
    {
        internal ChannelSecurityPermissions(int channelID, bool olderSupportVersion, [NotNull] ChannelAccessSettings accessSettings,
            [NotNull] TelreRexUser.DenyAccess deny, [NotNull] UserSecurityPermissionsSettings context) : base(accessSettings, context)
        {
            ChannelId = channelID;
            Init(!deny.Camera.IsRealtimeDenied(channelID, olderSupportVersion), !deny.Camera.IsWriteDenied(channelID, olderSupportVersion),
                !deny.Camera.IsPlayDenied(channelID, olderSupportVersion), !deny.Camera.IsPTZDenied(channelID, olderSupportVersion));
            AudioPermissions = new AudioSecurityPermissions(accessSettings.Audio, context, this,
                !deny.Sound.IsRealtimeDenied(channelID, olderSupportVersion), !deny.Sound.IsPlayDenied(channelID, olderSupportVersion));
            Update();
        }

        private ChannelSecurityPermissions([NotNull] ChannelSecurityPermissions original, [NotNull] ChannelAccessSettings accessSettings,
            [NotNull] UserSecurityPermissionsSettings context) : base(accessSettings, context)
        {
            ChannelId = original.ChannelId;
            Init(original.CanConnect, original.CanSetup, original.CanPlayArchive, original.CanControl);
            AudioPermissions = new AudioSecurityPermissions(accessSettings.Audio, context, this,
                original.AudioPermissions.CanConnect, original.AudioPermissions.CanPlayArchive);
            Update();
        }

        public int ChannelId { get; }

        public SecurityPermissions AudioPermissions { get; }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName is nameof(CanConnect) or nameof(CanPlayArchive))
                Update();
        }

        /// <summary>
        /// Recomputes what is reachable and editable from the user's level, the channel's levels
        /// and the user's server rights.
        /// </summary>
        internal void Update()
        {
            var server = Context.ServerPermissions;
            var level = Context.UserAccessLevel;
            IsConnectAccessible = server != null && server.CanConnect && level >= AccessLevels.Read;
            IsSetupAccessible = IsConnectAccessible && level >= AccessLevels.Write;
            IsReadArchiveAccessible = IsConnectAccessible && server.CanPlayArchive && level >= AccessLevels.Play;
            IsControlAccessible = IsReadArchiveAccessible && level >= AccessLevels.PTZ;
            CanSetConnect = IsConnectAccessible;
            CanSetSetup = IsSetupAccessible && CanConnect;
            CanSetReadArchive = IsReadArchiveAccessible && CanConnect;
            CanSetControl = IsControlAccessible && CanConnect && CanPlayArchive;
            ((AudioSecurityPermissions)AudioPermissions).Update();
        }

        public ChannelSecurityPermissions Clone([NotNull] ChannelAccessSettings accessSettings, [NotNull] UserSecurityPermissionsSettings context)
            => new(this, accessSettings, context);

        public override bool Equals(object obj)
            => obj is ChannelSecurityPermissions other && ChannelId == other.ChannelId && Equals((SecurityPermissions)other)
               && AudioPermissions.Equals(other.AudioPermissions);

        public override int GetHashCode() => ChannelId;

        /// <summary>
        /// Rights on a channel's audio: listening (connect) and playing it from the archive, each
        /// only where the same right on the channel's video is granted.
        /// </summary>
        private sealed class AudioSecurityPermissions : SecurityPermissions
        {
            private readonly ChannelSecurityPermissions _video;

            public AudioSecurityPermissions(AudioAccessSettings accessSettings, UserSecurityPermissionsSettings context,
                ChannelSecurityPermissions video, bool canConnect, bool canPlayArchive) : base(accessSettings, context)
            {
                _video = video;
                Init(canConnect, false, canPlayArchive, false);
            }

            internal void Update()
            {
                var level = Context.UserAccessLevel;
                IsConnectAccessible = _video.CanConnect && level >= AccessLevels.Read;
                IsReadArchiveAccessible = IsConnectAccessible && _video.CanPlayArchive && level >= AccessLevels.Play;
                CanSetConnect = IsConnectAccessible;
                CanSetReadArchive = IsReadArchiveAccessible && CanConnect;
            }

            protected override void OnPropertyChanged(string propertyName)
            {
                base.OnPropertyChanged(propertyName);
                if (propertyName == nameof(CanConnect))
                    Update();
            }
        }
    }
}
