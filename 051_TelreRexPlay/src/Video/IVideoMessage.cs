using System;
using TelreRex.Play.Decoding;

namespace TelreRex.Play.Video;

/// Сообщение с изображением. msg.Data сожержит много сигнатур, в которых
/// может быть и несколько кадров мпег4
public interface IVideoMessage : IChannelMessage
{
    /// <summary>
    /// Является ли кадр ключевым.
    ///  </summary>
    bool IsKeyFrame { get; }

    int KeyFrameIdx { get; }

    bool IsInvertedColors { get; }

    ImageCodecType ImageCodecType { get; }
    /// <summary>
    /// This is an unmanaged pointer, and the garbage collector does not track its lifetime.
    /// </summary>
    IntPtr DecoderParameters { get; }
    bool HasAlarm { get; }
    ChannelMessageType MessageType { get; }
    Crop Crop { get; }
    /// <summary>
    /// Tag is nullable, so it must be checked before use.
    /// </summary>
    object? Tag { get; }
}
