/*
 * Relays one channel's analytics packets as VideoAnalytics events and keeps the server's detector
 * subscription in line with Mode. The constructor registers a callback with the channel's
 * AnalyticsMessagesProcessor under _subId. The subscribe request is sent when IsConnected changes
 * while connected, or when Mode changes while connected. Close removes the callback before sending
 * the unsubscribe request.
 */
using JetBrains.Annotations;
using TelreRex.Messaging;
using System;

namespace TelreRex.Realtime;

/// <summary>
/// Подписка на поток потоковых данных видеоаналитики.
/// </summary>
[PublicAPI]
public class RealtimeVideoAnalyticsSubscription : MediaConnection
{
    private DetectorSubscriptionMode _mode;
    /// <summary>
    /// A fresh Guid for each instance, so adding and closing the processor registration affects
    /// only this object's callback.
    /// </summary>
    private readonly Guid _subId = Guid.NewGuid();

    /// <summary>
    /// Пакет видеоаналитики был принят.
    /// </summary>
    public event EventHandler<VideoAnalyticsPacket> VideoAnalytics;

    /// <summary>
    /// Родительский канал.
    /// </summary>
    public TelreRexChannel ParentChannel { get; }

    /// <summary>
    /// Режим. Чтение и запись.
    /// </summary>
    public DetectorSubscriptionMode Mode
    {
        get => _mode;
        set => this.SetProperty(ref _mode, value);
    }

    public RealtimeVideoAnalyticsSubscription([NotNull] TelreRexChannel parentChannel, DetectorSubscriptionMode mode)
        : base(parentChannel.Server)
    {
        ParentChannel = parentChannel ?? throw new ArgumentNullException(nameof(parentChannel));
        Mode = mode;
        CreateSubscription();
    }

    protected override void OnPropertyChanged(string propertyName)
    {
        void CheckIsConnectedAndSubscribe()
        {
            if (IsConnected)
            {
                SubscribeDetectorCommand();
            }
        }

        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(IsConnected))
        {
            CheckIsConnectedAndSubscribe();
        }
        else if (propertyName == nameof(Mode))
        {
            // A new Mode is sent to the server if connected, and the callback is then registered
            // again so the processor uses the new Mode as well.
            CheckIsConnectedAndSubscribe();
            CloseSubscription();
            CreateSubscription();
        }
    }

    private void SubscribeDetectorCommand()
    {
        SendRequest(new SubscribeDetectorCommand(ParentChannel.ChannelID) { Mode = Mode });
    }

    private void CreateSubscription()
    {
        // VideoAnalytics is read for each packet, so handlers attached after registration still
        // receive packets.
        ParentChannel.AnalyticsMessagesProcessor.AddSubscription(_subId, e => VideoAnalytics?.Invoke(this, e), Mode);
    }

    private void CloseSubscription()
    {
        ParentChannel.AnalyticsMessagesProcessor.CloseSubscription(_subId);
    }

    protected override void Close(CloseReason reason, Exception exception)
    {
        CloseSubscription();
        SendRequest(new UnsubscribeDetectorCommand(ParentChannel.ChannelID));
        base.Close(reason, exception);
    }
}
