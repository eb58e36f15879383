/*
 * Wraps an alarm entry with a restartable countdown and raises TimeIsUp when it elapses.
 * LaunchTimer swaps in a fresh nested timer under a lock, disposing any previous one, so only the
 * latest duration is live. The nested timer records its start time to report TimeLeft and invokes
 * the owner's callback, which in turn raises the public event. Dispose stops whichever timer is
 * current.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.Models;

/// <summary>
/// 报警通道
/// </summary>
public sealed class AlarmChannelTimer : AlarmChannel, IDisposable
{
    private readonly object _locker = new object();
    private AlarmTimer? _alarmTimer;

    public event EventHandler? TimeIsUp;

    public TimeSpan AlarmTime { get; private set; }

    /// <summary>
    /// Reads the current countdown, so it reflects the most recent LaunchTimer call.
    /// </summary>
    public TimeSpan TimeLeft => this._alarmTimer.TimeLeft;

    public AlarmChannelTimer(IServerChannel channel, MarkerEvent ev) : base(channel, ev) { }

    public void LaunchTimer(TimeSpan alarmTime)
    {
        lock (_locker)
        {
            // The old timer is disposed before replacement so an earlier countdown cannot still
            // raise TimeIsUp.
            this._alarmTimer?.Dispose();
            this.AlarmTime = alarmTime;
            this._alarmTimer = new AlarmTimer(alarmTime, TimeEnded);
        }
    }

    private void TimeEnded()
    {
        OnTimeIsUp();
    }

    private void OnTimeIsUp()
    {
        this.TimeIsUp?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        lock (_locker)
        {
            this._alarmTimer?.Dispose();
        }
    }

    /// <summary>
    /// 报警时间
    /// </summary>
    private sealed class AlarmTimer : IDisposable
    {
        private readonly DateTime _startTime;
        private readonly TimeSpan _timerTimeSpan;
        private readonly Action _timeEnded;

        private readonly Timer _timer;

        public TimeSpan TimeLeft
        {
            get
            {
                // Uses wall-clock time. For example, a 10 s span queried 4 s after start gives 6
                // s, and a query after expiry gives a negative value.
                var dateDiff = DateTime.Now - this._startTime;

                return this._timerTimeSpan - dateDiff;
            }
        }

        public AlarmTimer(TimeSpan timerTimeSpan, Action timeEnded)
        {
            this._timerTimeSpan = timerTimeSpan;
            this._timeEnded = timeEnded ?? throw new ArgumentNullException(nameof(timeEnded));
            this._startTime = DateTime.Now;
            // Due time and period are both the span, so the callback repeats every span until
            // disposed, not just once.
            this._timer = new Timer(OnTimer, null, timerTimeSpan, timerTimeSpan);
        }

        private void OnTimer(object? _)
        {
            _timeEnded.Invoke();
        }

        public void Dispose()
        {
            this._timer?.Dispose();
        }
    }
}
