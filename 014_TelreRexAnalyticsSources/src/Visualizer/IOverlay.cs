/*
 * Contravariant contract for an overlay that receives updates of type T and draws onto an OpenCV
 * Mat.
 */
using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Visualizer;

internal interface IOverlay<in T>
{
    void Draw(Mat frame);
    void Update(T data);
}
