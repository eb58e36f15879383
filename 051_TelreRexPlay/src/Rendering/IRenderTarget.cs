using System;
using System.Drawing;
using TelreRex.Play.Tracing;
using TelreRex.Play.Video;

namespace TelreRex.Play.Rendering
{
    public interface IRenderTarget<TImage>
    {
        /// <summary>
        /// Signals that the rendering properties below may have new values.
        /// </summary>
        event EventHandler RenderParamsChanged;

        bool OptimizePerformance { get; }

        bool IsUsingDeeperColor { get; }

        bool IsSubstreamDesired { get; }

        bool IsKeyFramesDesired { get; }

        FrameRateMode FrameRateMode { get; }

        Size DesiredFrameSize { get; }

        /// <summary>
        /// Желаемый pattern поворота картинки. Если не совпадает с инфо о картинке, надо повернуть
        /// </summary>
        RotationMode RotationMode { get; }

        void BeforeRender(Size frameSize);
        void Update(FrameRenderingData<TImage> data);
        void CheckFrameIsActualFor(DateTime position);
    }
}
