using System.Buffers;
using JetBrains.Annotations;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Channel reserving record
/// </summary>
/// <param name="ReservedChannel">Channel to reserve</param>
/// <param name="BackupChannel">Channel to backup</param>
/// <param name="RangeOnReservedServer">Range on <see cref="ReservedChannel"/> server</param>
/// <param name="RangeOnBackupServer">Range on <see cref="BackupChannel"/> server</param>
[PublicAPI]
public sealed record ChannelReservingRecord(
    VideoServerChannelId ReservedChannel,
    VideoServerChannelId BackupChannel,
    TimeRange RangeOnReservedServer,
    TimeRange RangeOnBackupServer);
