using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The protective equipment detector: its sensitivity.
/// </summary>
public sealed class AnalyticsModuleProtectiveEquipmentDetectorViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleProtectiveEquipmentDetectorView>(httpService)
{
    public override ProtectiveEquipmentDetectorSettings Detector => (ProtectiveEquipmentDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.ProtectiveEquipmentDetector];
}
