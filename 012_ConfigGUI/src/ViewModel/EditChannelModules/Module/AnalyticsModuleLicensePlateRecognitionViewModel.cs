using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The licence plate recognition: its sensitivity.
/// </summary>
public sealed class AnalyticsModuleLicensePlateRecognitionViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleLicensePlateRecognition>(httpService)
{
    public override LicensePlateRecognitionDetectorSettings Detector => (LicensePlateRecognitionDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.LicensePlateRecognition];
}
