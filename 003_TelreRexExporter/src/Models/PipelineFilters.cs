/*
 * Supplies packet predicates that route media packets by FFmpeg media type, so a pipeline
 * connection carries only video, audio or subtitle packets.
 */
namespace TelreRex.Exporter.Models;

using TelreRex.Exporter.Codec.Common;

public static class PipelineFilters
{
    public static Predicate<MediaPacket> Video => p => p.MediaType == FFmpeg.AutoGen.AVMediaType.AVMEDIA_TYPE_VIDEO;
    public static Predicate<MediaPacket> Audio => p => p.MediaType == FFmpeg.AutoGen.AVMediaType.AVMEDIA_TYPE_AUDIO;
    public static Predicate<MediaPacket> Subtitle => p => p.MediaType == FFmpeg.AutoGen.AVMediaType.AVMEDIA_TYPE_SUBTITLE;
}
