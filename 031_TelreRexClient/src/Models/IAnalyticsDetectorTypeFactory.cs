using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Makes the active detector of an analytics module (AnalyticsDetectorTypeFactory).
/// </summary>
public interface IAnalyticsDetectorTypeFactory
{
    bool IsKnown(AnalyticsModule detectorType);

    IActiveDetector Create(AnalyticsModule detectorType);
}
