/*
 * Backs the server's automation-events settings screen. It loads the macro list, a snapshot of the
 * video channels and their input pins, and an editable event-settings model from the descriptor's
 * server, then shows the model's user, timer, camera and camera-pin event lists. The add commands
 * need InitializeAsync to have assigned Model first, and camera-pin events are shown through
 * per-item view models built from the model's list. One cancellation source links loading and
 * saving to the descriptor's lifetime: Stopped cancels it, Restarted disposes and reloads
 * everything, and CloseAsync detaches handlers and disposes what the instance owns. Channel lookup
 * data is rebuilt whenever the server's channel collection reports a change.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using System.Collections.Specialized;
using TelreRex.Configurator.SDK;
using System.Linq.Expressions;
using MaterialDesignThemes.Wpf;
using System.Threading;
using TelreRex.ConfiguratorCore.Services;
using System.Collections.Generic;
using TelreRex.Settings.Automation;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels;

public class ServerEventsConfigurationsViewModel : ViewModelBase, ISettingsViewModel
{
    /// <summary>
    /// Wraps the model's CameraPinEvents in CameraPinEventSettingsViewModel items; it is recreated
    /// by each InitializeAsync and disposed on refresh and on close.
    /// </summary>
    private SynchronizedObservableCollection<CameraPinEventSettingsViewModel, CameraPinEventSettings>
        _cameraPinEvents;

    private readonly ServerEventsConfigurationsDescriptor _settingsDescriptor;
    /// <summary>
    /// Created by InitializeAsync when null, and set back to null by Stopped and CloseAsync after
    /// cancelling; while it is null, applying settings gets an already cancelled token.
    /// </summary>
    private CancellationTokenSource _lifetime;

    private readonly ITraceSystem _traceSystem;

    /// <summary>
    /// Relays collection changes of the server's VideoChannels so the channel lookup properties can
    /// be rebuilt.
    /// </summary>
    private readonly ChangeNotificationWrapper _serverChannelsNotifications;

    // Use the [Model] attribute to tell Catel which property is pointing to you model
    [Model(SupportIEditableObject = false)]
    public Configurator.SDK.Models.Servers.VideoServerSettings.Automation.ServerEventsSettings Model
    {
        get { return GetValue<Configurator.SDK.Models.Servers.VideoServerSettings.Automation.ServerEventsSettings>(ModelProperty); }
        private set { SetValue(ModelProperty, value); }
    }

    /// <summary>
    /// OneWay mapping copies the same-named model property into this view model; a value set here
    /// is not pushed back to the model.
    /// </summary>
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public ReadOnlyObservableCollection<EventSettings> AllEvents
    {
        get { return GetValue<ReadOnlyObservableCollection<EventSettings>>(AllEventsProperty); }
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public ObservableCollection<UserEventSettings> UserEvents
    {
        get { return GetValue<ObservableCollection<UserEventSettings>>(UserEventsProperty); }
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public ObservableCollection<TimerEventSettings> TimerEvents
    {
        get { return GetValue<ObservableCollection<TimerEventSettings>>(TimerEventsProperty); }
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public ObservableCollection<CameraEventSettings> CameraEvents
    {
        get { return GetValue<ObservableCollection<CameraEventSettings>>(CameraEventsProperty); }
    }

    public ReadOnlyObservableCollection<CameraPinEventSettingsViewModel> CameraPinEvents
    {
        get { return GetValue<ReadOnlyObservableCollection<CameraPinEventSettingsViewModel>>(CameraPinEventsProperty); }
        private set { SetValue(CameraPinEventsProperty, value); }
    }

    /// <summary>
    /// Mirrored from the model; it decides whether ApplySettingsCommand can run.
    /// </summary>
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasUnsavedChanges
    {
        get { return GetValue<bool>(HasUnsavedChangesProperty); }
    }

    /// <summary>
    /// Mirrored from the model; it decides whether RefreshSettingsCommand can run.
    /// </summary>
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasExternalChanges
    {
        get { return GetValue<bool>(HasExternalChangesProperty); }
    }

    public IReadOnlyList<int> MacrosIds
    {
        get { return GetValue<IReadOnlyList<int>>(MacrosIdsProperty); }
        private set { SetValue(MacrosIdsProperty, value); }
    }

    public IDictionary<int, string> MacrosNames
    {
        get { return GetValue<IDictionary<int, string>>(MacrosNamesProperty); }
        private set { SetValue(MacrosNamesProperty, value); }
    }

    public IReadOnlyList<string> ServerChannelsNames
    {
        get { return GetValue<IReadOnlyList<string>>(ServerChannelsNamesProperty); }
        private set { SetValue(ServerChannelsNamesProperty, value); }
    }

    public IReadOnlyList<int> ServerChannelsIds
    {
        get { return GetValue<IReadOnlyList<int>>(ServerChannelsIdsProperty); }
        private set { SetValue(ServerChannelsIdsProperty, value); }
    }

    /// <summary>
    /// Ids of channels that had at least one input pin when FillChannelsInfo last ran; the first
    /// one is the default channel for a new pin event.
    /// </summary>
    public IReadOnlyList<int> ServerChannelsWithInPinsIds
    {
        get { return GetValue<IReadOnlyList<int>>(ServerChannelsWithInPinsIdsProperty); }
        private set { SetValue(ServerChannelsWithInPinsIdsProperty, value); }
    }

    /// <summary>
    /// Pin names keyed by (channel id, pin id), so pin 2 of channel 5 is found under (5, 2).
    /// </summary>
    public IDictionary<(int channelId, int pinId), string> ServerChannelsPinsNames
    {
        get { return GetValue<IDictionary<(int channelId, int pinId), string>>(ServerChannelsPinsNamesProperty); }
        private set { SetValue(ServerChannelsPinsNamesProperty, value); }
    }

    public Command AddUserCommand { get; }
    public Command AddTimerCommand { get; }
    public Command AddCameraEventCommand { get; }
    public Command AddCameraPinEventCommand { get; }
    public Command<object> RemoveCommand { get; }
    public Command ApplySettingsCommand { get; }
    public Command RefreshSettingsCommand { get; }

    public SnackbarMessageQueue MessageQueue { get; }

    public ServerEventsConfigurationsViewModel(ServerEventsConfigurationsDescriptor descriptor,
        ITraceSystem traceSystem)
    {
        _settingsDescriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));

        MessageQueue = new SnackbarMessageQueue();

        // Subscribed in the constructor, so channel data is rebuilt on changes even before the
        // first load; CloseAsync removes this handler and the wrapper's own subscriptions.
        _serverChannelsNotifications = new ChangeNotificationWrapper(_settingsDescriptor.Server.VideoChannels);
        _serverChannelsNotifications.CollectionChanged += ServerChannelsNotificationsOnCollectionChanged;

        // The add commands are disabled while Model is null, which is before the first load
        // finishes and during a refresh.
        AddUserCommand = new Command(AddUserCommandExecute, () => Model != null);
        AddTimerCommand = new Command(AddTimerCommandExecute, () => Model != null);
        AddCameraEventCommand = new Command(AddCameraEventCommandExecute, () => Model != null);
        AddCameraPinEventCommand = new Command(AddCameraPinEventCommandExecute, () => Model != null);
        RemoveCommand = new Command<object>(RemoveCommandExecute);

        // When _lifetime is null, after Stopped or CloseAsync, an already cancelled token is
        // passed, so the save receives a cancellation request from the start.
        ApplySettingsCommand = new Command(async () => { await ExecuteApplySettingAsync(_lifetime?.Token ?? new CancellationToken(true)); }, () => HasUnsavedChanges);
        RefreshSettingsCommand = new Command(ExecuteRefresh, () => HasExternalChanges);

        _settingsDescriptor.Restarted += DescriptorOnRestarted;
        _settingsDescriptor.Stopped += DescriptorOnStopped;
    }

    protected override async Task InitializeAsync()
    {
        // Keeps the existing source on a refresh and makes a new one only after Stopped or
        // CloseAsync has cleared it.
        _lifetime ??= new CancellationTokenSource();

        var macroDescriptors = await _settingsDescriptor.Server.GetMacrosListAsync(_lifetime.Token);

        // Macro ids keep the server's order; ToDictionary throws if two macros share an id.
        MacrosIds = macroDescriptors.Select(desc => desc.Id).ToArray();
        MacrosNames = macroDescriptors.ToDictionary(desc => desc.Id, desc => desc.Name);

        // Channel data is filled before the model is created so the pin view models built below
        // get the current ServerChannelsWithInPinsIds.
        FillChannelsInfo();

        // The reporter hands the model's messages to the snackbar queue.
        var viewModel = await _settingsDescriptor.Server.CreateServerEventsSettingsAsync(
            new SDK.Models.Servers.VideoServerSettings.Automation.AutomationEventsSettingsReporter(MessageQueue.Enqueue),
            _lifetime.Token);

        // Assigning Model lets Catel fill the mapped collections and flags from it.
        Model = viewModel;

        // Each CameraPinEventSettings in the model's list gets a view model from
        // CreateCameraPinEventSettingsViewModel; the third argument is an empty callback.
        _cameraPinEvents = new SynchronizedObservableCollection<CameraPinEventSettingsViewModel, CameraPinEventSettings>(
            viewModel.CameraPinEvents,
            CreateCameraPinEventSettingsViewModel,
            item => { });
        CameraPinEvents = new ReadOnlyObservableCollection<CameraPinEventSettingsViewModel>(_cameraPinEvents);
    }

    private CameraPinEventSettingsViewModel CreateCameraPinEventSettingsViewModel(
        CameraPinEventSettings settigs)
    {
        // The item gets the channel-id list as it is now, and a later FillChannelsInfo assigns a
        // new array these items do not see; the pin callback instead reads the server's channels
        // on every call.
        return new CameraPinEventSettingsViewModel(settigs, ServerChannelsWithInPinsIds, channelId =>
        {
            var inputs = _settingsDescriptor.Server.VideoChannels
                            .FirstOrDefault(item => item.ChannelId == channelId)?.InPins;
            // An unknown channel id, or a channel with no InPins collection, yields an empty pin
            // list.
            if (inputs is null)
            {
                return Array.Empty<int>();
            }

            // Locks SyncRoot so the pins are not enumerated while other code holding the same lock
            // changes them; ToArray copies them inside the lock.
            lock (inputs.SyncRoot)
            {
                return inputs.Select(item => item.PinId).ToArray();
            }
        });
    }

    protected override Task CloseAsync()
    {
        // Handlers are detached before disposal so a channel change or a Restarted event cannot
        // start a reload on a closed view model.
        _serverChannelsNotifications.CollectionChanged -= ServerChannelsNotificationsOnCollectionChanged;
        _serverChannelsNotifications.UnsubscribeFromAllEvents();

        _settingsDescriptor.Restarted -= DescriptorOnRestarted;
        _settingsDescriptor.Stopped -= DescriptorOnStopped;

        MessageQueue.Dispose();

        // Cancelling ends any load or save that still holds the token.
        if (_lifetime != null)
        {
            _lifetime.Cancel();
            _lifetime.Dispose();
            _lifetime = null;
        }

        // Model and the pin collection can be null if loading never completed.
        Model?.Dispose();
        _cameraPinEvents?.Dispose();

        return base.CloseAsync();
    }

    private void ExecuteRefresh()
    {
        // Clearing Model disables the add commands until InitializeAsync assigns a new one.
        Model?.Dispose();
        Model = null;

        _cameraPinEvents?.Dispose();

        // The reload is not awaited; TaskWatcher receives the task together with a failure
        // message.
        TaskWatcher.Watch(InitializeAsync(), "ServerEventsConfigurationsViewModel.InitializeAsync() failed.");
    }

    private async Task ExecuteApplySettingAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Any exception, cancellation included, goes to the snackbar after the localized error
            // text and is not rethrown to the command.
            await Model.SaveAsync(_traceSystem.Trace, cancellationToken, false);
        }
        catch (Exception e)
        {
            MessageQueue.Enqueue($"{Localization.SetSettingError}: {e.Message}");
        }
    }

    private void DescriptorOnStopped(object sender, EventArgs e)
    {
        // Only cancels here; the InitializeAsync run by Restarted creates a new source.
        if (_lifetime != null)
        {
            _lifetime.Cancel();
            _lifetime.Dispose();
            _lifetime = null;
        }
    }

    private void DescriptorOnRestarted(object sender, EventArgs e)
    {
        ExecuteRefresh();
    }

    private void AddCameraPinEventCommandExecute()
    {
        // FirstOrDefault over ints gives 0 when no channel has input pins: ids [3, 7] give 3, an
        // empty list gives 0.
        var defaultChannelId = ServerChannelsWithInPinsIds.FirstOrDefault();

        var pinSettings = new CameraPinEventSettings(

            -1,
            EventBehavior.Reset,
            defaultChannelId,
            0,
            true);

        // Only the model list changes here; _cameraPinEvents builds the matching view model from
        // it.
        Model.CameraPinEvents.Add(pinSettings);
    }

    private void AddCameraEventCommandExecute()
    {
        var cameraEventSettings = new CameraEventSettings(

            -1,
            EventBehavior.Reset,
            0,
            CameraEventType.Alarm,
            CameraAnalyticsEventType.Unknown,
            true);

        Model.CameraEvents.Add(cameraEventSettings);
    }

    private void AddTimerCommandExecute()
    {
        // A new timer takes the current local time of day and the EachDay period.
        var timerSettings = new TimerEventSettings(
            -1,
            EventBehavior.Reset,
            DateTime.Now.TimeOfDay,
            TimerEventPeriod.EachDay);

        Model.TimerEvents.Add(timerSettings);
    }

    private void AddUserCommandExecute()
    {
        // Picks the smallest non-negative id that no user event uses: ids {0, 1, 3} give 2, and no
        // events give 0. Each candidate scans the whole list, so the cost grows with the square of
        // the count.
        var id = Enumerable.Range(0, int.MaxValue).FirstOrDefault(i => Model.UserEvents.All(@event => @event.Id != i));
        var settings = new UserEventSettings(
            -1,
            EventBehavior.Reset,
            id,
            AccessLevel.MaxUserLevel);

        Model.UserEvents.Add(settings);
    }

    private void RemoveCommandExecute(object arg)
    {
        // Dispatches on the runtime type; any other argument, null included, is ignored.
        switch (arg)
        {
            case UserEventSettings user:
                Model.UserEvents.Remove(user);
                break;

            case TimerEventSettings timerEvent:
                Model.TimerEvents.Remove(timerEvent);
                break;

            case CameraEventSettings cameraEvent:
                Model.CameraEvents.Remove(cameraEvent);
                break;

            case CameraPinEventSettingsViewModel viewModel:
                // Pin events arrive as view models, so their underlying settings object is removed
                // from the model.
                Model.CameraPinEvents.Remove(viewModel.Model);
                break;
        }
    }

    /// <summary>
    /// Rebuilds all four channel lookups from the live VideoChannels, assigning a new snapshot to
    /// each property so bindings see a change.
    /// </summary>
    private void FillChannelsInfo()
    {
        ServerChannelsNames = _settingsDescriptor.Server.VideoChannels.Select(cam => cam.Name).ToArray();
        ServerChannelsIds = _settingsDescriptor.Server.VideoChannels.Select(cam => cam.ChannelId).ToArray();
        ServerChannelsWithInPinsIds = _settingsDescriptor.Server.VideoChannels
            .Where(cam => cam.InPins.Count > 0)
            .Select(cam => cam.ChannelId)
            .ToArray();

        var channelsPinsNames = new Dictionary<(int channelId, int pinId), string>();
        foreach (var channel in _settingsDescriptor.Server.VideoChannels)
        {
            if (channel.InPins.Count > 0)
            {
                // Pins are enumerated under the collection's SyncRoot, as in
                // CreateCameraPinEventSettingsViewModel.
                lock (channel.InPins.SyncRoot)
                {
                    foreach (var inPin in channel.InPins)
                    {
                        // Dictionary.Add throws ArgumentException if a channel lists the same pin
                        // id twice.
                        channelsPinsNames.Add((channel.ChannelId, inPin.PinId), inPin.Name);
                    }
                }
            }
        }

        ServerChannelsPinsNames = channelsPinsNames;
    }

    private void ServerChannelsNotificationsOnCollectionChanged(object sender,
        NotifyCollectionChangedEventArgs e)
    {
        // Every kind of change, whether add, remove or reset, triggers a full rebuild.
        FillChannelsInfo();
    }

    /// <summary>
    /// Catel registrations behind the GetValue and SetValue calls above; each expression names the
    /// property it backs.
    /// </summary>
    public static readonly PropertyData ModelProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, Configurator.SDK.Models.Servers.VideoServerSettings.Automation.ServerEventsSettings>(x => x.Model);

    public static readonly PropertyData AllEventsProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, ReadOnlyObservableCollection<EventSettings>>(x => x.AllEvents);

    public static readonly PropertyData UserEventsProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, ObservableCollection<UserEventSettings>>(x => x.UserEvents);

    public static readonly PropertyData TimerEventsProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, ObservableCollection<TimerEventSettings>>(x => x.TimerEvents);

    public static readonly PropertyData CameraEventsProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, ObservableCollection<CameraEventSettings>>(x => x.CameraEvents);

    public static readonly PropertyData CameraPinEventsProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, ReadOnlyObservableCollection<CameraPinEventSettingsViewModel>>(x => x.CameraPinEvents);

    public static readonly PropertyData HasUnsavedChangesProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, bool>(x => x.HasUnsavedChanges);

    public static readonly PropertyData HasExternalChangesProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, bool>(x => x.HasExternalChanges);

    public static readonly PropertyData MacrosIdsProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, IReadOnlyList<int>>(x => x.MacrosIds);

    public static readonly PropertyData MacrosNamesProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, IDictionary<int, string>>(x => x.MacrosNames);

    public static readonly PropertyData ServerChannelsNamesProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, IReadOnlyList<string>>(x => x.ServerChannelsNames);

    public static readonly PropertyData ServerChannelsIdsProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, IReadOnlyList<int>>(x => x.ServerChannelsIds);

    public static readonly PropertyData ServerChannelsWithInPinsIdsProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, IReadOnlyList<int>>(x => x.ServerChannelsWithInPinsIds);

    public static readonly PropertyData ServerChannelsPinsNamesProperty =
        RegisterProperty<ServerEventsConfigurationsViewModel, IDictionary<(int channelId, int pinId), string>>(x => x.ServerChannelsPinsNames);
}
