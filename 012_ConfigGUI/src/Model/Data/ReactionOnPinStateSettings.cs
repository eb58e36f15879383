using ConfigGUI.ViewModel.EditChannelModules;
using Reaction = TelreRex.Analytics.SDK.ReactionOnPinStateSettings.Reaction;

namespace ConfigGUI.Model.Data;

/// <summary>
/// A channel's reaction to the state of a pin (an input or output of a video-server channel):
/// while enabled, the server holds back the channel's events as CurrentReaction says.
/// </summary>
public sealed class ReactionOnPinStateSettings : NotifyObject
{
    public enum ChannelPinType
    {
        In,
        Out
    }

    private bool _isEnabled;
    private Reaction _currentReaction;
    private int _channelId;
    private int _pinId;
    private ChannelPinType _pinType;

    public bool IsEnabled { get => _isEnabled; set => RaisePropertyChanged(ref _isEnabled, value); }

    public Reaction CurrentReaction { get => _currentReaction; set => RaisePropertyChanged(ref _currentReaction, value); }

    /// <summary>
    /// The video-server channel that the pin belongs to.
    /// </summary>
    public int ChannelId { get => _channelId; set => RaisePropertyChanged(ref _channelId, value); }

    public int PinId { get => _pinId; set => RaisePropertyChanged(ref _pinId, value); }

    public ChannelPinType PinType { get => _pinType; set => RaisePropertyChanged(ref _pinType, value); }

    public ReactionOnPinStateSettings()
    {
    }

    /// <summary>
    /// A channel without a reaction (null) gets a disabled one.
    /// </summary>
    public ReactionOnPinStateSettings(TelreRex.Analytics.SDK.ReactionOnPinStateSettings? settings)
    {
        if (settings == null)
            return;

        IsEnabled = settings.IsEnabled;
        CurrentReaction = settings.CurrentReaction;
        ChannelId = settings.ChannelId;
        PinId = settings.PinId;
        PinType = (ChannelPinType)settings.PinType;
    }

    public TelreRex.Analytics.SDK.ReactionOnPinStateSettings Convert() => new()
    {
        IsEnabled = IsEnabled,
        CurrentReaction = CurrentReaction,
        ChannelId = ChannelId,
        PinId = PinId,
        PinType = (TelreRex.Analytics.SDK.ReactionOnPinStateSettings.ChannelPinType)PinType
    };
}
