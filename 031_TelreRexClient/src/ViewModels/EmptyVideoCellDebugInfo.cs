using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The debug information of a cell when the options show none: no plots, nothing kept.
    /// </summary>
    public sealed class EmptyVideoCellDebugInfo : IVideoCellDebugInfo
    {
        public ImageSource DelayPlotImage => null;

        public ImageSource FramesBufferPlotImage => null;

        public ImageSource DecodeStatisticPlotImage => null;

        public ImageSource RenderStatisticPlotImage => null;

        public ImageSource AudioDiagramPlotImage => null;

        public ImageSource AudioDiagramMeanPlotImage => null;

        public void Update(FrameRenderingData<BitmapSource> data)
        {
        }

        public void Dispose()
        {
        }
    }
}
