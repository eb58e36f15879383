using ConfigGUI.View;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The loud sound detector: its sensitivity and the level that raises the alarm, beside the
/// loudness of the channel's live sound, which the channel editor feeds in through AudioDecoded.
/// </summary>
public sealed class AnalyticsModuleLoudSoundViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleLoudSound>(httpService)
{
    private float _level;

    public override LoudSoundDetectorSettings Detector => (LoudSoundDetectorSettings)ChannelInfo.AnalyticsChannel
        .Analytics.Detectors[AnalyticsDetectorType.LoudSound];

    public ISoundInterface Sound { get; } = new SoundClass();

    public float Level
    {
        get => _level;
        set => RaisePropertyChanged(ref _level, value);
    }

    public void AudioDecoded(object? sender, (int sampleRate, byte[] Audio) e) => Sound.AddDecodeMessage(e);

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        Level = Detector.Level;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(Level):
                Detector.Level = Level;
                break;
            case nameof(Sensitivity):
                Sound.Sensitivity = Sensitivity;
                break;
        }
    }
}
