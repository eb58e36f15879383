/*
 * A factory makes visualizers; each visualizer is set up by Initialize with detector settings and
 * takes a raster image with each frame result, normally or for debugging.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core;

public interface IVisualizerFactory
{
    IVisualizer CreateVisualizer();
}

public interface IVisualizer
{
    void Initialize(IReadOnlyList<DetectorSettings> detectors);

    void Visualize(RasterImage srcImage, FrameResult frameResult);
    void DebugVisualize(RasterImage srcImage, FrameResult frameResult);
}
