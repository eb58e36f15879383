/*
 * Answers permission questions from a permissions snapshot built elsewhere, instead of evaluating
 * users and deny lists itself. Server and log rights are read straight from the snapshot. Channel
 * and audio rights use the entry at the channel's ID in the snapshot's channel list, and any ID
 * outside that list means no access. Update replaces the snapshot, so later calls see the new
 * rights while answers already given are not revisited.
 */
using System.Collections.Generic;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex
{
    internal class EnterpriseApprovedServerSecurityChecker : ISecurityChecker
    {
        /// <summary>
        /// Not readonly because Update swaps it.
        /// </summary>
        private IServerPermissions _serverPermissions;

        public EnterpriseApprovedServerSecurityChecker(IServerPermissions serverPermissions)
        {
            _serverPermissions = serverPermissions;
        }

        public void Update(IServerPermissions serverPermissions)
        {
            _serverPermissions = serverPermissions;
        }

        public bool CanConnectServer() => _serverPermissions.Server.CanConnect;

        public bool CanSetupServer() => _serverPermissions.Server.CanSetup;

        public bool CanPlayServerArchive() => _serverPermissions.Server.CanPlayArchive;

        public bool CanControlServer() => _serverPermissions.Server.CanControl;

        public bool CanReadLog() => _serverPermissions.Log.CanConnect;

        public bool CanPlayLogArchive() => _serverPermissions.Log.CanPlayArchive;

        /// <summary>
        /// The channel ID serves as the index into the Channels list.
        /// </summary>
        public bool CanConnectChannel(TelreRexChannel channel)
        {
            return TryGetChannelPermissions(channel.ChannelID, out var permissions) && permissions.CanConnect;
        }

        public bool CanSetupChannel(TelreRexChannel channel)
        {
            return TryGetChannelPermissions(channel.ChannelID, out var permissions) && permissions.CanSetup;
        }

        public bool CanPlayChannelArchive(TelreRexChannel channel)
        {
            return TryGetChannelPermissions(channel.ChannelID, out var permissions) && permissions.CanPlayArchive;
        }

        public bool CanControlCamera(TelreRexChannel channel)
        {
            return TryGetChannelPermissions(channel.ChannelID, out var permissions) && permissions.CanControl;
        }

        public bool CanConnectAudio(AudioInputProperties audio)
        {
            return TryGetAudioPermissions(audio.ChannelID, out var permissions) && permissions.CanConnect;
        }

        public bool CanPlayAudioArchive(AudioInputProperties audio)
        {
            return TryGetAudioPermissions(audio.ChannelID, out var permissions) && permissions.CanPlayArchive;
        }

        private bool TryGetChannelPermissions(int index, out IChannelPermissions permissions)
        {
            IReadOnlyList<IChannelPermissions> channels = _serverPermissions.Channels;
            // Negative or too-large IDs fail the lookup instead of throwing. For example, with
            // three entries IDs 0 to 2 succeed and ID 3 returns false.
            if (index >= 0 && index < channels.Count)
            {
                permissions = channels[index];
                return true;
            }

            permissions = null;
            return false;
        }

        private bool TryGetAudioPermissions(int index, out IPermissions permissions)
        {
            // Audio rights come from the channel entry at the same index; a missing channel or a
            // null AudioPermissions both give false.
            permissions = TryGetChannelPermissions(index, out var channelPermissions)
                ? channelPermissions.AudioPermissions
                : null;
            return permissions is not null;
        }
    }
}
