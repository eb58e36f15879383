/*
 * Declares the message shapes a recording stream carries for export: video and analytics messages
 * share a codec, a key-frame flag and a key-frame/delta index pair, and audio messages carry a
 * codec and a sample rate.
 */
using TelreRex.Codec.Export;

namespace TelreRex.Export
{
    public interface IExportVideoMessage : IExportMessage
    {
        Codec.CodecType CodecType { get; set; }
        bool IsKeyFrame { get; set; }
        /// <summary>
        /// KeyFrameIdx together with DeltaFrameIndex locates a frame, and the PNG writer pairs
        /// video and analytics pictures whose two indices are equal.
        /// </summary>
        int KeyFrameIdx { get; set; }
        int DeltaFrameIndex { get; set; }
    }

    public interface IExportVideoAnalyticsMessage : IExportMessage
    {
        Codec.CodecType CodecType { get; set; }
        bool IsKeyFrame { get; set; }
        int KeyFrameIdx { get; set; }
        int DeltaFrameIndex { get; set; }
    }

    public interface IExportAudioMessage : IExportMessage
    {
        Codec.CodecType AudioCodecType { get; set; }
        int SampleRate { get; set; }
    }
}
