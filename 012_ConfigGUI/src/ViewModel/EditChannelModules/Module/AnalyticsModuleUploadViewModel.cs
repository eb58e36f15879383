using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The upload detector: its sensitivity.
/// </summary>
public sealed class AnalyticsModuleUploadViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleUploadView>(httpService)
{
    public override DetectorSettings Detector => ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.UploadDetector];
}
