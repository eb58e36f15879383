using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The RockChip face recognition: its sensitivity.
/// </summary>
public sealed class AnalyticsModuleRcFaceRecognitionViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleRcFaceRecognition>(httpService)
{
    public override RcFaceRecognizerSettings Detector => (RcFaceRecognizerSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.RcFaceRecognition];
}
