/*
 * Immutable detector summary: a total, an optional use count, and an optional not-supported reason
 * that defaults to null when omitted.
 */
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel;

public class AboutDetector
{
    public int Total { get; }
    public int? UseCount { get; }
    public NotSupportingDetectorReasons? NotSupportingReason { get; }

    public AboutDetector(int total, int? useCount, NotSupportingDetectorReasons? notSupportingReason = null)
    {
        Total = total;
        UseCount = useCount;
        NotSupportingReason = notSupportingReason;
    }
}
