/*
 * Carries one audio packet for export: payload, timestamp, and the codec type and sample rate that
 * DecodeAudio reads.
 */
using System;
using TelreRex.Codec;

namespace TelreRex.Export;

public class ExportAudioMessage : IExportAudioMessage
{
    public IMessageData Data { get; set; }
    public DateTime Timestamp { get; set; }
    public CodecType AudioCodecType { get; set; }
    public int SampleRate { get; set; }
}
