/*
 * Connects the enabled video channels to the external "Orion" system: outgoing messages report
 * camera attach and detach, signal loss, alarm and recording mode, and incoming callbacks switch
 * recording or show and hide camera views. Enable either waits for a local mail slot's Started,
 * Alive and Closed events, when no remote host is given, or starts at once on a background task.
 * Those signals drive DestroyInteraction and CreateInteraction, which build or tear down the
 * interaction object and one ChannelState per descriptor. While the interaction exists, change
 * notifications from the enabled channel collection keep those states in step. Shared state
 * (States, _interaction, IsEnabled) is changed under _syncRoot.
 */
using System.Collections.Specialized;
using Catel.Data;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Integration;

namespace TelreRex.Client.Integration.Orion;

public class OrionIntegration : NotifyObject, IExternalSystemIntegration, IOrionEventsListener
{
    /// <summary>
    /// Pairs a local channel Marker with the camera number used on the Orion side; IndexInOrion is
    /// the key for incoming camId lookups and for every outgoing camera message.
    /// </summary>
    public interface IChannelDescriptor
    {
        Marker Marker { get; }
        int IndexInOrion { get; }
    }

    private OrionStatus _status;
    private readonly IOrionEventsDispatcher _orionEventsDispatcher;
    private readonly ISettingsStorage _settingsStorage;
    private readonly IAppEventsLog _log;
    private readonly IChannelsProvider _channelsProvider;
    /// <summary>
    /// Created only when Enable gets an empty remote host; Disable unhooks and disposes it.
    /// </summary>
    private OrionMailSlot? _mailSlot;
    /// <summary>
    /// Non-null only from a successful CreateInteraction until DestroyInteraction or
    /// OnOrionDestroy; SendCamera does nothing while it is null.
    /// </summary>
    private OrionComInteraction? _interaction;
    private readonly ChangeNotificationWrapper _channelsNotifications;
    /// <summary>
    /// Pending configuration set by Enable; it is copied to the public RemoteHost and Channels only
    /// when CreateInteraction succeeds, so those reflect the last active setup.
    /// </summary>
    private string _remoteHost = null!;
    private IReadOnlyList<IChannelDescriptor> _channels = null!;
    private const string NameForLog = "Орион";
    public OrionStatus Status
    {
        get => _status;
        private set => SetProperty(ref _status, value);
    }
    public bool IsDiagnosticEnabled { get; set; }
    public bool IsEnabled { get; private set; }
    public string RemoteHost { get; private set; } = string.Empty;
    public IReadOnlyList<IChannelDescriptor> Channels { get; private set; } = Array.Empty<IChannelDescriptor>();

    /// <summary>
    /// Runtime mirror of one descriptor; IsAttached is true only while a matching enabled channel
    /// exists and the attached message has been sent.
    /// </summary>
    private class ChannelState
    {
        public IChannelDescriptor Descriptor { get; }
        public bool IsAttached { get; set; }
        public bool IsSignalLost { get; set; }
        public bool HasAlarm { get; private set; }
        public IChannelRecordingModeManager? ChannelRecordingModeManager { get; set; }

        public ChannelState(IChannelDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        /// <summary>
        /// True when the incoming alarm flag differs from the stored one, meaning an alarm start or
        /// end must be reported.
        /// </summary>
        public bool CheckAlarmChanged(bool channelHasAlarm) => HasAlarm != channelHasAlarm;
        public void StartAlarm() => HasAlarm = true;
        public void StopAlarm() => HasAlarm = false;
    }

    /// <summary>
    /// Replaced as a whole rather than edited, always under _syncRoot; holds one entry per
    /// descriptor in Channels order.
    /// </summary>
    private IReadOnlyList<ChannelState> States { get; set; } = Array.Empty<ChannelState>();
    /// <summary>
    /// Last monitor ids received from OnMonitorShow and OnMonitorHide; they stay -1 until such an
    /// event arrives and are reused by every later camera show or hide.
    /// </summary>
    private int _monitorIdForShow = -1;
    private int _monitorIdForHide = -1;
    private readonly object _syncRoot = new();

