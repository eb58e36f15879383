using FFmpeg.AutoGen;

namespace TelreRex.Exporter.Codec.Models;

/// <summary>
/// The picture of a video stream as its first decoded frame shows it.
/// </summary>
public sealed record FrameParameter(int Width, int Height, AVPixelFormat PixelFormat);
