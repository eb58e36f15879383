/*
 * Defines the decoded frame: a required raster, an optional depth image, mono audio, and optional
 * links to the compressed source image and an overlay. Disposing a frame releases its raster and
 * depth images. AudioData computes its duration values from the sample count and rate at
 * construction.
 */
using System;
using System.Drawing;
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core;

public class OverlayImageDescriptor
{
    public OverlayImageDescriptor(CompressedImage compressedImage, RectangleF dest)
    {
        CompressedImage = compressedImage;
        Dest = dest;
    }

    public CompressedImage CompressedImage { get; }
    public RectangleF Dest { get; }
}

public class VideoFrame : IDisposable
{
    /// <summary>
    /// Defaults to the shared empty instance rather than null.
    /// </summary>
    public AudioData Audio { get; set; } = AudioData.Empty;

    public VideoFrame(RasterImage raster, RasterImage depth = null)
    {
        Raster = raster ?? throw new ArgumentNullException(nameof(raster));
        Depth = depth;
    }

    /// <summary>
    /// The depth picture of a 3D source (BGR24, distance coded as colour), else null.
    /// </summary>
    public RasterImage Depth { get; }

    /// <summary>
    /// Only Raster and Depth are released; SourceImage and Overlay are left as they are.
    /// </summary>
    public void Dispose()
    {
        Raster.Dispose();
        Depth?.Dispose();
    }

    /// <summary>
    /// FrameNumber
    /// </summary>
    public int ID { get; set; }

    public DateTime Timestamp { get; set; }

    public RasterImage Raster { get; }

    public CompressedData? SourceImage { get; set; }

    public OverlayImageDescriptor? Overlay { get; set; }
}

public class AudioData
{
    /// <summary>
    /// No samples at 8000 Hz: Duration is zero and SampleDuration is 0.125 ms.
    /// </summary>
    public static AudioData Empty { get; } = new(Array.Empty<float>(), 8000);

    public AudioData(float[] data, int sampleRate)
    {
        if (sampleRate <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(sampleRate));
        }

        Data = data ?? throw new ArgumentNullException(nameof(data));
        SampleRate = sampleRate;
        // For example, 16000 samples at 8000 Hz give 2 s; the check above keeps the divisor from
        // being zero.
        Duration = TimeSpan.FromSeconds((double)Data.Length / sampleRate);
        SampleDuration = TimeSpan.FromSeconds(1.0 / sampleRate);
    }

    public int SampleRate { get; }

    /// <remarks>
    /// Single channel samples, mono. 
    /// </remarks>
    public float[] Data { get; }

    public TimeSpan Duration { get; }

    public TimeSpan SampleDuration { get; }
}
