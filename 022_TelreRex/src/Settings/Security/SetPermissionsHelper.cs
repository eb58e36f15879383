/*
 * Turns one user's desired permissions into key/value writes on a server, sending only values that
 * differ from the user's current state. Each write goes through the caller-supplied setter, with a
 * key whose user placeholder holds the user's list index. Server and log permissions are flag bits
 * in the user's misc deny values, tracked in a shared DenyAccessAccumulator so later checks see
 * earlier changes. Camera and sound permissions are per-channel bit masks that are read from the
 * user's deny settings and edited per channel. Each mask is then compared with a snapshot and
 * written either as one value or as 32-bit chunks, depending on ProtocolVersion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;
using TelreRex.Utils;
using AccessLevel = TelreRex.Enterprise.Domain.Shared.Security.AccessLevel;

namespace TelreRex.Settings.Security
{
    /// <summary>
    ///   Служебный класс для задания настроек прав доступа.
    /// </summary>
    internal class SetPermissionsHelper
    {
        #region Конструкторы

        /// <summary>
        /// userIndex fills the {0} placeholder of every user key; _user is the baseline that
        /// ApplyUserAccessLevel and the mask readers compare against.
        /// </summary>
        public SetPermissionsHelper(DirectConnectedServer server, TelreRexUser user, int userIndex, Action<TelreRexServer, string, int> setValue)
        {
            _server = server;
            _user = user;
            _userIndex = userIndex;
            _setValue = setValue;
        }

        #endregion

        /// <summary>
        /// Only a change from the user's current level is written, e.g. key
        /// security.user.[3].accesslevel for index 3.
        /// </summary>
        public void ApplyUserAccessLevel(AccessLevel accessLevel)
        {
            if (accessLevel != _user.AccessLevel)
                SetValueForUser("security.user.[{0}].accesslevel", accessLevel.ToServerValue());
        }
        /// <summary>
        ///   Задать серверу права пользователя, кроме прав на камеры.
        /// </summary>
        /// <param name="serverPermissions">
        ///   Желаемые права.
        /// </param>
        /// <param name="actualDeny">
        ///   Инкапсулированное состояние для отложенных изменений.
        /// </param>
        public void Apply([NotNull] ServerSecurityPermissions serverPermissions, ref DenyAccessAccumulator actualDeny)
        {
            // если новая настройка обращения к серверу отличается от существующей...
            if (serverPermissions.CanConnect != !DirectConnectedServerSecurityChecker.IsServerConnectDeniedFor(actualDeny))
                SetValueForUser("security.user.[{0}].deny.misc.read", actualDeny.Misc.Read = SetFlag(actualDeny.Misc.Read, ServerAccessFlag, !serverPermissions.CanConnect));

            // если новая настройка настройки сервера отличается от существующей...
            if (serverPermissions.CanSetup != !DirectConnectedServerSecurityChecker.IsServerSetupDeniedFor(actualDeny))
                SetValueForUser("security.user.[{0}].deny.misc.write", actualDeny.Misc.Write = SetFlag(actualDeny.Misc.Write, ServerAccessFlag, !serverPermissions.CanSetup));

            // если новая настройка архивного режима отличается от существующей...
            if (serverPermissions.CanPlayArchive != !DirectConnectedServerSecurityChecker.IsServerPlayArchiveDeniedFor(actualDeny))
                SetValueForUser("security.user.[{0}].deny.misc.play", actualDeny.Misc.Play = SetFlag(actualDeny.Misc.Play, ServerAccessFlag, !serverPermissions.CanPlayArchive));

            // если новая настройка PTZ-управления отличается от существующей...
            if (serverPermissions.CanControl != !DirectConnectedServerSecurityChecker.IsServerControlDeniedFor(actualDeny))
                SetValueForUser("security.user.[{0}].deny.misc.ptz", actualDeny.Misc.PTZ = SetFlag(actualDeny.Misc.PTZ, ServerAccessFlag, !serverPermissions.CanControl));
        }

        /// <summary>
        ///   Задать серверу права пользователя на журнал регистрации.
        /// </summary>
        /// <param name="logPermissions">
        ///   Желаемые права.
        /// </param>
        /// <param name="actualDeny">
        ///   Инкапсулированное состояние для отложенных изменений.
        /// </param>
        public void Apply([NotNull] ServerLogSecurityPermissions logPermissions, ref DenyAccessAccumulator actualDeny)
        {
            // если новая настройка обращения к журналу регистрации отличается от существующей...
            if (logPermissions.CanConnect != !DirectConnectedServerSecurityChecker.IsServerLogConnectDeniedFor(actualDeny))
            {
                // The accumulator's Misc values already hold any server-flag bits changed by the
                // server Apply earlier in the same pass, so the bits combine: Read 16 (server
                // connect denied) becomes 16 | 8 = 24 when log connect is denied too. The
                // assignment stores the new value, and that same value is sent.
                SetValueForUser("security.user.[{0}].deny.misc.read", actualDeny.Misc.Read = SetFlag(actualDeny.Misc.Read, ServerLogAccessFlag, !logPermissions.CanConnect));
                // Log connect sets or clears the log flag in Write as well, independently of
                // Read's other bits, so a Write of 16 (setup denied) also becomes 24.
                SetValueForUser("security.user.[{0}].deny.misc.write", actualDeny.Misc.Write = SetFlag(actualDeny.Misc.Write, ServerLogAccessFlag, !logPermissions.CanConnect));
            }

            // если новая настройка доступа к журналу архивного режима отличается от существующей...
            if (logPermissions.CanPlayArchive != !DirectConnectedServerSecurityChecker.IsServerLogPlayArchiveDeniedFor(actualDeny))
                SetValueForUser("security.user.[{0}].deny.misc.play", actualDeny.Misc.Play = SetFlag(actualDeny.Misc.Play, ServerLogAccessFlag, !logPermissions.CanPlayArchive));
        }
        /// <summary>
        ///   Задать серверу права пользователя на камеры.
        /// </summary>
        /// <param name="channelsPermissions">
        ///   Желаемые права.
        /// </param>
        public void Apply([NotNull] IReadOnlyCollection<ChannelSecurityPermissions> channelsPermissions)
        {
            // The same collection drives both steps; video masks and levels are written before
            // audio ones.
            ApplyVideo(channelsPermissions);
            ApplyAudio(channelsPermissions);
        }

        /// <summary>
        /// Snapshots each video deny mask with the BitArray copy constructor before editing, so
        /// SetDenyMask can compare the edited mask with the original and send only changed values.
        /// </summary>
        private void ApplyVideo([NotNull] IReadOnlyCollection<ChannelSecurityPermissions> channelsPermissions)
        {
            GetVideoMasks(out BitArray readDeny, out BitArray setupDeny, out BitArray playDeny, out BitArray controlDeny);
            var oldReadDeny = new BitArray(readDeny);
            var oldSetupDeny = new BitArray(setupDeny);
            var oldPlayDeny = new BitArray(playDeny);
            var oldControlDeny = new BitArray(controlDeny);

            // обновить битовые маски с описанием прав на камеры
            foreach (ChannelSecurityPermissions channel in channelsPermissions)
            {
                // The channel id is the bit index in each mask, so channel 3 is bit 3; the
                // BitArray indexer throws ArgumentOutOfRangeException for an id at or past the
                // mask's Length. A channel absent from the collection keeps its current bits.
                int channelId = channel.ChannelId;

                // Each deny bit is the negation of the permission: CanConnect true clears bit
                // channelId, false sets it.
                readDeny[channelId] = !channel.CanConnect;
                setupDeny[channelId] = !channel.CanSetup;
                playDeny[channelId] = !channel.CanPlayArchive;
                controlDeny[channelId] = !channel.CanControl;

                // Levels are compared with the server's settings for the same channel id and
                // written right away, before any of the masks below.
                TelreRexChannel channelSettings = _server.Channels[channelId];
                SetVideoAccessLevels(channelId, channelSettings.Access, channelSettings.Ptz.Access, channel.AccessLevels);
            }

            // Masks are written in the order read, write, play, ptz, each only where it differs
            // from its snapshot.
            SetDenyMask(DenyCameraReadKeyFormat, DenyCameraReadChunkKeyFormat, readDeny, oldReadDeny);
            SetDenyMask(DenyCameraWriteKeyFormat, DenyCameraWriteChunkKeyFormat, setupDeny, oldSetupDeny);
            SetDenyMask(DenyCameraPlayKeyFormat, DenyCameraPlayChunkKeyFormat, playDeny, oldPlayDeny);
            SetDenyMask(DenyCameraPtzKeyFormat, DenyCameraPtzChunkKeyFormat, controlDeny, oldControlDeny);
        }

        /// <summary>
        /// Keys follow {0}.[{1}].access.x, e.g. channel 2 read gives video.input.[2].access.read;
        /// each level is written only when it differs from the channel's current Access.
        /// </summary>
        private void SetVideoAccessLevels(int channel, TelreRexAccess actualLevels, AccessLevel ptzAccess, ITelreRexAccessSettings accessLevels)
        {
            if (accessLevels.Read != actualLevels.Read)
                _setValue.Invoke(_server, string.Format("{0}.[{1}].access.read", "video.input", channel), accessLevels.Read.ToServerValue());

            if (accessLevels.Write != actualLevels.Write)
                _setValue.Invoke(_server, string.Format("{0}.[{1}].access.write", "video.input", channel), accessLevels.Write.ToServerValue());

            if (accessLevels.Play != actualLevels.Play)
                _setValue.Invoke(_server, string.Format("{0}.[{1}].access.play", "video.input", channel), accessLevels.Play.ToServerValue());

            // redundant s/t (PTZ s/t)
            if (ptzAccess != AccessLevel.ZeroLevel)
                _server.SendRequest(new UnsetCommand(string.Format("{0}.[{1}].ptz.access", "video.input", channel)));

            // The unset request above goes directly through SendRequest rather than the setter. It
            // is sent whenever the channel's separate ptz.access level is not ZeroLevel, whatever
            // the outcome of this comparison.
            if (accessLevels.PTZ != actualLevels.PTZ)
                _setValue.Invoke(_server, string.Format("{0}.[{1}].access.ptz", "video.input", channel), accessLevels.PTZ.ToServerValue());
        }

        /// <summary>
        /// Follows the ApplyVideo pattern for sound masks, but takes only read and play bits and
        /// levels, from each channel's AudioPermissions.
        /// </summary>
        private void ApplyAudio([NotNull] IReadOnlyCollection<ChannelSecurityPermissions> channelsPermissions)
        {
            GetAudioMasks(out BitArray readDeny, out BitArray setupDeny, out BitArray playDeny);
            var oldReadDeny = new BitArray(readDeny);

            // Audio setup rights are not edited here: the setup mask stays equal to its old copy, so
            // nothing is sent for it.
            var oldSetupDeny = new BitArray(setupDeny);
            var oldPlayDeny = new BitArray(playDeny);

            // обновить битовые маски с описанием прав на камеры
            foreach (ChannelSecurityPermissions channel in channelsPermissions)
            {
                // The same ChannelId indexes the sound masks and the server's Audio collection.
                int channelId = channel.ChannelId;
                var audioPermissions = channel.AudioPermissions;

                readDeny[channelId] = !audioPermissions.CanConnect;
                playDeny[channelId] = !audioPermissions.CanPlayArchive;

                AudioInputProperties channelSettings = _server.Audio[channelId];
                SetAudioAccessLevels(channelId, channelSettings.Access, audioPermissions.AccessLevels);
            }

            SetDenyMask(DenyAudioReadKeyFormat, DenyAudioReadChunkKeyFormat, readDeny, oldReadDeny);
            SetDenyMask(DenyAudioPlayKeyFormat, DenyAudioPlayChunkKeyFormat, playDeny, oldPlayDeny);
            SetDenyMask(DenyAudioWriteKeyFormat, DenyAudioWriteChunkKeyFormat, setupDeny, oldSetupDeny);
        }

        /// <summary>
        /// Audio has only read and play levels; keys look like audio.input.[1].access.play.
        /// </summary>
        private void SetAudioAccessLevels(int channel, TelreRexAccess actualLevels, ITelreRexAccessSettings accessLevels)
        {
            if (accessLevels.Read != actualLevels.Read)
                _setValue.Invoke(_server, string.Format("{0}.[{1}].access.read", "audio.input", channel), accessLevels.Read.ToServerValue());

            if (accessLevels.Play != actualLevels.Play)
                _setValue.Invoke(_server, string.Format("{0}.[{1}].access.play", "audio.input", channel), accessLevels.Play.ToServerValue());
        }

        /// <summary>
        /// ProtocolVersion 0 stores each mask as a single value under key; any other version stores
        /// it as four chunks under chunkKey.
        /// </summary>
        private void SetDenyMask(string key, string chunkKey, BitArray mask, BitArray oldMask)
        {
            if (_server.ProtocolVersion == 0)
                SetDenyMaskVer1(key, mask, oldMask);
            else
                SetDenyMaskVer2(chunkKey, mask, oldMask);
        }

        /// <summary>
        /// Packs the mask into one int and sends it only if it differs from the packed snapshot;
        /// e.g. for user index 5, old 0 and bit 2 newly set send 4 under
        /// security.user.[5].deny.camera.read.
        /// </summary>
        private void SetDenyMaskVer1(string key, BitArray mask, BitArray oldMask)
        {
            // BitArray.CopyTo throws unless the array can hold every bit, so this path needs a
            // mask of at most 32 bits.
            var toCopy = new int[1];
            mask.CopyTo(toCopy, 0);
            var oldToCopy = new int[1];
            oldMask.CopyTo(oldToCopy, 0);

            if (toCopy[0] != oldToCopy[0])
                _setValue.Invoke(_server, string.Format(key, _userIndex), toCopy[0]);
        }

        /// <summary>
        /// CopyTo packs 32 bits per int, so chunk 0 holds channels 0–31 and chunk 1 holds 32–63.
        /// Example: denying only channel 35 changes chunk 1 from 0 to 8, which is sent under
        /// security.user.[i].deny.camera.[1].read.
        /// </summary>
        private void SetDenyMaskVer2(string chunkKey, BitArray mask, BitArray oldMask)
        {
            var toCopy = new int[4];
            mask.CopyTo(toCopy, 0);

            var oldToCopy = new int[4];
            var oldClone = new BitArray(oldMask);
            oldClone.CopyTo(oldToCopy, 0);

            // Each of the four chunks is compared on its own; unchanged chunks send nothing.
            for (int chunk = 0; chunk < toCopy.Length; chunk++)
            {
                if (toCopy[chunk] != oldToCopy[chunk])
                    _setValue.Invoke(_server, string.Format(chunkKey, _userIndex, chunk), toCopy[chunk]);
            }
        }

        /// <summary>
        /// Picks the mask layout with the same ProtocolVersion test as SetDenyMask, so the bit
        /// positions read here are the ones written there.
        /// </summary>
        private void GetVideoMasks(out BitArray readDeny, out BitArray setupDeny, out BitArray playDeny, out BitArray controlDeny)
        {
            if (_server.ProtocolVersion == 0)
                GetVideoMasksVer1(out readDeny, out setupDeny, out playDeny, out controlDeny);
            else
                GetVideoMasksVer2(out readDeny, out setupDeny, out playDeny, out controlDeny);
        }

        /// <summary>
        /// The bytes of each single deny value become one mask; BitArray numbers bits from the
        /// first byte upward, with bit 0 of byte 0 at index 0.
        /// </summary>
        private void GetVideoMasksVer1(out BitArray readDeny, out BitArray setupDeny, out BitArray playDeny, out BitArray controlDeny)
        {
            readDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Camera.Read));
            setupDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Camera.Write));
            playDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Camera.Play));
            controlDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Camera.PTZ));
        }

        /// <summary>
        /// Concatenating the bytes of values 0 to 3 in order puts value 0 at the lowest indices.
        /// When each value yields 4 bytes, chunk k after CopyTo into int[4] lines up with value k
        /// and with [k] in the chunk keys.
        /// </summary>
        private void GetVideoMasksVer2(out BitArray readDeny, out BitArray setupDeny, out BitArray playDeny, out BitArray controlDeny)
        {
            readDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Camera.Read0)
                                .Concat(BitConverter.GetBytes(_user.Deny.Camera.Read1))
                                .Concat(BitConverter.GetBytes(_user.Deny.Camera.Read2))
                                .Concat(BitConverter.GetBytes(_user.Deny.Camera.Read3))
                                .ToArray());

            setupDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Camera.Write0)
                                 .Concat(BitConverter.GetBytes(_user.Deny.Camera.Write1))
                                 .Concat(BitConverter.GetBytes(_user.Deny.Camera.Write2))
                                 .Concat(BitConverter.GetBytes(_user.Deny.Camera.Write3))
                                 .ToArray());

            playDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Camera.Play0)
                                .Concat(BitConverter.GetBytes(_user.Deny.Camera.Play1))
                                .Concat(BitConverter.GetBytes(_user.Deny.Camera.Play2))
                                .Concat(BitConverter.GetBytes(_user.Deny.Camera.Play3))
                                .ToArray());

            controlDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Camera.PTZ0)
                                   .Concat(BitConverter.GetBytes(_user.Deny.Camera.PTZ1))
                                   .Concat(BitConverter.GetBytes(_user.Deny.Camera.PTZ2))
                                   .Concat(BitConverter.GetBytes(_user.Deny.Camera.PTZ3))
                                   .ToArray());
        }

        private void GetAudioMasks(out BitArray readDeny, out BitArray setupDeny, out BitArray playDeny)
        {
            if (_server.ProtocolVersion == 0)
                GetAudioMasksVer1(out readDeny, out setupDeny, out playDeny);
            else
                GetAudioMasksVer2(out readDeny, out setupDeny, out playDeny);
        }

        private void GetAudioMasksVer1(out BitArray readDeny, out BitArray setupDeny, out BitArray playDeny)
        {
            readDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Sound.Read));
            playDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Sound.Play));
            setupDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Sound.Write));
        }

        /// <summary>
        /// Uses the same byte order as GetVideoMasksVer2, so sound chunk k matches value k.
        /// </summary>
        private void GetAudioMasksVer2(out BitArray readDeny, out BitArray setupDeny, out BitArray playDeny)
        {
            readDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Sound.Read0)
                                .Concat(BitConverter.GetBytes(_user.Deny.Sound.Read1))
                                .Concat(BitConverter.GetBytes(_user.Deny.Sound.Read2))
                                .Concat(BitConverter.GetBytes(_user.Deny.Sound.Read3))
                                .ToArray());

            playDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Sound.Play0)
                                .Concat(BitConverter.GetBytes(_user.Deny.Sound.Play1))
                                .Concat(BitConverter.GetBytes(_user.Deny.Sound.Play2))
                                .Concat(BitConverter.GetBytes(_user.Deny.Sound.Play3))
                                .ToArray());

            setupDeny = new BitArray(BitConverter.GetBytes(_user.Deny.Sound.Write0)
                                 .Concat(BitConverter.GetBytes(_user.Deny.Sound.Write1))
                                 .Concat(BitConverter.GetBytes(_user.Deny.Sound.Write2))
                                 .Concat(BitConverter.GetBytes(_user.Deny.Sound.Write3))
                                 .ToArray());
        }

        /// <summary>
        /// Fills only the {0} placeholder, with the user index; chunk keys with a {1} placeholder
        /// are formatted in SetDenyMaskVer2 instead.
        /// </summary>
        private void SetValueForUser(string key, int value)
        {
            _setValue.Invoke(_server, string.Format(key, _userIndex), value);
        }

        /// <summary>
        /// Sets the bits of bitMask when value is true and clears them otherwise, leaving other
        /// bits alone: SetFlag(24, 16, false) = 8, SetFlag(8, 16, true) = 24.
        /// </summary>
        private static int SetFlag(int originalValue, int bitMask, bool value)
        {
            return value ? originalValue | bitMask : originalValue & ~bitMask;
        }

        private readonly DirectConnectedServer _server;
        private readonly TelreRexUser _user;
        private readonly int _userIndex;
        private readonly Action<TelreRexServer, string, int> _setValue;

        /// <summary>
        /// The two flags are separate bits, so server and log permissions share one misc deny value
        /// without overwriting each other.
        /// </summary>
        private const int ServerAccessFlag = 16;
        private const int ServerLogAccessFlag = 8;

        /// <summary>
        /// Plain formats take only the user index; chunk formats add the chunk number as {1}.
        /// </summary>
        private const string DenyCameraReadKeyFormat = "security.user.[{0}].deny.camera.read";
        private const string DenyCameraReadChunkKeyFormat = "security.user.[{0}].deny.camera.[{1}].read";
        private const string DenyCameraWriteKeyFormat = "security.user.[{0}].deny.camera.write";
        private const string DenyCameraWriteChunkKeyFormat = "security.user.[{0}].deny.camera.[{1}].write";
        private const string DenyCameraPlayKeyFormat = "security.user.[{0}].deny.camera.play";
        private const string DenyCameraPlayChunkKeyFormat = "security.user.[{0}].deny.camera.[{1}].play";
        private const string DenyCameraPtzKeyFormat = "security.user.[{0}].deny.camera.ptz";
        private const string DenyCameraPtzChunkKeyFormat = "security.user.[{0}].deny.camera.[{1}].ptz";
        private const string DenyAudioReadKeyFormat = "security.user.[{0}].deny.sound.read";
        private const string DenyAudioReadChunkKeyFormat = "security.user.[{0}].deny.sound.[{1}].read";
        private const string DenyAudioPlayKeyFormat = "security.user.[{0}].deny.sound.play";
        private const string DenyAudioPlayChunkKeyFormat = "security.user.[{0}].deny.sound.[{1}].play";
        private const string DenyAudioWriteKeyFormat = "security.user.[{0}].deny.sound.write";
        private const string DenyAudioWriteChunkKeyFormat = "security.user.[{0}].deny.sound.[{1}].write";
    }
}
