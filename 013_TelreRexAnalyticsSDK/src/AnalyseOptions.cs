namespace TelreRex.Analytics.SDK;

/// <summary>
/// How a channel's frames are analysed. Defaults: automatic frame rate, optimal scale, every tenth
/// frame, and every option off.
/// </summary>
public class AnalyseOptions
{
    public AnalysisFrameRate FrameRate { get; set; } = AnalysisFrameRate.Auto;

    public int FrameNumber { get; set; } = 10;

    public AnalysisFrameScale FrameScale { get; set; } = AnalysisFrameScale.Optimal;

    public bool SceneChangeAnalysis { get; set; }

    public ShadowAnalyseType Shadows { get; set; }

    public LightsAnalyseType Lights { get; set; }

    public RegionAnalyseType ClassRegion { get; set; }

    public ProcessorType Processor { get; set; }

    public int ProcessorId { get; set; }

    public EqualizeHistogram Equalize { get; set; }

    public bool DynamicMode { get; set; }

    public bool NeuroTracking { get; set; }

    public bool NeuroTracking3D { get; set; }

    public bool SkeletonTracking { get; set; }
}
