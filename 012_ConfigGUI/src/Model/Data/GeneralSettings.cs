using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.Model.Data;

/// <summary>
/// The settings of a channel's analytics as a whole: the mask of the frame's part that is
/// processed (null: all of it).
/// </summary>
public sealed class GeneralSettings : NotifyObject
{
    private byte[,]? _processMask;

    public byte[,]? ProcessMask { get => _processMask; set => RaisePropertyChanged(ref _processMask, value); }

    public GeneralSettings()
    {
    }

    public GeneralSettings(TelreRex.Analytics.SDK.GeneralSettings general) => ProcessMask = general.ProcessMask;
}
