using System;
using TelreRex.Play.Decoding;

namespace TelreRex.Play.Video;

public enum ChannelMessageType
{
    StreamData,
    Preview,
    OutdateStateChecking,
    Stop,
    /// <summary>
    /// A frame of the stream: the name the client's archive player uses for StreamData.
    /// </summary>
    Frame = StreamData,
    /// <summary>
    /// A message that carries no frame but the state of the stream: the name the pause selector uses.
    /// </summary>
    Control = OutdateStateChecking
}

public enum RotationMode
{
    /// <summary>
    /// The value counts 90-degree steps. For example, Rotate270 is 3.
    /// </summary>
    Rotate0 = 0,

    Rotate90 = 1,

    Rotate180 = 2,

    Rotate270 = 3
}

/// <summary>
/// Repeats the frame fields of IVideoMessage and adds DeltaFrameIndex.
/// </summary>
public interface IVideoAnalyticsMessage : IChannelMessage
{
    bool IsKeyFrame { get; }
    int KeyFrameIdx { get; }
    int DeltaFrameIndex { get; }
    ImageCodecType ImageCodecType { get; }
    ChannelMessageType MessageType { get; }
}

/// <summary>
/// Представляет базовое сообщение в видеопотоке.
/// </summary>
public interface IChannelMessage
{
    /// <summary>
    /// Возвращает время получения кадра (для области декодирования это время добавления в эту область).
    /// </summary>
    DateTime Timestamp { get; }

    IFrameData Data { get; }
}
