using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal partial class FrameEventDrawer
    {
        /// <summary>
        /// Outline of an event's region.
        /// </summary>
        private static readonly Scalar Color = Scalar.Red;
    }
}