    public OrionIntegration(IOrionEventsDispatcher orionEventsDispatcher,
        IUserSettingsStorage settingsStorage,
        IAppEventsLog log, 
        IChannelsProvider channelsProvider,
        KnownTypesDictionary knownTypesDictionary)
    {
        _orionEventsDispatcher = orionEventsDispatcher ?? throw new ArgumentNullException(nameof(orionEventsDispatcher));
        _settingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        _log = log ?? throw new ArgumentNullException(nameof(log));
        _channelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        // Created once over EnabledChannels; its handlers are attached only while an interaction
        // exists, and Dispose drops all subscriptions.
        _channelsNotifications = new ChangeNotificationWrapper(_channelsProvider.EnabledChannels);
        if (knownTypesDictionary == null) throw new ArgumentNullException(nameof(knownTypesDictionary));
        knownTypesDictionary.AddDescriptors(
            new KnownTypeDescriptor(typeof(OrionSettings.ChannelDescriptor), typeof(OrionSettings.ChannelDescriptor)));
    }

    /// <summary>
    /// The work is synchronous; when the stored settings are disabled nothing starts and Status
    /// keeps its current value.
    /// </summary>
    public Task InitAsync(CancellationToken cancellationToken)
    {
        var settings = OrionSettings.Read(_settingsStorage);
        IsDiagnosticEnabled = settings.IsDiagnosticEnabled;
        if (settings.IsEnabled)
        {
            Enable(settings.RemoteHost, settings.Channels);
        }
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        // Disable runs first so channels are detached and recording modes restored before the
        // notification wrapper is released.
        Disable();
        _channelsNotifications.UnsubscribeFromAllEvents();
    }

    public void Disable()
    {
        // Handlers are removed before disposal, so a late Closed or Alive from the mail slot
        // cannot re-enter Destroy or Create.
        if (_mailSlot != null)
        {
            _mailSlot.Started -= MailSlotOnStarted;
            _mailSlot.Alive -= MailSlotOnAlive;
            _mailSlot.Closed -= MailSlotOnClosed;
            _mailSlot.Dispose();
            _mailSlot = null;
        }
        DestroyInteraction();
        // Set last, replacing the WaitingForSignal that DestroyInteraction assigns.
        Status = OrionStatus.Disabled;
    }

    public void Enable(string remoteHost, IReadOnlyList<IChannelDescriptor> channels)
    {
        _remoteHost = remoteHost;
        _channels = channels;
        _log.Trace(Markers.System, string.Format(Language.PendingForOrionToBeStarted, NameForLog));
        // Empty host means local mode, which waits for the mail slot to report Started or Alive;
        // any other host is treated as already started and initialized on a thread-pool task.
        if (string.IsNullOrEmpty(remoteHost))
        {
            _mailSlot = new OrionMailSlot(DebugLog);
            _mailSlot.Started += MailSlotOnStarted;
            _mailSlot.Alive += MailSlotOnAlive;
            _mailSlot.Closed += MailSlotOnClosed;
        }
        else
        {
            Task.Factory.StartNew(() => MailSlotOnStarted(this, EventArgs.Empty));
        }
        Status = OrionStatus.WaitingForSignal;
    }

    private void DestroyInteraction()
    {
        // The guard makes repeated teardown a no-op, for example Closed arriving after Disable.
        if (!IsEnabled) return;
        DebugLog(string.Format(Language.ExternalSystemDestroyBegin, NameForLog));
        Status = OrionStatus.WaitingForSignal;
        // Notifications are unhooked first so no collection change can attach a channel while
        // states are cleared.
        _channelsNotifications.CollectionChanged -= ChannelsNotificationsOnCollectionChanged;
        _channelsNotifications.CollectionItemPropertyChanged -= ChannelsNotificationsOnCollectionItemPropertyChanged;
        lock (_syncRoot)
        {
            IsEnabled = false;
            // Detach runs before _interaction is disposed and cleared, so the detached messages
            // can still be sent.
            Detach(States);
            States = Array.Empty<ChannelState>();
            _interaction?.Dispose();
            _interaction = null;
        }
    }

