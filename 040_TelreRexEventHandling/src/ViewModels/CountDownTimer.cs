using System.Windows.Threading;

namespace TelreRex.EventHandling.ViewModels;

/// <summary>
/// Counts down, once a second on the UI thread, the time left until an event's escalation
/// (its timestamp plus the escalation time) by the server's clock: local time plus the offset.
/// </summary>
public sealed class CountDownTimer : IDisposable
{
    private readonly TimeSpan _serverTimeOffset;
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(1) };
    private DateTime _end;

    public CountDownTimer(TimeSpan serverTimeOffset)
    {
        _serverTimeOffset = serverTimeOffset;
        _timer.Tick += (_, _) => Tick();
    }

    public event Action<TimeSpan>? CountDown;

    public event Action? Expired;

    public void Start(DateTime timestamp, TimeSpan escalateTime)
    {
        _end = timestamp + escalateTime;
        Tick();
        if (_end > DateTime.Now + _serverTimeOffset)
        {
            _timer.Start();
        }
    }

    public void Stop() => _timer.Stop();

    private void Tick()
    {
        var rest = _end - (DateTime.Now + _serverTimeOffset);
        if (rest > TimeSpan.Zero)
        {
            CountDown?.Invoke(rest);
            return;
        }

        _timer.Stop();
        Expired?.Invoke();
    }

    public void Dispose() => Stop();
}
