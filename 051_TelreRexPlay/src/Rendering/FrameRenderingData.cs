using System;
using System.Drawing;
using TelreRex.Play.Video;

namespace TelreRex.Play.Rendering;

/// <summary>
/// What a renderer hands its target for one frame: the image, the frame's fields and the
/// statistics of the stages it went through.
/// </summary>
public class FrameRenderingData<TImage>
{
    public TImage Image { get; set; }

    public Size OriginalImageSize { get; set; }

    public VideoStatistic VideoStatistic { get; set; }

    public RenderingStatistic RenderingStatistic { get; set; }

    public DecodingStatistic DecodingStatistic { get; set; }

    public FrameSourceStatistic FrameSourceStatistic { get; set; }

    public DateTime FrameTimestamp { get; set; }

    public bool HasAlarm { get; set; }

    public bool IsKeyFrame { get; set; }

    public object Tag { get; set; }
}