    private void CreateInteraction()
    {
        // The guard makes repeated Alive signals harmless; only the first one after a teardown
        // builds an interaction.
        if (IsEnabled) return;
        DebugLog(string.Format(Language.ExternalSystemInitializationBegin, NameForLog));
        Status = OrionStatus.Initializing;
        OrionComInteraction interaction;
        try
        {
            var localIpAddress = GetLocalIpAddress();
            if (localIpAddress == null)
            {
                // Any failure, including no usable local IPv4 address, is logged and leaves
                // IsEnabled false with Status WaitingForSignal, so the next Alive or Started
                // signal retries.
                throw new Exception(Language.GetLocalIpAddressFailed);
            }
            interaction = new OrionComInteraction(localIpAddress, _remoteHost, this, DebugLog);
        }
        catch (Exception exception)
        {
            _log.Error(Markers.System, 
                string.Format(Language.ExternalSystemInitializationError, NameForLog, exception.Message), exception: exception);
            Status = OrionStatus.WaitingForSignal;
            return;
        }
        lock (_syncRoot)
        {
            _interaction = interaction;
            Channels = _channels;
            RemoteHost = _remoteHost;
            IsEnabled = true;
            // A fresh state is built for every configured descriptor, but only those whose Marker
            // resolves to an enabled channel are attached; the rest wait for a collection Add.
            States = Channels.Select(desc => new ChannelState(desc)).ToArray();
            Attach(States.Select(s => (State: s, Channel: _channelsProvider.FindEnabledChannel(s.Descriptor.Marker))).Where(item => item.Channel != null));
        }
        _log.Trace(Markers.System, string.Format(Language.ExternalSystemInitializationSuccess, NameForLog));
        // Subscribed after States is ready, so change handlers never see a half-built list.
        _channelsNotifications.CollectionChanged += ChannelsNotificationsOnCollectionChanged;
        _channelsNotifications.CollectionItemPropertyChanged += ChannelsNotificationsOnCollectionItemPropertyChanged;
        Status = OrionStatus.Initialized;
    }

    private void MailSlotOnClosed(object? sender, EventArgs e)
    {
        DestroyInteraction();
    }

    private void MailSlotOnAlive(object? sender, EventArgs e)
    {
        // Alive is a heartbeat: it creates the interaction only if none exists.
        CreateInteraction();
    }

    private void MailSlotOnStarted(object? sender, EventArgs e)
    {
        // Started forces a full restart, tearing down any existing interaction first.
        DestroyInteraction();
        CreateInteraction();
    }

    private void Attach(IEnumerable<(ChannelState State, IServerChannel Channel)> states)
    {
        foreach (var (state, channel) in states)
        {
            // Signal and alarm flags are snapshotted from the live channel; StopAlarm then
            // StartAlarm sets HasAlarm to the channel's current value.
            state.IsAttached = true;
            state.IsSignalLost = channel.IsNoSignal;
            state.StopAlarm();
            if (channel.HasAlarm)
            {
                state.StartAlarm();
            }
            var camIndex = state.Descriptor.IndexInOrion;
            SendCamera(camIndex, (interaction, camId) => interaction.SendCameraAttached(camId));
            IChannelRecordingModeManager recordingModeManager;
            try
            {
                recordingModeManager = channel.CreateRecordingModeManager(DebugLog);
            }
            catch (NotSupportedException)
            {
                continue;
            }
            state.ChannelRecordingModeManager = recordingModeManager;
            recordingModeManager.CurrentTimezoneChanged += ManagerOnCurrentTimezoneChanged;
            recordingModeManager.PermanentRecordingModeChanged += ManagerOnPermanentRecordingModeChanged;
            // Reports the initial recording state: any mode other than Off sends record-on.
            SendCameraRecordingMode(recordingModeManager.GetPermanentRecordingModeForCurrentTimezone(), camIndex);
            if (state.IsSignalLost)
            {
                SendCamera(state.Descriptor.IndexInOrion, (interaction, camIndex) => interaction.SendCameraSignalLost(camIndex));
            }
            if (state.HasAlarm)
            {
                SendCamera(state.Descriptor.IndexInOrion, (interaction, camIndex) => interaction.SendCameraAlarmStart(camIndex));
            }
        }
    }

