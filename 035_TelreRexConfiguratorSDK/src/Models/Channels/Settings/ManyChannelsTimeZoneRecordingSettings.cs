/*
 * Presents the recording settings of one time zone across several channels as one editable set.
 * The constructor stores the per-channel objects and copies IsExpanded and the alarm-hold and
 * prerecording value lists from the first object. It narrows the three recording-mode choice lists
 * to the modes every channel offers, and reads each setting as the common value, or null when the
 * channels differ. Writing a non-null value pushes it to every channel. Only the first object is
 * watched, and only for PrerecordingPossibleValues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

public class ManyChannelsTimeZoneRecordingSettings : NotifyObject, ITimeZoneRecordingSettings
{
    /// <summary>
    /// Local UI state: its setter stores and notifies but never writes to the channels.
    /// </summary>
    private bool _isExpanded;
    private VideoRecordingMode? _permanent;
    private VideoRecordingMode? _motion;
    private VideoRecordingMode? _alarm;
    private bool? _isAudioRecorded;
    private bool? _isAnalyticsRecorded;
    private TimeSpan? _alarmPrerecordingTime;
    private TimeSpan? _alarmHoldTime;
    private IReadOnlyList<TimeSpan> _prerecordingPossibleValues;
    private readonly ITimeZoneRecordingSettings[] _settings;

    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value);
    }

    public VideoRecordingMode? Permanent
    {
        get => _permanent;
        set => SetProperty(ref _permanent, value, (s, newValue) => s.Permanent = newValue);
    }

    public VideoRecordingMode? Motion
    {
        get => _motion;
        set => SetProperty(ref _motion, value, (s, newValue) => s.Motion = newValue);
    }

    public VideoRecordingMode? Alarm
    {
        get => _alarm;
        set => SetProperty(ref _alarm, value, (s, newValue) => s.Alarm = newValue);
    }

    public bool? IsAudioRecorded
    {
        get => _isAudioRecorded;
        set => SetProperty(ref _isAudioRecorded, value, (s, newValue) => s.IsAudioRecorded = newValue);
    }

    public bool? IsAnalyticsRecorded
    {
        get => _isAnalyticsRecorded;
        set => SetProperty(ref _isAnalyticsRecorded, value, (s, newValue) => s.IsAnalyticsRecorded = newValue);
    }

    public TimeSpan? AlarmPrerecordingTime
    {
        get => _alarmPrerecordingTime;
        set => SetProperty(ref _alarmPrerecordingTime, value, (s, newValue) => s.AlarmPrerecordingTime = newValue);
    }

    public TimeSpan? AlarmHoldTime
    {
        get => _alarmHoldTime;
        set => SetProperty(ref _alarmHoldTime, value, (s, newValue) => s.AlarmHoldTime = newValue);
    }

    /// <summary>
    /// Ignores null and unchanged values. A setting the channels disagree on, shown as null,
    /// therefore cannot be cleared here, only set to one value. Otherwise every channel is written
    /// before the field is stored and notified.
    /// </summary>
    private void SetProperty<T>(ref T? variable, T? value, Action<ITimeZoneRecordingSettings, T?> set, [CallerMemberName] string? propertyName = null)
        where T : struct
    {
        if (value == null || Equals(variable, value))
            return;

        foreach (ITimeZoneRecordingSettings s in _settings)
        {
            set(s, value);
        }

        SetProperty(ref variable, value, propertyName);
    }

    public TimeSpan ZoneStart { get; }
    public TimeSpan ZoneEnd { get; }

    public IReadOnlyList<TimeSpan> PrerecordingPossibleValues
    {
        get => _prerecordingPossibleValues;
        private set => SetProperty(ref _prerecordingPossibleValues, value);
    }
    /// <summary>
    /// Taken from the first channel; it stays null when there are no channels.
    /// </summary>
    public IReadOnlyList<TimeSpan> AlarmHoldPossibleValues { get; }
    /// <summary>
    /// Kept only when the settings array is empty; otherwise the constructor replaces these lists
    /// with the intersections.
    /// </summary>
    public IReadOnlyList<VideoRecordingMode> PermanentPossibleValues { get; } = TimeZoneRecordingSettings.DefaultPossibleValues;

    public IReadOnlyList<VideoRecordingMode> MotionPossibleValues { get; } = TimeZoneRecordingSettings.DefaultPossibleValues;

    public IReadOnlyList<VideoRecordingMode> AlarmPossibleValues { get; } = TimeZoneRecordingSettings.DefaultPossibleValues;

    /// <summary>
    /// With an empty settings array, the mode lists keep their defaults, the prerecording and
    /// alarm-hold lists stay null, and every setting is null.
    /// </summary>
    public ManyChannelsTimeZoneRecordingSettings(TimeSpan start, TimeSpan end, ITimeZoneRecordingSettings[] settings)
    {
        {
            ZoneStart = start;
            ZoneEnd = end;
            _settings = settings;

            var firstSettings = settings.FirstOrDefault();
            if (firstSettings != null)
            {
                IsExpanded = firstSettings.IsExpanded;
                AlarmHoldPossibleValues = firstSettings.AlarmHoldPossibleValues;
                PrerecordingPossibleValues = firstSettings.PrerecordingPossibleValues;
                // Keeps PrerecordingPossibleValues in step with the first channel only; the other
                // channels' lists are never consulted.
                firstSettings.PropertyChanged += FirstSettingsOnPropertyChanged;

                // The first camera's choices are intersected with every later camera's.
                // Example: first {A,B,C}, others {A,B} and {B,C} give {B}.
                // With a single camera the list is the first camera's.
                PermanentPossibleValues = _settings
                    .Skip(1)
                    .Aggregate((IEnumerable<VideoRecordingMode>)firstSettings.PermanentPossibleValues, (acc, s) => acc.Intersect(s.PermanentPossibleValues))
                    .Distinct()
                    .ToArray();

                // Intersect already drops repeats, so Distinct matters only for a single channel,
                // where Aggregate returns the first list unchanged, repeats included.
                MotionPossibleValues = _settings
                    .Skip(1)
                    .Aggregate((IEnumerable<VideoRecordingMode>)firstSettings.MotionPossibleValues, (acc, s) => acc.Intersect(s.MotionPossibleValues))
                    .Distinct()
                    .ToArray();

                AlarmPossibleValues = _settings
                    .Skip(1)
                    .Aggregate((IEnumerable<VideoRecordingMode>)firstSettings.AlarmPossibleValues, (acc, s) => acc.Intersect(s.AlarmPossibleValues))
                    .Distinct()
                    .ToArray();
            }

            // Read once here. Later changes made directly on the channels don't reach these
            // fields.
            UpdateProperty(ref _permanent, s => s.Permanent, nameof(Permanent));
            UpdateProperty(ref _motion, s => s.Motion, nameof(Motion));
            UpdateProperty(ref _alarm, s => s.Alarm, nameof(Alarm));
            UpdateProperty(ref _isAudioRecorded, s => s.IsAudioRecorded, nameof(IsAudioRecorded));
            UpdateProperty(ref _isAnalyticsRecorded, s => s.IsAnalyticsRecorded, nameof(IsAnalyticsRecorded));
            UpdateProperty(ref _alarmPrerecordingTime, s => s.AlarmPrerecordingTime, nameof(AlarmPrerecordingTime));
            UpdateProperty(ref _alarmHoldTime, s => s.AlarmHoldTime, nameof(AlarmHoldTime));
        }
    }

    /// <summary>
    /// Reacts only to PrerecordingPossibleValues and copies the first channel's current list.
    /// </summary>
    private void FirstSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        ITimeZoneRecordingSettings s = (ITimeZoneRecordingSettings)sender;
        if (args.PropertyName == nameof(PrerecordingPossibleValues))
        {
            PrerecordingPossibleValues = s.PrerecordingPossibleValues;
        }
    }

    /// <summary>
    /// If every channel's value equals the first one's, that value is stored; otherwise null.
    /// Example: AlarmHoldTime 10 s on every channel gives 10 s, while 10 s and 30 s give null. The
    /// base SetProperty is used, so channels are only read.
    /// </summary>
    private void UpdateProperty<T>(ref T? variable, Func<ITimeZoneRecordingSettings, T?> getValue, string propertyName)
        where T : struct
    {
        ITimeZoneRecordingSettings? s0 = _settings.FirstOrDefault();
        if (s0 != null)
        {
            T? firstValue = getValue(s0);
            bool theSame = _settings.All(s => Equals(getValue(s), firstValue));
            SetProperty(ref variable, theSame ? firstValue : default, propertyName);
        }
        else
        {
            SetProperty(ref variable, default(T), propertyName);
        }
    }
}
