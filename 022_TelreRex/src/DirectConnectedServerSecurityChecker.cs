/*
 * Decides what one named user may do on a directly connected server, using two checks from the
 * server's own security settings. The user's access level must reach the level a feature requires,
 * and the user's deny masks must not flag that feature. Every public Can method passes a required
 * level and a deny predicate to HaveAccessTo. HaveAccessTo reloads the user by name on each call,
 * so answers follow the server's current user list. Channel, audio and server actions first
 * require the matching connect right. The static helpers at the end test deny bits alone against
 * any deny record.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings.Security;

namespace TelreRex
{
    internal class DirectConnectedServerSecurityChecker : ISecurityChecker
    {
        /// <summary>
        /// Server whose settings and user list are consulted on every check; the user name is the
        /// key used to find the user in its security data.
        /// </summary>
        private readonly DirectConnectedServer _server;
        private readonly string _userName;

        public DirectConnectedServerSecurityChecker(
            [NotNull] DirectConnectedServer server, string userName)
        {
            _server = server ?? throw new ArgumentNullException(nameof(server));
            _userName = userName ?? throw new ArgumentNullException(nameof(userName));
        }

        /// <summary>
        /// Live viewing of a channel, and also the gate that the setup, archive and PTZ checks call
        /// first. The server's IsOldServer flag goes to the deny test along with the channel ID.
        /// </summary>
        public bool CanConnectChannel(TelreRexChannel channel)
        {
            var server = channel.Server;
            return HaveAccessTo(channel.Access.Read,
                deny => deny.Camera.IsRealtimeDenied(channel.ChannelID, server.IsOldServer));
        }

        public bool CanControlCamera(TelreRexChannel channel)
        {
            if (!CanConnectChannel(channel))
            {
                return false;
            }
            
            var accessLevelBySettings = channel.Access.PTZ;
            var accessLevelByDriver = channel.Ptz.Access;
            // Takes whichever of the settings level and the driver level is higher, so the
            // stricter requirement wins: if the driver requires a higher level than the settings
            // do, the user needs the driver's level.
            var ptzAccessLevel = accessLevelByDriver > accessLevelBySettings ? accessLevelByDriver : accessLevelBySettings;
            var server = channel.Server;
            return HaveAccessTo(ptzAccessLevel,
                deny => deny.Camera.IsPTZDenied(channel.ChannelID, server.IsOldServer));
        }

        public bool CanPlayChannelArchive(TelreRexChannel channel)
        {
            if (!CanConnectChannel(channel))
            {
                return false;
            }
            
            var server = channel.Server;
            return HaveAccessTo(channel.Access.Play,
                deny => deny.Camera.IsPlayDenied(channel.ChannelID, server.IsOldServer));
        }

        public bool CanSetupChannel(TelreRexChannel channel)
        {
            if (!CanConnectChannel(channel))
            {
                return false;
            }
            
            var server = channel.Server;
            return HaveAccessTo(channel.Access.Write,
                deny => deny.Camera.IsWriteDenied(channel.ChannelID, server.IsOldServer));
        }

        /// <summary>
        /// Audio checks use the Sound deny section rather than Camera, keyed by the audio input's
        /// channel ID.
        /// </summary>
        public bool CanConnectAudio(AudioInputProperties audio)
        {
            var server = audio.Server;
            return HaveAccessTo(audio.Access.Read,
                deny => deny.Sound.IsRealtimeDenied(audio.ChannelID, server.IsOldServer));
        }

        public bool CanPlayAudioArchive(AudioInputProperties audio)
        {
            if (!CanConnectAudio(audio))
            {
                return false;
            }
            
            var server = audio.Server;
            return HaveAccessTo(audio.Access.Play,
                deny => deny.Sound.IsPlayDenied(audio.ChannelID, server.IsOldServer));
        }

        /// <summary>
        /// Server-wide rights test the Server bit in the Misc deny masks rather than a per-channel
        /// deny entry.
        /// </summary>
        public bool CanConnectServer()
        {
            return HaveAccessTo(_server.Settings.Access.Read,
                deny => (deny.Misc.Read & DenyMiscFlags.Server) != 0);
        }

        public bool CanSetupServer()
        {
            if (!CanConnectServer())
            {
                return false;
            }
            
            return HaveAccessTo(_server.Settings.Access.Write,
                deny => (deny.Misc.Write & DenyMiscFlags.Server) != 0);
        }

        public bool CanPlayServerArchive()
        {
            if (!CanConnectServer())
            {
                return false;
            }
            
            return HaveAccessTo(_server.Settings.Access.Play,
                deny => (deny.Misc.Play & DenyMiscFlags.Server) != 0);
        }

        public bool CanControlServer()
        {
            if (!CanConnectServer())
            {
                return false;
            }
            
            return HaveAccessTo(_server.Settings.Access.PTZ,
                deny => (deny.Misc.PTZ & DenyMiscFlags.Server) != 0);
        }

        /// <summary>
        /// Combines the server's Write access level with the Log bit of the Read deny mask, and has
        /// no connect prerequisite.
        /// </summary>
        public bool CanReadLog()
        {
            return HaveAccessTo(_server.Settings.Access.Write,
                deny => (deny.Misc.Read & DenyMiscFlags.Log) != 0);
        }

        public bool CanPlayLogArchive()
        {
            // Log archive playback needs both server archive playback and log reading to pass
            // before its own Play level and Log deny bit are checked.
            if (!CanPlayServerArchive() || !CanReadLog())
            {
                return false;
            }
            
            return HaveAccessTo(_server.Settings.Access.Play,
                deny => (deny.Misc.Play & DenyMiscFlags.Log) != 0);
        }

        /// <summary>
        /// An unknown user name yields false for every feature. A set deny bit overrides the level
        /// comparison, so a user whose level is high enough is still refused when getDeny returns
        /// true.
        /// </summary>
        private bool HaveAccessTo(AccessLevel featureAccessLevel, Func<TelreRexUser.DenyAccess, bool> getDeny)
        {
            var user = _server.Security.GetUserByName(_userName);
            if (user == null)
            {
                return false;
            }

            var userAccessLevel = user.AccessLevel;
            // Granted when the feature's required level does not exceed the user's level.
            var featureAccessLevelGranted = featureAccessLevel <= userAccessLevel;
            var isOnDenyList = getDeny(user.Deny);
            if (isOnDenyList)
            {
                return false;
            }
            
            return featureAccessLevelGranted;
        }

        #region Permissions

        /// <summary>
        /// Static counterparts of the deny tests that work on any IDenyAccess record without a
        /// checker instance; they look only at deny bits, never at access levels.
        /// </summary>
        public static bool IsServerConnectDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            return (userDeny.Misc.Read & DenyMiscFlags.Server) != 0;
        }

        public static bool IsServerSetupDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            return (userDeny.Misc.Write & DenyMiscFlags.Server) != 0;
        }

        public static bool IsServerPlayArchiveDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            return (userDeny.Misc.Play & DenyMiscFlags.Server) != 0;
        }

        public static bool IsServerControlDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            return (userDeny.Misc.PTZ & DenyMiscFlags.Server) != 0;
        }

        public static bool IsServerLogConnectDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            // Log connect counts as denied when the Log bit is set in either the Read or the Write
            // mask.
            return ((userDeny.Misc.Read | userDeny.Misc.Write) & DenyMiscFlags.Log) != 0;
        }

        public static bool IsServerLogPlayArchiveDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            // Log archive playback counts as denied when the Log bit is set in either the Write or
            // the Play mask.
            return ((userDeny.Misc.Write | userDeny.Misc.Play) & DenyMiscFlags.Log) != 0;
        }

        /// <summary>
        /// Device rights follow the same pattern, using the Devices bit in each mask.
        /// </summary>
        public static bool IsDevicesConnectDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            return (userDeny.Misc.Read & DenyMiscFlags.Devices) != 0;
        }

        public static bool IsDevicesSetupDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            return (userDeny.Misc.Write & DenyMiscFlags.Devices) != 0;
        }

        public static bool IsDevicesPlayArchiveDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            return (userDeny.Misc.Play & DenyMiscFlags.Devices) != 0;
        }

        public static bool IsDevicesControlDeniedFor(TelreRexUser.IDenyAccess userDeny)
        {
            return (userDeny.Misc.PTZ & DenyMiscFlags.Devices) != 0;
        }

        #endregion
    }
}