    private void Detach(IEnumerable<ChannelState> states)
    {
        // Unattached states are skipped, so detaching a channel twice sends only one detached
        // message.
        foreach (var state in states.Where(item => item.IsAttached))
        {
            state.IsAttached = false;
            if (state.ChannelRecordingModeManager != null)
            {
                state.ChannelRecordingModeManager.CurrentTimezoneChanged -= ManagerOnCurrentTimezoneChanged;
                state.ChannelRecordingModeManager.PermanentRecordingModeChanged -= ManagerOnPermanentRecordingModeChanged;
                // The permanent mode is restored before the manager is disposed.
                state.ChannelRecordingModeManager.RestorePermanentRecordingMode();
                state.ChannelRecordingModeManager.Dispose();
                state.ChannelRecordingModeManager = null;
            }
            SendCamera(state.Descriptor.IndexInOrion, (interaction, camId) => interaction.SendCameraDetached(camId));
        }
    }

    private void ManagerOnPermanentRecordingModeChanged(object? sender, VideoRecordingMode mode)
    {
        lock (_syncRoot)
        {
            var manager = (IChannelRecordingModeManager)sender!;
            // The manager is matched back to its state through the channel Marker; when no state
            // matches, the change is dropped.
            var state = States.FirstOrDefault(s => s.Descriptor.Marker == manager.Channel.Marker);
            if (state != null)
            {
                SendCameraRecordingMode(mode, state.Descriptor.IndexInOrion);
            }
        }
    }

    private void ManagerOnCurrentTimezoneChanged(object? sender, int currentTimezone)
    {
        lock (_syncRoot)
        {
            var manager = (IChannelRecordingModeManager)sender!;
            var state = States.FirstOrDefault(s => s.Descriptor.Marker == manager.Channel.Marker);
            if (state != null)
            {
                // A timezone change re-reads the permanent mode for the new timezone and resends
                // record-on or record-off.
                SendCameraRecordingMode(manager.GetPermanentRecordingModeForCurrentTimezone(), state.Descriptor.IndexInOrion);
            }
        }
    }

    private void DebugLog(string message)
    {
        // Diagnostic messages are written at Error level, prefixed with the system name and ended
        // with a period, only while IsDiagnosticEnabled is set.
        if (IsDiagnosticEnabled)
        {
            _log.Error(Markers.System, $"[{NameForLog}] {message}.");
        }
    }

    private void SendCameraRecordingMode(VideoRecordingMode mode, int indexInOrion)
    {
        // Only Off maps to record-off; for example Archive sends record-on.
        var action = mode != VideoRecordingMode.Off 
            ? new Action<OrionComInteraction, int>((interaction, camId) => interaction.SendCameraRecordOn(camId)) 
            : new Action<OrionComInteraction, int>((interaction, camId) => interaction.SendCameraRecordOff(camId));
        SendCamera(indexInOrion, action);
    }

    /// <summary>
    /// Send errors are logged and swallowed, so one failed message does not stop an Attach or
    /// Detach loop midway.
    /// </summary>
    private void SendCamera(int camIndex, Action<OrionComInteraction, int> sendAction)
    {
        try
        {
            if (_interaction == null) return;
            sendAction(_interaction, camIndex);
        }
        catch (Exception exception)
        {
            _log.Error(Markers.System, 
                string.Format(Language.ExternalSystemCommunicationError, NameForLog, exception.Message), exception: exception);
        }
    }

