using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The RockChip loitering detector: its sensitivity, how long a person may stay, and its zones.
/// </summary>
public sealed class AnalyticsModuleRcLoiteringDetectorViewModel(AnalyticServiceHttp httpService)
    : LoiteringAnalyticsModuleBase<AnalyticsModuleRcLoiteringDetectorView, RcLoiteringDetectorSettings>(httpService)
{
    protected override AnalyticsDetectorType DetectorType => AnalyticsDetectorType.RcLoiteringDetector;
}
