using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal partial class AnyObjectDrawer
    {
        /// <summary>
        /// Outline of an object without a drawer of its own.
        /// </summary>
        private static readonly Scalar Color = Scalar.Yellow;
    }
}