    private void ChannelsNotificationsOnCollectionItemPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        var channel = (IServerChannel)sender!;
        // Alarm changes are reported on both edges, start and end, but only for attached states
        // whose flag actually changed.
        if (args.PropertyName == nameof(IServerChannel.HasAlarm))
        {
            lock (_syncRoot)
            {
                var state = States.FirstOrDefault(s => s.Descriptor.Marker == channel.Marker);
                if (state != null && state.IsAttached && state.CheckAlarmChanged(channel.HasAlarm))
                {
                    if (channel.HasAlarm)
                    {
                        state.StartAlarm();
                        SendCamera(state.Descriptor.IndexInOrion, 
                            (interaction, camIndex) => interaction.SendCameraAlarmStart(camIndex));
                    }
                    else
                    {
                        state.StopAlarm();
                        SendCamera(state.Descriptor.IndexInOrion,
                            (interaction, camIndex) => interaction.SendCameraAlarmEnd(camIndex));
                    }
                }
            }
        }
        else if (args.PropertyName == nameof(IServerChannel.IsNoSignal))
        {
            lock (_syncRoot)
            {
                var state = States.FirstOrDefault(s => s.Descriptor.Marker == channel.Marker);
                // A signal change updates the stored flag either way, but a message is sent only
                // when the signal is lost; regaining the signal sends nothing.
                if (state != null && state.IsAttached && state.IsSignalLost != channel.IsNoSignal)
                {
                    state.IsSignalLost = channel.IsNoSignal;
                    if (state.IsSignalLost)
                    {
                        SendCamera(state.Descriptor.IndexInOrion,
                            (interaction, camIndex) => interaction.SendCameraSignalLost(camIndex));
                    }
                }
            }
        }
    }

    private void ChannelsNotificationsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        switch (args.Action)
        {
            case NotifyCollectionChangedAction.Add:
                lock (_syncRoot)
                {
                    CaseAdd(args.NewItems!.Cast<IServerChannel>());
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                lock (_syncRoot)
                {
                    CaseRemove(args.OldItems!.Cast<IServerChannel>());
                }
                break;
            case NotifyCollectionChangedAction.Replace:
                lock (_syncRoot)
                {
                    CaseRemove(args.OldItems!.Cast<IServerChannel>());
                    CaseAdd(args.NewItems!.Cast<IServerChannel>());
                }
                break;
            // Move changes no membership, so nothing is sent.
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                lock (_syncRoot)
                {
                    // Reset detaches every state and reattaches those whose Marker still resolves
                    // to an enabled channel.
                    Detach(States);
                    Attach(States
                        .Select(s => (State: s, Channel: _channelsProvider.FindEnabledChannel(s.Descriptor.Marker)))
                        .Where(item => item.Channel != null));
                }
                break;
            default:
                return;
        }

        // Removed channels are mapped to their states by Marker; channels with no descriptor give
        // null and are filtered out.
        void CaseRemove(IEnumerable<IServerChannel> oldChannels) => Detach(
            oldChannels.Select(channel => States.FirstOrDefault(s => s.Descriptor.Marker == channel.Marker))
            .Where(item => item != null)!);
        // Only states not yet attached are used; a channel with no descriptor yields a null state,
        // which the property pattern rejects.
        void CaseAdd(IEnumerable<IServerChannel> newChannels) => Attach(newChannels.Select(channel =>
                (State: States.FirstOrDefault(s => s.Descriptor.Marker == channel.Marker)!, Channel: channel))
            .Where(item => item.State is { IsAttached: false }));
    }

    /// <summary>
    /// Scans interfaces that are up for non-loopback IPv4 addresses and returns the first
    /// DNS-eligible DHCP address at once. Otherwise the fallback is kept: the first
    /// non-DNS-eligible address, replaced by a DNS-eligible non-DHCP one. Example: a
    /// non-DNS-eligible address, then a static DNS-eligible one, then no DHCP address gives the
    /// static one.
    /// </summary>
    private static System.Net.IPAddress? GetLocalIpAddress()
    {
        System.Net.NetworkInformation.UnicastIPAddressInformation? second = null;
        foreach (var network in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            if (network.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up)
            {
                continue;
            }
            foreach (var address in network.GetIPProperties().UnicastAddresses)
            {
                if (address.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork ||
                    System.Net.IPAddress.IsLoopback(address.Address))
                {
                    continue;
                }
                if (!address.IsDnsEligible)
                {
                    second ??= address;
                    continue;
                }
                if (address.PrefixOrigin != System.Net.NetworkInformation.PrefixOrigin.Dhcp)
                {
                    // True when no fallback is stored or the stored one is not DNS-eligible; once
                    // a DNS-eligible static address is kept, later ones do not replace it.
                    if (!second?.IsDnsEligible ?? true)
                    {
                        second = address;
                    }
                    continue;
                }
                return address.Address;
            }
        }
        return second?.Address;
    }

