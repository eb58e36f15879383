/*
 * Models how the server's enabled disks are split between a usual archive and a long-term (high
 * speed) archive, and which IP cameras record to the long-term one. Create reads the enabled-disk
 * bitmask, the long-term disk count and the hex camera mask strings from the server and builds a
 * snapshot. The Can checks and the Increase, Decrease and Empty methods then adjust the long-term
 * disk count in steps; each check requires both archives to keep at least one disk per ten
 * cameras. ApplyAsync writes the disk count and any changed mask words back. The watcher reports
 * changes to those server values and to the storage's enabled mask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Archive;
using JetBrains.Annotations;

// ReSharper disable CheckNamespace

namespace TelreRex.Settings
{
    /// <summary>
    /// Настройки высокоскоростного и низкоскоростного архива
    /// </summary>
    public class LongTermStorageSettings : SettingsSnapshot<LongTermStorageSettings>, IEquatable<LongTermStorageSettings>
    {
        /// <summary>
        /// Raw stored value; the public getter clamps it on every read, while Equals compares this
        /// raw value rather than the clamped one.
        /// </summary>
        private int _longTermDrivesCount;

        private const int MinTotalDrives = 6;
        private const int MinDrivesPerStorage = 2;
        /// <summary>
        /// Cameras one disk can take; disk needs are the ceiling of camera count over this, so 11
        /// cameras need 2 disks.
        /// </summary>
        private const int MaxChannelsPerDrive = 10;

        /// <summary>
        /// Общее количество дисков, доступных сервером
        /// </summary>
        public int TotalDrivesCount { get; }

        /// <summary>
        /// Количество дисков, входящих в обычный архив
        /// </summary>
        public int UsualDrivesCount => Math.Max(0, TotalDrivesCount - LongTermDrivesCount);

        /// <summary>
        /// Количество дисков, входящих в высокоскоростной архив
        /// </summary>
        public int LongTermDrivesCount
        {
            // Clamped to 0..TotalDrivesCount-1 so the usual archive keeps at least one disk: with
            // 8 disks a stored 10 reads as 7, and with 0 disks the result is 0.
            get => Math.Max(0, Math.Min(TotalDrivesCount - 1, _longTermDrivesCount));
            private set => _longTermDrivesCount = value;
        }

        /// <summary>
        /// One bit per channel, set when that channel records to the long-term archive; it is built
        /// from 32-bit words, so its length is a multiple of 32 and can exceed the channel count.
        /// </summary>
        public BitArray CamerasMask { get; }


        [PublicAPI]
        public bool CanIncreaseLongTerm
        {
            get
            {
                // Проверяем существует хотя бы минимально допустимое количество дисков, 
                // и этот минимум не достигнут
                if (TotalDrivesCount < MinTotalDrives) return false;
                // The usual archive must hold more than MinDrivesPerStorage disks before a step is
                // offered.
                if (UsualDrivesCount <= MinDrivesPerStorage) return false;

                // Считаем, сколько будет осталось дисков в обычном архиве, если мы уменьшим его на шаг,
                // и проверяем, хватит ли оставшегося количества дисков для записи каналов их обоих архивов
                var usualDrives = this.UsualDrivesCount - CalcLongTermIncrement(LongTermDrivesCount);
                var longTermDrives = this.LongTermDrivesCount + CalcLongTermIncrement(LongTermDrivesCount);

                var drivesForUsualChannels = CalcMinimumDrivesAmountReqiredForChannels(this.NumUsualCams);
                var drivesForLongTermCams = CalcMinimumDrivesAmountReqiredForChannels(this.NumLongTermCams);

                return usualDrives >= drivesForUsualChannels
                    && longTermDrives >= drivesForLongTermCams;
            }
        }

        [PublicAPI]
        public bool CanDecreaseLongTerm
        {
            get
            {
                // У нас уже пустой high speed архив -- забыли про него!
                if (LongTermDrivesCount <= 0) return false;
                // Все равно ничего не поместится
                if (TotalDrivesCount < MinTotalDrives) return false;

                // Считаем, сколько будет осталось дисков в обычном архиве, если мы уменьшим его на шаг,
                // и проверяем, хватит ли оставшегося количества дисков для записи каналов их обоих архивов
                var usualDrives = this.UsualDrivesCount + CalcLongTermDecrement(LongTermDrivesCount);
                // At two or fewer long-term disks the step is 2, so from 2 the long-term archive
                // drops straight to 0, which passes only while no camera is marked long-term.
                var longTermDrives = this.LongTermDrivesCount - CalcLongTermDecrement(LongTermDrivesCount);

                var drivesForUsualChannels = CalcMinimumDrivesAmountReqiredForChannels(this.NumUsualCams);
                var drivesForLongTermCams = CalcMinimumDrivesAmountReqiredForChannels(this.NumLongTermCams);

                return usualDrives >= drivesForUsualChannels
                    && longTermDrives >= drivesForLongTermCams;
            }
        }

        private static int CalcMinimumDrivesAmountReqiredForChannels(int channelAmount)
        {
            // Uses double division and Math.Ceiling: 0 channels need 0 disks, 10 need 1 and 21
            // need 3.
            return (int)Math.Ceiling(channelAmount / (double)MaxChannelsPerDrive);
        }

        /// <summary>
        /// Общее количество подключенных камер
        /// </summary>
        public int TotalChannelsCount { get; }

        /// <summary>
        /// Количество камер, записывающих в high speed архив
        /// </summary>
        public int NumLongTermCams => CamerasMask.Cast<bool>().Count(b => b);

        /// <summary>
        /// Количество камер, записывающих в обычный архив
        /// </summary>
        public int NumUsualCams => TotalChannelsCount - NumLongTermCams;

        [PublicAPI]
        public bool CanMoveToLongTerm(int numCams)
        {
            if (LongTermDrivesCount <= 0) return false;
            // After these guards only the two disk-capacity checks decide the result.
            if (NumUsualCams <= 1) return false;

            // Example: 3 usual and 1 long-term disk, 22 usual and 8 long-term cameras, moving 3:
            // needs become 2 and 2, so the single long-term disk fails the check.
            var usualCamsAmount = this.NumUsualCams - numCams;
            var longTermCamsAmount = this.NumLongTermCams + numCams;

            var minDrivesForUsualContain = CalcMinimumDrivesAmountReqiredForChannels(usualCamsAmount);
            var minDrivesForLongTermContain = CalcMinimumDrivesAmountReqiredForChannels(longTermCamsAmount);

            return UsualDrivesCount >= minDrivesForUsualContain
                && LongTermDrivesCount >= minDrivesForLongTermContain;
        }

        [PublicAPI]
        public bool CanMoveToUsual(int numCams)
        {
            // There is no guard for an empty long-term archive here; with 0 long-term disks the
            // result is true only if no long-term camera remains.
            var usualCamsAmount = this.NumUsualCams + numCams;
            var longTermCamsAmount = this.NumLongTermCams - numCams;
            var minDrivesForUsualContain = CalcMinimumDrivesAmountReqiredForChannels(usualCamsAmount);
            var minDrivesForLongTermContain = CalcMinimumDrivesAmountReqiredForChannels(longTermCamsAmount);

            return UsualDrivesCount >= minDrivesForUsualContain
                && LongTermDrivesCount >= minDrivesForLongTermContain;
        }

        private static int CalcLongTermIncrement(int longTermHdds)
        {
            // The first step into an empty long-term archive adds MinDrivesPerStorage (2) disks at
            // once; later steps add one.
            return longTermHdds == 0
                ? MinDrivesPerStorage
                : 1;
        }

        private static int CalcLongTermDecrement(int longTermHdds)
        {
            return longTermHdds <= 2
                ? 2
                : 1;
        }

        [PublicAPI]
        public void IncreaseLongTerm()
        {
            // The step is added to the clamped value and stored unclamped; reads clamp it again.
            LongTermDrivesCount += CalcLongTermIncrement(LongTermDrivesCount);
        }

        [PublicAPI]
        public void DecreaseLongTerm()
        {
            // From 1 disk the stored value becomes -1, which the getter reads as 0.
            LongTermDrivesCount -= CalcLongTermDecrement(LongTermDrivesCount);
        }

        [PublicAPI]
        public void EmptyLongTerm()
        {
            LongTermDrivesCount = 0;
        }

        private LongTermStorageSettings(int longTermDrivesCount, BitArray camerasMask, int totalDrivesCount, int totalChannelsCount)
        {
            TotalDrivesCount = totalDrivesCount;
            LongTermDrivesCount = longTermDrivesCount;
            CamerasMask = camerasMask;
            TotalChannelsCount = totalChannelsCount;
        }

        public static LongTermStorageSettings Create(TelreRexServer server)
        {
            var longTermDrives = server.Settings.LongTermDrivesCount;

            // Класть видео с камер на диски, которых нет
            // не имеет смысла
            var totalDrives = new BitArray(BitConverter.GetBytes(server.Archive.Storage.EnabledMask))
                .Cast<bool>().Count(item => item);

            var camCount = server.Channels.IPChannelsCount;
            // Number of 32-bit mask words needed: 40 cameras give 1 + 1 = 2 words, 64 give exactly
            // 2.
            var longTermMaskLen = (camCount / 32) + (camCount % 32 != 0 ? 1 : 0); // В кол-во сайзов инт32

            var longTermCamsList = new int[longTermMaskLen];
            for (var i = 0; i < longTermMaskLen; i++)
            {
                var longTermCamHexItem = server.Settings.LongTermCamMask[i];
                // Each server mask entry is a hex string; an entry that does not parse becomes 0,
                // so its cameras read as usual-archive cameras.
                longTermCamsList[i] = int.TryParse(longTermCamHexItem, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var longTermCamIntItem)
                    ? longTermCamIntItem
                    : 0;
            }

            // BitConverter.GetBytes yields each word's bytes in host order, so on a little-endian
            // host index i of the BitArray is bit i%32 of word i/32.
            var cameraMask = new BitArray(longTermCamsList.SelectMany(BitConverter.GetBytes).ToArray());

            return new LongTermStorageSettings(longTermDrives, cameraMask, totalDrives, camCount);
        }

        internal override Task<LongTermStorageSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
        {
            var newValue = Clone();


            // With no camera marked long-term, the clone's disk count is forced to 0 and all disks
            // go back to the usual archive; this snapshot stays unchanged.
            if (CamerasMask.Cast<bool>().All(item => !item))
                newValue.LongTermDrivesCount = 0;


            // Compared with the server's current value, so an unchanged count is not rewritten.
            if (newValue.LongTermDrivesCount != server.Settings.LongTermDrivesCount)
                SetValue(server, "server.longTermHDNum", newValue.LongTermDrivesCount);


            // Word count again, via float division and Math.Ceiling: 40 channels give ceil(1.25) =
            // 2.
            var longTermMaskLen = (int)Math.Ceiling((double)(newValue.TotalChannelsCount / 32f));

            // Capped at the number of mask entries the server holds, so no index past its list is
            // read or written.
            if (longTermMaskLen > server.Settings.LongTermCamMask.Count)
                longTermMaskLen = server.Settings.LongTermCamMask.Count;

            var longTermCamList = new int[longTermMaskLen];
            // BitArray.CopyTo into an int array packs 32 bits per element, the same order in which
            // Create read them.
            CamerasMask.CopyTo(longTermCamList, 0);
            for (var i = 0; i < longTermMaskLen; i++)
            {
                // Lower-case hex without padding, so 5 becomes "5" and -1 becomes "ffffffff"; only
                // entries that differ from the server strings are written.
                var hexString = longTermCamList[i].ToString("x");
                if (!AreStringSettingsEqual(hexString, server.Settings.LongTermCamMask[i]))
                    SetValue(server, string.Format("server.longTermCamMask.[{0}]", i), hexString);
            }

            return Task.FromResult(newValue);
        }

        public LongTermStorageSettings Clone()
        {
            // The mask is copied with new BitArray so edits to the clone's mask leave this
            // snapshot's mask untouched.
            return new LongTermStorageSettings(LongTermDrivesCount, new BitArray(CamerasMask), TotalDrivesCount, TotalChannelsCount);
        }


        public bool Equals(LongTermStorageSettings other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Two snapshots with the same clamped count can still differ here because the raw
            // field is compared; masks are compared bit by bit.
            return TotalDrivesCount == other.TotalDrivesCount
                && TotalChannelsCount == other.TotalChannelsCount
                && _longTermDrivesCount == other._longTermDrivesCount
                && CamerasMask.Cast<bool>().SequenceEqual(other.CamerasMask.Cast<bool>());
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((LongTermStorageSettings)obj);
        }


        public static IPropertyWatcher CreateWatcher(TelreRexServer server) => new Watcher(server);


        private class Watcher : PropertyWatcherBase
        {
            private readonly TelreRexServerSettings _settings;
            private readonly TelreRexArchive _archive;

            public Watcher([NotNull] TelreRexServer server)
            {
                if (server == null) throw new ArgumentNullException(nameof(server));

                _settings = server.Settings;
                _settings.PropertyChanged += SettingsOnPropertyChanged;
                // Subscribes to the general settings, the camera mask collection and the archive
                // storage; Dispose detaches all three handlers.
                _settings.LongTermCamMask.PropertyChanged += LongTermCamMaskOnPropertyChanged;

                _archive = server.Archive;
                _archive.Storage.PropertyChanged += StorageOnPropertyChanged;
            }

            private void LongTermCamMaskOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                InvokePropertyChanged(sender, e);
            }

            private void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                // Only the long-term disk count and the mask are forwarded from the general
                // settings.
                if (args.PropertyName is nameof(TelreRexServerSettings.LongTermDrivesCount) or nameof(TelreRexServerSettings.LongTermCamMask))
                    InvokePropertyChanged(sender, args);
            }

            private void StorageOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                // Only the enabled mask is forwarded, since TotalDrivesCount is derived from it.
                if (args.PropertyName is nameof(TelreRexArchive.RecorderStorage.EnabledMask))
                    InvokePropertyChanged(sender, args);
            }

            public override void Dispose()
            {
                _archive.Storage.PropertyChanged -= StorageOnPropertyChanged;
                _settings.PropertyChanged -= SettingsOnPropertyChanged;
                _settings.LongTermCamMask.PropertyChanged -= LongTermCamMaskOnPropertyChanged;

                base.Dispose();
            }
        }
    }
}
