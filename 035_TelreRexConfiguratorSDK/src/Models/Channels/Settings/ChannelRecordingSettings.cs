/*
 * Keeps an editable working copy of a channel's recording working-mode settings next to the
 * snapshot it was read from, and reports both pending local edits and edits made on the channel
 * itself. The constructor reads the channel into an original snapshot, clones it as the working
 * copy and mirrors that copy into bindable properties and per-time-zone items. Edits to those
 * properties or items are checked against the original to set HasUnsavedChanges, and a watcher on
 * the channel triggers a fresh read that sets HasExternalChanges. SaveAsync sends the working copy
 * to the server and rebuilds everything from the result. A counter suppresses change handling
 * while the class writes its own properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings
{
    public class ChannelRecordingSettings : NotifyObject, IChannelWorkingMode
    {
        #region Properties

        /// <summary>
        /// When set to a non-null value outside suppression, OnPropertyChanged copies it into the
        /// working copy and raises any time zone whose alarm prerecording is lower; setting null
        /// skips all of that.
        /// </summary>
        public TimeSpan? AnalyticFramePreemption
        {
            get => _analyticFramePreemption;
            set => SetProperty(ref _analyticFramePreemption, value);
        }

        /// <summary>
        /// Computed once in the constructor, from zero to the original snapshot's
        /// PrerecordingMaxTime, and not recomputed after a save.
        /// </summary>
        public IReadOnlyList<TimeSpan> PrerecordingPossibleValues { get; }

        /// <summary>
        /// Replaced as a whole by InitPropertiesFrom; each element's PropertyChanged subscription
        /// is held in _timeZoneModesNotifications.
        /// </summary>
        private IReadOnlyList<TimeZoneRecordingSettings> _timeZoneModes;

        public IReadOnlyList<ITimeZoneRecordingSettings> TimeZoneModes => _timeZoneModes;

        private void SetTimeZoneModes([NotNull] IReadOnlyList<TimeZoneRecordingSettings> value) =>
            SetProperty(ref _timeZoneModes, value);

        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;
            private set => SetProperty(ref _hasUnsavedChanges, value);
        }

        public bool HasExternalChanges
        {
            get => _hasExternalChanges;
            private set => SetProperty(ref _hasExternalChanges, value);
        }

        private TelreRexChannel Channel { get; }

        #endregion

        #region Internal data

        /// <summary>
        /// Disposing a token removes its item's handler, so the list must be cleared before the
        /// items are rebuilt.
        /// </summary>
        private List<IDisposable> _timeZoneModesNotifications = new List<IDisposable>();

        private TimeSpan? _analyticFramePreemption;
        private bool _hasUnsavedChanges;
        private bool _hasExternalChanges;
        private ChannelWorkingModeSettings _settingsOriginal;
        private ChannelWorkingModeSettings _settingsActual;

        private readonly IPropertyWatcher _watcher;

        /// <summary>
        /// Above zero, the change handlers skip syncing and checks; nested monitors stack, so two
        /// open monitors give 2 and handling resumes only after both are disposed.
        /// </summary>
        private int _ignorePropertyChangedCounter;

        #endregion

        #region Constructors

        public ChannelRecordingSettings([NotNull] TelreRexChannel channel)
        {
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));

            _settingsOriginal = new ChannelWorkingModeSettings(Channel);
            _settingsActual = _settingsOriginal.Clone();

            // Заполняем возможные значения времени предзаписи
            PrerecordingPossibleValues = TimeZoneRecordingSettings
                .GetPossibleValues(TimeSpan.Zero, _settingsOriginal.PrerecordingMaxTime);

            InitPropertiesFrom(_settingsActual);

            _watcher = ChannelWorkingModeSettings.CreateWatcher(Channel);
            _watcher.PropertyChanged += WatcherOnPropertyChanged;
        }

        private IDisposable CreateIgnorePropertyChangedMonitor() => new DisposableToken<object>(
            this,
            _ => Interlocked.Increment(ref _ignorePropertyChangedCounter),
            _ => Interlocked.Decrement(ref _ignorePropertyChangedCounter));

        #endregion

        /// <summary>
        /// Drops the old item subscriptions, then writes the properties under suppression so these
        /// writes neither feed back into the working copy nor set HasUnsavedChanges. New time-zone
        /// items get the preemption, or zero when it is null, and the working copy's
        /// PrerecordingMaxTime.
        /// </summary>
        private void InitPropertiesFrom(ChannelWorkingModeSettings settings)
        {
            Clear(_timeZoneModesNotifications);

            using (CreateIgnorePropertyChangedMonitor())
            {
                AnalyticFramePreemption = settings.AnalyticFramePreemption;

                var oldTimeZones = TimeZoneModes;

                SetTimeZoneModes(settings.TimeZoneModes
                    .Select(mode => new TimeZoneRecordingSettings(mode, AnalyticFramePreemption ?? TimeSpan.Zero, _settingsActual.PrerecordingMaxTime))
                    .ToArray());

                // Элементы в TimeZoneModes пересоздались, поэтому значение IsExpanded надо восстановить
                if (oldTimeZones != null)
                {
                    // IsExpanded is restored by position: with three old items and index 2
                    // expanded but only two new items, index 2 is skipped.
                    for (var i = 0; i < oldTimeZones.Count; i++)
                    {
                        if (oldTimeZones[i].IsExpanded && i < TimeZoneModes.Count)
                        {
                            TimeZoneModes[i].IsExpanded = true;
                        }
                    }
                }
            }

            // Subscriptions are attached only after the suppression block, so nothing raised while
            // the items were being built reaches TimeZoneModeOnPropertyChanged.
            _timeZoneModesNotifications = _timeZoneModes
                .Select(mode => new DisposableToken<TimeZoneRecordingSettings>(
                    mode,
                    token => token.Instance.PropertyChanged += TimeZoneModeOnPropertyChanged,
                    token => token.Instance.PropertyChanged -= TimeZoneModeOnPropertyChanged))
                .Cast<IDisposable>()
                .ToList();
        }

        public void Dispose()
        {
            Clear(_timeZoneModesNotifications);
            _watcher.PropertyChanged -= WatcherOnPropertyChanged;
            _watcher.Dispose();
        }

        /// <summary>
        /// The assignments follow the await, so if ApplySettingsAsync throws, the working copy,
        /// snapshot and flags stay as they were. On success the server's returned snapshot becomes
        /// both the working copy and the new original, so they compare equal.
        /// </summary>
        public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false)
        {
            var appliedSnapshot = await Channel.Server.ApplySettingsAsync(_settingsActual, trace, suppressReconnection, cancellationToken).ConfigureAwait(false);

            _settingsActual = appliedSnapshot;
            _settingsOriginal = _settingsActual.Clone();

            HasUnsavedChanges = HasExternalChanges = false;

            InitPropertiesFrom(_settingsActual);
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Under suppression only the event is raised. Otherwise a non-null preemption is written
        /// into the working copy, and each zone below it is lifted to it under suppression so
        /// TimeZoneModeOnPropertyChanged does not clamp it back; for preemption 5s, a zone at 3s
        /// becomes 5s and one at 8s stays.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (_ignorePropertyChangedCounter > 0)
            {
                base.OnPropertyChanged(propertyName);
                return;
            }

            if (propertyName == nameof(AnalyticFramePreemption) && AnalyticFramePreemption != null)
            {
                _settingsActual.AnalyticFramePreemption = AnalyticFramePreemption.Value;

                // Проверка, что время предзаписи во временных режимах не меньше времени упреждения аналитики
                foreach (var timeZone in _timeZoneModes)
                {
                    // Lifted comparison: a zone whose AlarmPrerecordingTime is null compares false
                    // and is left unchanged.
                    if (timeZone.AlarmPrerecordingTime < AnalyticFramePreemption)
                    {
                        using (CreateIgnorePropertyChangedMonitor())
                        {
                            timeZone.AlarmPrerecordingTime = AnalyticFramePreemption;
                        }
                    }

                    timeZone.UpdatePrerecordingPossibleValues(_settingsActual.AnalyticFramePreemption, _settingsActual.PrerecordingMaxTime);
                }

                CheckForUnsavedChanges();
            }

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Keeps preemption no higher than the largest non-null alarm prerecording time: with zones
        /// at 4s and 2s and preemption 6s, preemption drops to 4s. The property is set under
        /// suppression, so OnPropertyChanged does not sync it, which is why the working copy is
        /// written directly.
        /// </summary>
        private void TimeZoneModeOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (_ignorePropertyChangedCounter > 0)
            {
                return;
            }

            if (args.PropertyName == nameof(ITimeZoneRecordingSettings.AlarmPrerecordingTime))
            {
                // Проверяем, что время упреждения аналитики не превышает наибольшее значение AlarmPrerecordingTime
                var maxAlarmPrerecordingTime = TimeZoneModes
                    .Where(mode => mode.AlarmPrerecordingTime != null)
                    .Select(mode => mode.AlarmPrerecordingTime!.Value)
                    .Max();

                if (AnalyticFramePreemption > maxAlarmPrerecordingTime)
                {
                    using (CreateIgnorePropertyChangedMonitor())
                    {
                        AnalyticFramePreemption = maxAlarmPrerecordingTime;
                        _settingsActual.AnalyticFramePreemption = maxAlarmPrerecordingTime;
                    }
                }
            }

            // Runs for any property of a time-zone item, not only AlarmPrerecordingTime.
            CheckForUnsavedChanges();
        }

        private void WatcherOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckForExternalChanges();
        }

        #endregion

        /// <summary>
        /// Reads a fresh snapshot from the channel and compares it with the one loaded or last
        /// saved, relying on ChannelWorkingModeSettings.Equals.
        /// </summary>
        private void CheckForExternalChanges()
        {
            var current = new ChannelWorkingModeSettings(Channel);
            HasExternalChanges = !_settingsOriginal.Equals(current);
        }

        private void CheckForUnsavedChanges()
        {
            HasUnsavedChanges = !_settingsOriginal.Equals(_settingsActual);
        }

        /// <summary>
        /// Disposes each token, removing its handler, then empties the list so a later call does
        /// not dispose them again.
        /// </summary>
        private static void Clear(List<IDisposable> notifications)
        {
            foreach (var notification in notifications)
            {
                notification.Dispose();
            }

            notifications.Clear();
        }
    }
}
