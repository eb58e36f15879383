using System;
using System.Drawing;
using JetBrains.Annotations;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;

#nullable enable

namespace TelreRex.Play.Decoding;

/// <summary>
/// Представляет уже декодированный и готовый к дальнейшей обработке кадр видео, содержит методы и свойства для работы с кадром.
/// </summary>
public interface IDecodedFrame
{
    /// <summary>
    /// размер оригинального декодированного кадра
    /// </summary>
    Size OriginalFrameSize { get; }

    /// <summary>
    /// Режим поворота картинки
    /// </summary>
    RotationMode RotationMode { get; set; }

    /// <summary>
    /// Желаемый размер кадра после ресайза и поворота
    /// </summary>
    Size DesiredFrameSize { get; set; }

    IVideoMessage RawFrame { get; }

    /// <summary>
    /// Statistics for each stage travel with the frame: source, decoding and rendering.
    /// </summary>
    RenderingStatistic RenderingStatistic { get; }

    DecodingStatistic DecodingStatistic { get; }

    FrameSourceStatistic FrameSourceStatistic { get; }

    /// <summary>
    /// Both image and beforeGrab must be non-null. The two flags are supplied per call rather than
    /// stored on the frame.
    /// </summary>
    void FillImage(
        [NotNull] IImageHolder image,
        [NotNull] Action beforeGrab,
        bool optimizePerformance,
        bool wideRange);
}
