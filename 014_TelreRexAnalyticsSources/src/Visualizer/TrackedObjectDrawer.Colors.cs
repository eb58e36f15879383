using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal partial class TrackedObjectDrawer
    {
        /// <summary>
        /// Outline, trajectory and label of a tracked object.
        /// </summary>
        private static readonly Scalar Color = Scalar.LimeGreen;
    }
}
