/*
 * Keeps the live set of channels in alarm, each with its own countdown. Alarm resolves a marker to
 * a server channel through the provider, then either extends an existing entry for that marker or
 * adds a new timed one. Entries leave the collection when their timer fires or through Hide and
 * HideAll. Timer callbacks run on thread-pool threads, so one lock guards the collection on every
 * path.
 */
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.Models;

/// <summary>
/// 报警使用的模型
/// </summary>
public sealed class AlarmMonitor : IAlarmMonitor, IAlarmMonitorProvider
{
    private readonly IChannelsProvider _channelsProvider;
    private readonly ObservableCollection<AlarmChannel> _alarmChannels;
    public ReadOnlyObservableCollection<AlarmChannel> AlarmChannels { get; }

    public  event Action<AnalyticsEvent>? EventChanging;

    readonly object _lock = new object();

    public AlarmMonitor(IChannelsProvider channelsProvider)
    {
        _channelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        _alarmChannels = new ObservableCollection<AlarmChannel>();
        this.AlarmChannels = new ReadOnlyObservableCollection<AlarmChannel>(this._alarmChannels);
    }

    /// <summary>
    /// 报警事件
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public void Alarm(Marker marker, MarkerEvent ev, TimeSpan forATime)
    {
        if (marker == null)
        {
            throw new ArgumentNullException(nameof(marker));
        }

        if (ev == null)
        {
            throw new ArgumentNullException(nameof(ev));
        }

        if (forATime <= TimeSpan.Zero)
        {
            throw new ArgumentException("Invalid TimeSpan parameter");
        }

        // A marker with no matching channel is ignored without error.
        var channel = this._channelsProvider.FindAnyChannel(marker);
        if (channel == null)
        {
            return;
        }

        lock (_lock)
        {
            // Entries are matched on the channel's marker, so repeated alarms for one marker reuse
            // a single entry.
            var alarmTimer = this._alarmChannels.FirstOrDefault(c => c.Channel.Marker == channel.Marker) as AlarmChannelTimer;

            if (alarmTimer is not null)
            {
                // For an existing entry only an AnalyticsEvent raises EventChanging, and the
                // stored Event is kept.
                if (ev is AnalyticsEvent analyticsEvent)
                {
                    EventChanging?.Invoke(analyticsEvent);
                }

                // The countdown is only extended and restarts at the full new duration. With 3 s
                // left and 10 s requested it restarts at 10 s; with 8 s left and 5 s requested it
                // stays as is.
                if (alarmTimer.TimeLeft < forATime)
                {
                    alarmTimer.LaunchTimer(forATime);
                }

                return;
            }

            var newAlarmChannelTimer = new AlarmChannelTimer(channel, ev);
            // The subscription and Add happen under the lock, so a callback that fires early waits
            // and cannot remove the entry before it is added.
            newAlarmChannelTimer.TimeIsUp += AlarmChannelTimerOnTimeIsUp;
            newAlarmChannelTimer.LaunchTimer(forATime);
            this._alarmChannels.Add(newAlarmChannelTimer);
        }
    }

    /// <summary>
    /// 移除
    /// </summary>
    public void Hide(Marker marker)
    {
        lock (_lock)
        {
            // The matches are copied to a list first because HideChannels removes items from the
            // collection being searched.
            var targetChannels = this._alarmChannels.Where(alarmChannel => alarmChannel.Channel.Marker == marker).ToList();
            HideChannels(targetChannels);
        }
    }

    public void HideAll()
    {
        lock (_lock)
        {
            var targetChannels = this._alarmChannels.ToList();
            HideChannels(targetChannels);
        }
    }

    private void HideChannels(IEnumerable<AlarmChannel> targetChannels)
    {
        // The lock is re-entrant, so calls from Hide and HideAll, which already hold it, proceed.
        // Every entry is cast to AlarmChannelTimer.
        lock (_lock)
        {
            foreach (var targetChannel in targetChannels)
            {
                ((AlarmChannelTimer)targetChannel).Dispose();
                this._alarmChannels.Remove(targetChannel);
            }
        }
    }

    /// <summary>
    /// Runs on expiry: it detaches, removes and disposes the entry so the repeating timer stops.
    /// Removing an entry that was already hidden has no effect.
    /// </summary>
    private void AlarmChannelTimerOnTimeIsUp(object? sender, EventArgs e)
    {
        lock (_lock)
        {
            var channelTimer = (AlarmChannelTimer)sender!;

            channelTimer.TimeIsUp -= AlarmChannelTimerOnTimeIsUp;

            this._alarmChannels.Remove(channelTimer);
            channelTimer.Dispose();
        }
    }
}
