/*
 * Backs a person-checkpoint settings panel as a Catel view model that mirrors display options of
 * an event feed and a feed widget. The constructor stores the feed, then builds a channels view
 * model and gives it a command for adding channels. InitializeAsync builds the conditions view
 * model once and loads its conditions. Added channels are handed to those conditions. CloseAsync
 * disposes the lifetime that was passed to that load.
 */
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed;
using TelreRex.EventFeed.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.PersonCheckpoint.ViewModels;

public class PersonCheckpointSettingsViewModel : ViewModelBase
{
    /// <summary>
    /// Catel keeps this value and the feed's IsListViewMode in sync through the EventFeed model
    /// property.
    /// </summary>
    [ViewModelToModel(nameof(EventFeed), nameof(IEventFeed.IsListViewMode))]
    public bool IsListViewMode
    {
        get => GetValue<bool>(IsListViewModeProperty);
        set => SetValue(IsListViewModeProperty, value);
    }
    
    /// <summary>
    /// Mapped to the Widget model, not to EventFeed, so it has no source until Widget is assigned
    /// from outside; the constructor leaves Widget unset.
    /// </summary>
    [ViewModelToModel(nameof(Widget), nameof(IFeedWidget.DeviceListWidth))]
    public double DeviceListWidth
    {
        get => GetValue<double>(DeviceListWidthProperty);
        set => SetValue(DeviceListWidthProperty, value);
    }
    
    /// <summary>
    /// Has no setter, so only the Catel model mapping writes this value.
    /// </summary>
    [ViewModelToModel(nameof(EventFeed), nameof(IEventFeed.CanAddAnalytics))]
    public bool CanAddAnalytics
    {
        get => GetValue<bool>(CanAddAnalyticsProperty);
    }
    
    /// <summary>
    /// With SupportIEditableObject off, Catel does not call BeginEdit, EndEdit or CancelEdit on the
    /// widget.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public IFeedWidget Widget
    {
        get => GetValue<IFeedWidget>(WidgetProperty);
        set => SetValue(WidgetProperty, value);
    }

    /// <summary>
    /// Private, yet it serves as the model for the feed mappings on this class; it is set once in
    /// the constructor.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    private IEventFeed EventFeed
    {
        get => GetValue<IEventFeed>(EventFeedProperty);
        set => SetValue(EventFeedProperty, value);
    }
    
    [ViewModelToModel(nameof(EventFeed), nameof(IEventFeed.NeedShowAlert))]
    public bool NeedShowAlert
    {
        get => GetValue<bool>(NeedShowAlertProperty);
        set => SetValue(NeedShowAlertProperty, value);
    }

    public PersonCheckpointConditionsViewModel RulesViewModel
    {
        get => GetValue<PersonCheckpointConditionsViewModel>(RulesViewModelProperty);
        private set => SetValue(RulesViewModelProperty, value);
    }

    public ChannelsViewModel ChannelsVm
    {
        get => GetValue<ChannelsViewModel>(ChannelsVmProperty);
        private set => SetValue(ChannelsVmProperty, value);
    }
    
    [ViewModelToModel(nameof(EventFeed), nameof(IEventFeed.IsAutoAnimating))]
    public bool IsAutoAnimating
    {
        get => GetValue<bool>(IsAutoAnimatingProperty);
        set => SetValue(IsAutoAnimatingProperty, value);
    }
    
    [ViewModelToModel(nameof(EventFeed), nameof(IEventFeed.MaxFaceTrackCount))]
    public int MaxFaceTrackCount
    {
        get => GetValue<int>(MaxFaceTrackCountProperty);
        set => SetValue(MaxFaceTrackCountProperty, value);
    }

    private IViewModelFactory ViewModelFactory { get; }

    /// <summary>
    /// Its Token is passed to the conditions load, and CloseAsync disposes it.
    /// </summary>
    private readonly Lifetime _lifeTime = new ();
    
    public PersonCheckpointSettingsViewModel(IEventFeed eventFeed, IViewModelFactory viewModelFactory)
    {
        // Both arguments are checked first, because the factory is used later in this constructor.
        EventFeed = eventFeed ?? throw new System.ArgumentNullException(nameof(eventFeed));
        ViewModelFactory = viewModelFactory ?? throw new System.ArgumentNullException(nameof(viewModelFactory));
        ChannelsVm = ViewModelFactory.CreateViewModel<ChannelsViewModel>();
        // The channels view model runs this command; the label comes from the localized
        // AddToEventFeed text.
        ChannelsVm.ChannelConnectCommand = new Command<IServerChannel>(AddChannel, CanAddChannel, 
            Global.Language.AddToEventFeed);
    }
    
    protected override async Task InitializeAsync()
    {
        // The null check means a second InitializeAsync neither rebuilds the conditions view model
        // nor reloads its conditions.
        if (RulesViewModel is null)
        {
            RulesViewModel = ViewModelFactory.CreateViewModel<PersonCheckpointConditionsViewModel>();
            await RulesViewModel.UpdateConditionsAsync(_lifeTime.Token);
        }
        
        // The base initialization runs only after the conditions have loaded.
        await base.InitializeAsync();
    }

    private void AddChannel(IServerChannel channel)
    {
        // Relies on RulesViewModel from InitializeAsync; the returned task is handed to
        // TaskWatcher with a message instead of being awaited.
        TaskWatcher.Watch(RulesViewModel.AddChannel(channel), "Can't create condition settings!!!");
    }

    private bool CanAddChannel(IServerChannel channel)
    {
        // A null channel is rejected before it reaches the helper check.
        return channel is not null && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel);
    }
    
    protected override Task CloseAsync()
    {
        // Disposed before base closing, while this view model is still open.
        _lifeTime.Dispose();

        return base.CloseAsync();
    }

    /// <summary>
    /// Catel GetValue and SetValue need these registered PropertyData fields to store and fetch
    /// each property value.
    /// </summary>
    public static readonly PropertyData ChannelsVmProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, ChannelsViewModel>(x => x.ChannelsVm);

    public static readonly PropertyData EventFeedProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, IEventFeed>(x => x.EventFeed);

    public static readonly PropertyData WidgetProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, IFeedWidget>(x => x.Widget);

    public static readonly PropertyData DeviceListWidthProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, double>(x => x.DeviceListWidth);

    public static readonly PropertyData RulesViewModelProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, PersonCheckpointConditionsViewModel>(x => x.RulesViewModel);

    public static readonly PropertyData IsAutoAnimatingProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, bool>(x => x.IsAutoAnimating);

    public static readonly PropertyData MaxFaceTrackCountProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, int>(x => x.MaxFaceTrackCount);

    public static readonly PropertyData IsListViewModeProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, bool>(x => x.IsListViewMode);

    public static readonly PropertyData CanAddAnalyticsProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, bool>(x => x.CanAddAnalytics);

    public static readonly PropertyData NeedShowAlertProperty =
        RegisterProperty<PersonCheckpointSettingsViewModel, bool>(x => x.NeedShowAlert);
}
