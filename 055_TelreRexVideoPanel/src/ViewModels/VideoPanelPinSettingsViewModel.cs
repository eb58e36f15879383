/*
 * Edits the settings of a camera pin used as an event source for a video panel. The constructor
 * resolves SelectedPin from the model's stored pin marker. OnPropertyChanged then keeps the
 * model's markers, SelectedChannel and SourceName in step whenever the pin or channel changes.
 */
using Catel.Data;
using Catel.Runtime.Serialization;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.Profile;

namespace TelreRex.VideoPanel.ViewModels;

[ValidateModel(typeof(VideoPanelBaseSettingsViewModelValidator))]
public class VideoPanelPinSettingsViewModel : VideoPanelBaseSettingsViewModel
{
    public static readonly PropertyData SelectedPinProperty =
        RegisterProperty<VideoPanelPinSettingsViewModel, ICameraPin>(x => x.SelectedPin);

    public static readonly PropertyData SelectedChannelProperty =
        RegisterProperty<VideoPanelPinSettingsViewModel, IServerChannel>(x => x.SelectedChannel);

    /// <summary>
    /// Not serialized; SelectedPin is rebuilt from the model's PinMarker in the constructor, and
    /// SelectedChannel follows from the pin.
    /// </summary>
    [ExcludeFromSerialization]
    public IServerChannel SelectedChannel
    {
        get => GetValue<IServerChannel>(SelectedChannelProperty);
        set => SetValue(SelectedChannelProperty, value);
    }

    [ExcludeFromSerialization]
    public ICameraPin SelectedPin
    {
        get => GetValue<ICameraPin>(SelectedPinProperty);
        set => SetValue(SelectedPinProperty, value);
    }

    [ExcludeFromSerialization]
    private VideoPanelPinSettings PinModel { get; }
    [ExcludeFromSerialization]
    private IChannelsPinsProvider PinsProvider { get; }

    public VideoPanelPinSettingsViewModel(
        VideoPanelPinSettings model,
        IChannelsProvider channelsProvider,
        IChannelsPinsProvider pinsProvider,
        IScheduleOptions scheduleOptions,
        IVideoPanelService videoPanelService,
        IAnalyticsLinkService linkService)
        : base(model, channelsProvider, scheduleOptions, videoPanelService, linkService)
    {
        PinModel = model ?? throw new ArgumentNullException(nameof(model));
        PinsProvider = pinsProvider ?? throw new ArgumentNullException(nameof(pinsProvider));
        SelectedPin = PinsProvider.FindAnyPin(model.PinMarker);
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(SelectedPin))
        {
            if (SelectedPin is not null)
            {
                PinModel.PinMarker = SelectedPin.Marker;
                // The source is the camera that owns the pin, found by cropping the pin marker to
                // its camera marker.
                PinModel.SourceMarker = SelectedPin.Marker.CropToCameraMarker();
                var channel = ChannelsProvider.FindAnyChannel(PinModel.SourceMarker);
                // Setting SelectedChannel re-enters OnPropertyChanged, and the second branch
                // writes that channel's marker to Model.SourceMarker.
                SelectedChannel = channel;
                // A pin named Door on channel Cam1 gives "Door (Cam1)"; when no channel is found
                // it gives "Door ()".
                SourceName = SelectedPin.Name + " (" + SelectedChannel?.Name + ")";
            }
            else
            {
                // Clearing the pin clears only the display name; the model markers and
                // SelectedChannel keep their values.
                SourceName = null;
            }
        }
        if (e.PropertyName == nameof(SelectedChannel))
        {
            // A null channel leaves Model.SourceMarker unchanged.
            if (SelectedChannel is not null)
                Model.SourceMarker = SelectedChannel.Marker;
        }
    }
}
