/*
 * Carries one video-analytics frame for export: payload, timestamp, codec type, a key-frame flag
 * and two frame indexes.
 */
using System;
using TelreRex.Codec;

namespace TelreRex.Export;

public class ExportVideoAnalyticsMessage : IExportVideoAnalyticsMessage
{
    public IMessageData Data { get; set; }
    public DateTime Timestamp { get; set; }
    public CodecType CodecType { get; set; }
    public bool IsKeyFrame { get; set; }
    public int KeyFrameIdx { get; set; }
    public int DeltaFrameIndex { get; set; }
}
