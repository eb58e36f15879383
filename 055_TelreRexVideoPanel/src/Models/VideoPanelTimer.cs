using System.Collections.ObjectModel;
using System.Collections.Specialized;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.Profile;

namespace TelreRex.VideoPanel
{
    /// <summary>
    /// Показ панелей по таймеру: шаги профиля по кругу, каждый на свои секунды; шаг, чьё расписание
    /// сейчас не активно, пропускается. События приходят из потока таймера.
    /// </summary>
    public sealed class VideoPanelTimer : IDisposable
    {
        private readonly Timer _timer;
        private readonly object _sync = new();
        private ObservableCollection<VideoPanelAutoShowSettings> _times = new();
        private IScheduleOptions _scheduleOptions;
        private int _index = -1;
        private bool _playing;

        public VideoPanelTimer()
        {
            _timer = new Timer(_ => ShowNext());
        }

        public event EventHandler<VideoPanelAutoShowSettings> ShowVideoPanel;

        public event EventHandler<bool> PlayChanged;

        public event EventHandler CanPlayChanged;

        public bool CanPlay => _times.Count > 0;

        public void UpdateSettings(ObservableCollection<VideoPanelAutoShowSettings> times)
        {
            _times.CollectionChanged -= TimesOnCollectionChanged;
            _times = times ?? new ObservableCollection<VideoPanelAutoShowSettings>();
            _times.CollectionChanged += TimesOnCollectionChanged;
            CanPlayChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetSchedule(IScheduleOptions scheduleOptions) => _scheduleOptions = scheduleOptions;

        private void TimesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CanPlayChanged?.Invoke(this, EventArgs.Empty);
            if (!CanPlay)
                Stop();
        }

        /// <summary>
        /// Starts, or resumes after a pause, with the next step.
        /// </summary>
        public void Continue()
        {
            if (!CanPlay)
                return;

            SetPlaying(true);
            ShowNext();
        }

        public void Pause()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            SetPlaying(false);
        }

        /// <summary>
        /// Stops and starts again from the first step next time.
        /// </summary>
        public void Stop()
        {
            Pause();
            lock (_sync)
                _index = -1;
        }

        private void SetPlaying(bool playing)
        {
            if (_playing == playing)
                return;

            _playing = playing;
            PlayChanged?.Invoke(this, playing);
        }

        private bool IsActive(VideoPanelAutoShowSettings settings) =>
            _scheduleOptions?.FindSchedule(settings.ScheduleID)?.TimeProfiles.IsAnyOfProfilesActive(DateTime.Now) ?? true;

        private void ShowNext()
        {
            VideoPanelAutoShowSettings step = null;
            lock (_sync)
            {
                if (!_playing)
                    return;

                var steps = _times.ToList();
                for (var i = 1; i <= steps.Count && step is null; i++)
                {
                    var candidate = steps[(_index + i) % steps.Count];
                    if (IsActive(candidate))
                    {
                        _index = (_index + i) % steps.Count;
                        step = candidate;
                    }
                }
            }

            // With no step active now, the timer looks again in a second.
            var dueTime = step is null ? TimeSpan.FromSeconds(1) : TimeSpan.FromSeconds(Math.Max(1, step.ShowSeconds));
            _timer.Change(dueTime, Timeout.InfiniteTimeSpan);

            if (step != null)
                ShowVideoPanel?.Invoke(this, step);
        }

        public void Dispose()
        {
            _times.CollectionChanged -= TimesOnCollectionChanged;
            _timer.Dispose();
        }
    }
}
