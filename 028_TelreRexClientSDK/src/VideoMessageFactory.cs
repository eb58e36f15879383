/*
 * Builds playback messages. CreateJpeg wraps JPEG bytes as a key-frame video message.
 * CreateCheckOutdatedFramesMessage builds a message with no frame data, tagged for outdated-frame
 * checking on one server channel.
 */
using TelreRex.Play;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;

namespace TelreRex.Client.SDK;

public static class VideoMessageFactory
{
    public static VideoMessage CreateJpeg(byte[] data)
    {
        // Wraps the whole array in a segment and delegates, so both overloads produce the same
        // message.
        return CreateJpeg(new ArraySegment<byte>(data));
    }

    public static VideoMessage CreateJpeg(ArraySegment<byte> data)
    {
        // Marked as a key frame because a JPEG image decodes on its own. Channel, server and
        // timestamp are left unset here.
        return new VideoMessage
        {
            Data = FrameDataFactory.FromBytes(data),
            ImageCodecType = Play.Decoding.ImageCodecType.Jpeg,
            IsKeyFrame = true,
        };
    }

    /// <summary>
    /// Создать сообщение для проверки истечения кадров в буфере
    /// </summary>
    /// <param name="serverMarker">Маркер сервера</param>
    /// <param name="channelID">Идентификатор канала</param>
    /// <param name="position">Реальная позиция воспроизведения</param>
    /// <returns>Сообщение</returns>
    public static ChannelMessage CreateCheckOutdatedFramesMessage(Marker serverMarker, int channelID, DateTime position)
    {
        // Built as a VideoMessage but returned as a ChannelMessage. The message type carries the
        // meaning, the frame data is empty, and the given playback position becomes the timestamp.
        return new VideoMessage
        {
            ChannelID = channelID,
            Server = serverMarker,
            Timestamp = position,
            MessageType = ChannelMessageType.OutdateStateChecking,
            Data = FrameDataFactory.Empty,
        };
    }
}
