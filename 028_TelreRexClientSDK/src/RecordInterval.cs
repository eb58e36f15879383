/*
 * Immutable value describing one recorded time span: its begin and end times, what was recorded,
 * and optionally a backup channel and the span's range on the backup server. Equality compares all
 * five members, and the hash mixes the same members so that equal values hash alike.
 */
using System;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.SDK
{
    /// <summary>
    /// Запись интервала
    /// </summary>
    public readonly struct RecordInterval : IEquatable<RecordInterval>
    {
        /// <summary>
        /// Пустой 
        /// </summary>
        public static readonly RecordInterval Empty = new RecordInterval(DateTime.MinValue, DateTime.MinValue, RecordingContent.None);
        /// <summary>
        /// Время начала
        /// </summary>
        public DateTime Begin { get; }
        /// <summary>
        /// Время окончания
        /// </summary>
        public DateTime End { get; }
        /// <summary>
        /// Содержимое записи
        /// </summary>
        public RecordingContent Contents { get; }
        /// <summary>
        /// Null unless a backup channel is passed to the constructor.
        /// </summary>
        public ChannelId<VideoServerId> BackupChannel { get; }
        /// <summary>
        /// Has no value unless a backup range is passed to the constructor.
        /// </summary>
        public TimeRange? RangeOnBackupServer { get; }

        public RecordInterval(DateTime begin, DateTime end, RecordingContent contents, ChannelId<VideoServerId> backupChannel = null,
            TimeRange? rangeOnBackupServer = null)
        {
            Begin = begin;
            End = end;
            Contents = contents;
            BackupChannel = backupChannel;
            RangeOnBackupServer = rangeOnBackupServer;
        }

        public bool Equals(RecordInterval other)
        {
            return Begin.Equals(other.Begin) && End.Equals(other.End) && Contents == other.Contents && BackupChannel == other.BackupChannel && RangeOnBackupServer == other.RangeOnBackupServer;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is RecordInterval && Equals((RecordInterval) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies the running hash by 397 and XORs in the next member's hash,
                // wrapping on overflow inside unchecked. With a Begin hash of 1 and an End hash of
                // 2, the value after two steps is 1 * 397 ^ 2 = 399.
                var hashCode = Begin.GetHashCode();
                hashCode = (hashCode * 397) ^ End.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)Contents;
                // An absent optional member is skipped rather than mixed in as zero. Intervals
                // that are equal agree on which members are present, so they still produce the
                // same hash.
                if (BackupChannel != null)
                {
                    hashCode = (hashCode * 397) ^ BackupChannel.GetHashCode();
                }
                if (RangeOnBackupServer.HasValue)
                {
                    hashCode = (hashCode * 397) ^ RangeOnBackupServer.GetHashCode();
                }
                return hashCode;
            }
        }
    }
}
