using TelreRex.Play.Decoding;

namespace TelreRex.Play.Video;

/// Сообщение с 'Audio'-данными. msg.Data содержит много сигнатур, в которых может быть и несколько семплов аудио.
public interface IAudioMessage: IChannelMessage
{
    int SubChannelID { get; }
    AudioCodecType AudioCodecType { get; }
    int SampleRate { get; }
    byte[] DataBytes { get; }
    int Offset { get; }
    /// <summary>
    /// Offset defaults to 0 when omitted.
    /// </summary>
    void SetDataFromBytes(byte[] bytes, int offset = 0);

}
