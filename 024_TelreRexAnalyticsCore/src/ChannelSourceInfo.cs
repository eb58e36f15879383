using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core;

/// <summary>
/// What a result source is told about the channel it serves.
/// </summary>
public record ChannelSourceInfo(int ChannelId, SourceSection Source);
