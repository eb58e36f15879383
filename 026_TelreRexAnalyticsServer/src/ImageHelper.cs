/*
 * Turns an event's image payload into a VideoMessage stamped with the server marker, channel ID
 * and timestamp. EventData input is first wrapped as an EventImage, so both overloads share one
 * path. On that path the media type picks a JPEG or heatmap message, and any other type yields
 * null.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using TelreRex.Play;

namespace TelreRex.AnalyticsServer;

internal static class ImageHelper
{
    public static VideoMessage GetImage(Marker serverMarker, int channelID, DateTime timestamp, EventImage eventImage)
    {
        // A null image, or a segment with no backing array, yields null rather than an empty
        // message.
        if (eventImage?.Data.Array == null)
        {
            return null;
        }

        return GetMessage(serverMarker, channelID, timestamp, eventImage);
    }

    public static VideoMessage GetImage(Marker serverMarker, int channelID, DateTime timestamp, EventData eventImage)
    {
        if (eventImage == null)
        {
            return null;
        }

        return GetImage(serverMarker, channelID, timestamp, ToEventImage(eventImage));
    }

    private static VideoMessage GetMessage(Marker serverMarker, int channelID, DateTime timestamp, EventImage eventImage)
    {
        // Media types must match these strings exactly; any other value, such as a PNG type, gives
        // null.
        return eventImage.MediaType switch
        {
            "image/jpeg" => ToJpegVideoMessage(serverMarker, channelID, timestamp, eventImage.Data),
            "application/x-heatmap" => ToHeatmapVideoMessage(serverMarker, channelID, timestamp, eventImage.Data),
            _ => null,
        };
    }

    /// <summary>
    /// The segment spans the entire Content array.
    /// </summary>
    private static EventImage ToEventImage(EventData eventImage)
    {
        return new EventImage
        {
            MediaType = eventImage.ContentType,
            Data = new ArraySegment<byte>(eventImage.Content),
        };
    }

    private static VideoMessage ToJpegVideoMessage(Marker serverMarker, int channelID, DateTime timestamp, ArraySegment<byte> imageBytes)
    {
        var message = VideoMessageFactory.CreateJpeg(imageBytes);
        message.ChannelID = channelID;
        message.Server = serverMarker;
        message.Timestamp = timestamp;
        return message;
    }

    /// <summary>
    /// Heatmaps are built directly rather than through the JPEG factory, and are always flagged as
    /// key frames.
    /// </summary>
    private static VideoMessage ToHeatmapVideoMessage(Marker serverMarker, int channelID, DateTime timestamp, ArraySegment<byte> imageBytes)
    {
        return new VideoMessage
        {
            Data = FrameDataFactory.FromBytes(imageBytes),
            ImageCodecType = TelreRex.Play.Decoding.ImageCodecType.Heatmap,
            IsKeyFrame = true,
            ChannelID = channelID,
            Server = serverMarker,
            Timestamp = timestamp
        };
    }
}