    /// <summary>
    /// Unknown events and detector on or off events are accepted and ignored.
    /// </summary>
    void IOrionEventsListener.UnknownEvent(OrionEvents @event, OrionActions action, int camId)
    {
    }

    void IOrionEventsListener.OnDetectorOn(int camId)
    {
    }

    void IOrionEventsListener.OnDetectorOff(int camId)
    {
    }

    void IOrionEventsListener.OnRecordOn(int camId)
    {
        // Record-on from Orion forces Archive as the permanent mode; record-off restores the
        // channel's own permanent mode.
        SetPermanentRecordingMode(camId, m => m.SetPermanentRecordingMode(VideoRecordingMode.Archive));
    }

    void IOrionEventsListener.OnRecordOff(int camId)
    {
        SetPermanentRecordingMode(camId, m => m.RestorePermanentRecordingMode());
    }

    private void SetPermanentRecordingMode(int camId, Action<IChannelRecordingModeManager> setMode)
    {
        IChannelRecordingModeManager? manager = null;
        lock (_syncRoot)
        {
            // The state is looked up by Orion camera number; for an unknown camId, or a state with
            // no recording manager, nothing is applied.
            var state = States.FirstOrDefault(s => s.Descriptor.IndexInOrion == camId);
            if (state != null)
            {
                try
                {
                    manager = state.ChannelRecordingModeManager;
                    // Sends record-on to Orion for both the record-on and record-off paths before
                    // setMode runs.
                    SendCamera(camId, (interaction, camNo) => interaction.SendCameraRecordOn(camNo));
                }
                catch (Exception exception)
                {
                    _log.Error(Markers.System, $"[{NameForLog}] {Language.SetSettingError}: {exception.Message}.", exception: exception);
                }
            }
        }
        if (manager != null)
        {
            // Applied after the lock is released; a resulting PermanentRecordingModeChanged event
            // then reports the mode through its own handler.
            setMode(manager);
        }
    }

    void IOrionEventsListener.OnMonitorShow(int monitorId)
    {
        // Only remembered here; the next OnCameraShow uses it.
        _monitorIdForShow = monitorId;
    }

    void IOrionEventsListener.OnMonitorHide(int monitorId)
    {
        _monitorIdForHide = monitorId;
    }

    void IOrionEventsListener.OnCameraShow(int camId)
    {
        // Looks up the committed Channels list rather than States, so the view opens whether or
        // not the channel is attached, on the last shown monitor id, or -1 if none was received.
        var channel = Channels.FirstOrDefault(item => item.IndexInOrion == camId);
        if (channel != null)
        {
            _orionEventsDispatcher.ShowViewWithCamera(channel.Marker, _monitorIdForShow);
        }
    }

    void IOrionEventsListener.OnCameraHide(int camId)
    {
        // Same lookup as OnCameraShow, using the last monitor id received from OnMonitorHide.
        var channel = Channels.FirstOrDefault(item => item.IndexInOrion == camId);
        if (channel != null)
        {
            _orionEventsDispatcher.HideViewWithCamera(channel.Marker, _monitorIdForHide);
        }
    }

    void IOrionEventsListener.OnOrionDestroy()
    {
        // Drops the interaction but leaves IsEnabled and the attached states as they are, so later
        // sends are skipped until a Started signal runs a full teardown and rebuild.
        lock (_syncRoot)
        {
            _interaction?.Dispose();
            _interaction = null;
        }
    }
}
