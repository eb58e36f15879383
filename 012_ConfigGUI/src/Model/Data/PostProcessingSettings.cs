using ConfigGUI.ViewModel.EditChannelModules;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model.Data;

/// <summary>
/// What the server does with a channel's plate events after recognition: parking entries and
/// exits, and repeated passages. A null part is not configured.
/// </summary>
public sealed class PostProcessingSettings : NotifyObject
{
    private ParkingSettings? _parking;
    private RepeatedPassageSettings? _repeatedPassage;

    public ParkingSettings? Parking { get => _parking; set => RaisePropertyChanged(ref _parking, value); }

    public RepeatedPassageSettings? RepeatedPassage
    {
        get => _repeatedPassage;
        set => RaisePropertyChanged(ref _repeatedPassage, value);
    }

    public PostProcessingSettings()
    {
    }

    public PostProcessingSettings(TelreRex.Analytics.SDK.PostProcessingSettings? settings)
    {
        Parking = settings?.Parking;
        RepeatedPassage = settings?.RepeatedPassage;
    }

    public TelreRex.Analytics.SDK.PostProcessingSettings Convert() =>
        new() { Parking = Parking, RepeatedPassage = RepeatedPassage };
}
