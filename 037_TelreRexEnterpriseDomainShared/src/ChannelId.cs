using System;
using System.Buffers;
using System.Text.Json.Serialization;
using JetBrains.Annotations;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Unique video server ID
/// </summary>
/// <param name="ServerId">Server Id of this channel</param>
/// <param name="Index">Index at server</param>
[PublicAPI]
[JsonDerivedType(typeof(VideoServerChannelId), "Video")]
public record VideoServerChannelId(VideoServerId ServerId, uint Index) :
    ChannelId<VideoServerId>(ServerId, Index);

/// <summary>
///     Unique analytics server ID
/// </summary>
/// <param name="ServerId">Server Id of this channel</param>
/// <param name="Index">Index at server</param>
[PublicAPI]
[JsonDerivedType(typeof(AnalyticsServerChannelId), "Analytics")]
public record AnalyticsServerChannelId(AnalyticsServerId ServerId, uint Index) :
    ChannelId<AnalyticsServerId>(ServerId, Index);
