using System;
using System.Buffers;
using JetBrains.Annotations;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Camera pin id
/// </summary>
/// <param name="ChannelId">Channel id of this pin</param>
/// <param name="IsOutPin">Pin direction (true => outpin, false => inpin)</param>
/// <param name="Index">Index at server</param>
[PublicAPI]
public sealed record CameraPinId(VideoServerChannelId ChannelId, bool IsOutPin, uint Index);
