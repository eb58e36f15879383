using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Visualizer;

internal partial class RulesDrawer
{
    /// <summary>
    /// The lines and zones of the detectors' rules.
    /// </summary>
    private static readonly Scalar RuleColor = Scalar.DeepSkyBlue;
}
