using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The items detector: its sensitivity.
/// </summary>
public sealed class AnalyticsModuleItemsDetectorViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleItemsDetectorView>(httpService)
{
    public override ItemsDetectorSettings Detector => (ItemsDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.ItemsDetector];
}
