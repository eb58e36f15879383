/*
 * Carries one video frame for export with its payload, timestamp, codec type, key-frame flag and
 * frame indexes.
 */
using System;
using TelreRex.Codec;

namespace TelreRex.Export;

public class ExportVideoMessage : IExportVideoMessage
{
    public IMessageData Data { get; set; }
    public DateTime Timestamp { get; set; }
    public CodecType CodecType { get; set; }
    public bool IsKeyFrame { get; set; }
    public int KeyFrameIdx { get; set; }
    public int DeltaFrameIndex { get; set; }
}
