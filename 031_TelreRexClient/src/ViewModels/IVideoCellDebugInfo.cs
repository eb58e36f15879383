/*
 * Disposable debug view for a video cell. It is fed FrameRenderingData through Update and exposes
 * six plot images: delay, frame buffer, decode and render statistics, and two audio diagrams.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.ViewModels
{
    public interface IVideoCellDebugInfo : IDisposable
    {
        ImageSource DelayPlotImage { get; }

        ImageSource FramesBufferPlotImage { get; }

        ImageSource DecodeStatisticPlotImage { get; }

        ImageSource RenderStatisticPlotImage { get; }

        ImageSource AudioDiagramPlotImage { get; }

        ImageSource AudioDiagramMeanPlotImage { get; }

        void Update(FrameRenderingData<BitmapSource> data);
    }
}
