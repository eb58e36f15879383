namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     The days on which a channel has records on its backup server
/// </summary>
public sealed record DaysOfChannelHistory(VideoServerChannelId Channel, IReadOnlyList<DateTime> Days);
