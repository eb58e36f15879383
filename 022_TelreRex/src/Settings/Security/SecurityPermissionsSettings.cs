using JetBrains.Annotations;

namespace TelreRex.Settings.Security
{
    /// <summary>
    /// The server's security settings, edited in one piece: the access levels of the server and of
    /// each channel with its audio, and every user's level and rights. Applying writes the levels
    /// and deny masks that differ from the server's.
    /// </summary>
    public sealed class SecurityPermissionsSettings : SettingsSnapshot<SecurityPermissionsSettings, DirectConnectedServer>
    {
        public SecurityPermissionsSettings([NotNull] DirectConnectedServer server)
        {
            ServerAccessSettings = new ServerAccessSettings(server.Settings.Access);
            ChannelAccessSettings = server.Channels
                .Select(channel => new ChannelAccessSettings(channel.ChannelID, channel.Access, server.Audio[channel.ChannelID].Access))
                .ToArray();
            UserPermissions = server.Security.Users
                .Select(user => new UserSecurityPermissionsSettings(this, server, user))
                .ToArray();
        }

        private SecurityPermissionsSettings(SecurityPermissionsSettings original)
        {
            ServerAccessSettings = original.ServerAccessSettings.Clone();
            ChannelAccessSettings = original.ChannelAccessSettings.Select(access => access.Clone()).ToArray();
            UserPermissions = original.UserPermissions
                .Select(user => user.Clone(this, ServerAccessSettings, ChannelAccessSettings))
                .ToArray();
        }

        [NotNull]
        public ServerAccessSettings ServerAccessSettings { get; }

        [NotNull]
        public IReadOnlyList<ChannelAccessSettings> ChannelAccessSettings { get; }

        [NotNull]
        public IReadOnlyList<UserSecurityPermissionsSettings> UserPermissions { get; }

        public SecurityPermissionsSettings Clone() => new(this);

        internal override Task<SecurityPermissionsSettings> ApplyAsync(DirectConnectedServer server, CancellationToken cancellationToken)
        {
            var applied = Clone();
            void SetValue(TelreRexServer target, string key, int value) => base.SetValue(target, key, value);
            new SetAccessLevelsHelper(server, SetValue).ApplyServerAccess(applied.ServerAccessSettings);
            foreach (var user in applied.UserPermissions)
                user.Apply(server, SetValue);
            return Task.FromResult(applied);
        }

        public override bool Equals(object obj)
            => obj is SecurityPermissionsSettings other && ServerAccessSettings.Equals(other.ServerAccessSettings)
               && ChannelAccessSettings.SequenceEqual(other.ChannelAccessSettings) && UserPermissions.SequenceEqual(other.UserPermissions);

        public override int GetHashCode() => UserPermissions.Count;
    }
}
