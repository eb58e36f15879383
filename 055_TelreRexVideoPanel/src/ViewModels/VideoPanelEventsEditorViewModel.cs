/*
 * Edits the event settings of the video panel profile that belongs to a widget. InitializeAsync
 * looks the profile up by the widget's ID and stores it in SelectedProfile. AddChannel and AddPin
 * then append new settings entries to that profile's Channels list, taking schedule and video
 * panel IDs from a fresh VideoPanelEmptySettings. Both add methods use SelectedProfile directly,
 * so they must run after initialization has set it.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;
using TelreRex.VideoPanel.Profile;
using TelreRex.VideoPanel.VideoPanelEvents;

namespace TelreRex.VideoPanel.ViewModels;

public class VideoPanelEventsEditorViewModel : ViewModelBase
{
    public static readonly PropertyData SelectedProfileProperty =
        RegisterProperty<VideoPanelEventsEditorViewModel, VideoPanelProfile>(x => x.SelectedProfile);

    public static readonly PropertyData WidgetProperty =
        RegisterProperty<VideoPanelEventsEditorViewModel, VideoPanelWidget>(x => x.Widget);

    public VideoPanelProfile SelectedProfile
    {
        get => GetValue<VideoPanelProfile>(SelectedProfileProperty);
        set => SetValue(SelectedProfileProperty, value);
    }

    /// <summary>
    /// Catel's Model attribute marks the widget as the model of this view model; with
    /// SupportIEditableObject off, its edits are not driven through IEditableObject.
    /// </summary>
    [Model(SupportIEditableObject = false)] private VideoPanelWidget Widget
    {
        get => GetValue<VideoPanelWidget>(WidgetProperty);
        set => SetValue(WidgetProperty, value);
    }

    private IVideoPanelProfilesService ProfilesService { get; }
    private IAnalyticsLinkService LinkService { get; }

    // ReSharper disable once UnusedMember.Global
    public VideoPanelEventsEditorViewModel(
        VideoPanelWidget widget,
        IVideoPanelProfilesService profilesService,
        IAnalyticsLinkService linkService)
    {
        Widget = widget ?? throw new ArgumentNullException(nameof(widget));
        ProfilesService = profilesService ?? throw new ArgumentNullException(nameof(profilesService));
        LinkService = linkService ?? throw new ArgumentNullException(nameof(linkService));
    }

    protected override System.Threading.Tasks.Task InitializeAsync()
    {
        // Whatever this lookup returns becomes the target of every later AddChannel or AddPin
        // call.
        SelectedProfile = ProfilesService.FindProfileByID(Widget.ID);
        return base.InitializeAsync();
    }

    public void AddChannel(IServerChannel channel)
    {
        var emptySettings = new VideoPanelEmptySettings();
        // This is the first event type offered by the channel's analytics modules, or a plain
        // alarm event type when they offer none.
        var eventType = VideoPanelInternalHelper.GetSuitableEventType(LinkService, channel);
        var model = new VideoPanelChannelSettings
        {
            SourceMarker = channel.Marker,
            ScheduleID = emptySettings.ScheduleID,
            VideoPanelID = emptySettings.VideoPanelID,
            EventType = eventType
        };
        SelectedProfile.Channels.Add(model);
    }

    public void AddPin(ICameraPin pin)
    {
        var emptySettings = new VideoPanelEmptySettings();
        var model = new VideoPanelPinSettings
        {
            PinMarker = pin.Marker,
            ScheduleID = emptySettings.ScheduleID,
            SourceMarker = pin.Marker?.CropToCameraMarker(),
            VideoPanelID = emptySettings.VideoPanelID,
        };
        SelectedProfile.Channels.Add(model);
    }
}
