using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The human detector: its sensitivity.
/// </summary>
public sealed class AnalyticsModuleHumanViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleHuman>(httpService)
{
    public override HumanDetectorSettings Detector => (HumanDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.Human];
}
