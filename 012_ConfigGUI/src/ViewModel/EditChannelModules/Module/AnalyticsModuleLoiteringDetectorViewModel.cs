using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The loitering detector: its sensitivity, how long a person may stay, and its zones.
/// </summary>
public sealed class AnalyticsModuleLoiteringDetectorViewModel(AnalyticServiceHttp httpService)
    : LoiteringAnalyticsModuleBase<AnalyticsModuleLoiteringDetectorView, LoiteringDetectorSettings>(httpService)
{
    protected override AnalyticsDetectorType DetectorType => AnalyticsDetectorType.LoiteringDetector;
}
