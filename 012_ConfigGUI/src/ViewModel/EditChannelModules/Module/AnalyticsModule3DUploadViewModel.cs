using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The 3D upload detector: its sensitivity.
/// </summary>
public sealed class AnalyticsModule3DUploadViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModule3DUploadView>(httpService)
{
    public override DetectorSettings Detector => ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.UploadDetector3D];
}
