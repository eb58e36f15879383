using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

/// <summary>
/// One time zone of a channel's recording schedule. Edits are written into the zone mode it wraps,
/// which is part of the channel's working-mode snapshot, so the snapshot sees them.
/// </summary>
public class TimeZoneRecordingSettings : NotifyObject, ITimeZoneRecordingSettings
{
	private static readonly TimeSpan AlarmHoldMaxTime = TimeSpan.FromSeconds(60);

	public static IReadOnlyList<VideoRecordingMode> DefaultPossibleValues { get; } = Enum.GetValues<VideoRecordingMode>();

	private readonly TimeZoneMode _mode;
	private bool _isExpanded;
	private IReadOnlyList<TimeSpan> _prerecordingPossibleValues;

	public TimeZoneRecordingSettings(TimeZoneMode mode, TimeSpan analyticFramePreemption, TimeSpan prerecordingMaxTime)
	{
		_mode = mode ?? throw new ArgumentNullException(nameof(mode));
		_prerecordingPossibleValues = GetPossibleValues(analyticFramePreemption, prerecordingMaxTime);
		AlarmHoldPossibleValues = GetPossibleValues(TimeSpan.Zero, AlarmHoldMaxTime);
	}

	/// <summary>
	/// Whole seconds from min to max, both included: 0 s and 3 s give 0, 1, 2, 3 s.
	/// </summary>
	public static IReadOnlyList<TimeSpan> GetPossibleValues(TimeSpan min, TimeSpan max)
	{
		var values = new List<TimeSpan>();
		for (var value = TimeSpan.FromSeconds(Math.Ceiling(min.TotalSeconds)); value <= max; value += TimeSpan.FromSeconds(1))
			values.Add(value);
		return values;
	}

	public bool IsExpanded
	{
		get => _isExpanded;
		set => SetProperty(ref _isExpanded, value);
	}

	public TimeSpan ZoneStart => _mode.ZoneStart;

	public TimeSpan ZoneEnd => _mode.ZoneEnd;

	public VideoRecordingMode? Permanent
	{
		get => _mode.Permanent;
		set => Set(value, v => _mode.Permanent = v);
	}

	public IReadOnlyList<VideoRecordingMode> PermanentPossibleValues => DefaultPossibleValues;

	public VideoRecordingMode? Motion
	{
		get => _mode.Motion;
		set => Set(value, v => _mode.Motion = v);
	}

	public IReadOnlyList<VideoRecordingMode> MotionPossibleValues => DefaultPossibleValues;

	public VideoRecordingMode? Alarm
	{
		get => _mode.Alarm;
		set => Set(value, v => _mode.Alarm = v);
	}

	public IReadOnlyList<VideoRecordingMode> AlarmPossibleValues => DefaultPossibleValues;

	public bool? IsAudioRecorded
	{
		get => _mode.IsAudioRecorded;
		set => Set(value, v => _mode.IsAudioRecorded = v);
	}

	public bool? IsAnalyticsRecorded
	{
		get => _mode.IsAnalyticsRecorded;
		set => Set(value, v => _mode.IsAnalyticsRecorded = v);
	}

	public TimeSpan? AlarmPrerecordingTime
	{
		get => _mode.AlarmPrerecordingTime;
		set => Set(value, v => _mode.AlarmPrerecordingTime = v);
	}

	public TimeSpan? AlarmHoldTime
	{
		get => _mode.AlarmHoldTime;
		set => Set(value, v => _mode.AlarmHoldTime = v);
	}

	public IReadOnlyList<TimeSpan> PrerecordingPossibleValues
	{
		get => _prerecordingPossibleValues;
		private set => SetProperty(ref _prerecordingPossibleValues, value);
	}

	public IReadOnlyList<TimeSpan> AlarmHoldPossibleValues { get; }

	/// <summary>
	/// Pre-recording can't be shorter than the analytics lead time.
	/// </summary>
	public void UpdatePrerecordingPossibleValues(TimeSpan analyticFramePreemption, TimeSpan prerecordingMaxTime)
		=> PrerecordingPossibleValues = GetPossibleValues(analyticFramePreemption, prerecordingMaxTime);

	/// <summary>
	/// A null value (no common value) leaves the zone as it is.
	/// </summary>
	private void Set<T>(T? value, Action<T> set, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) where T : struct
	{
		if (value == null)
			return;
		set(value.Value);
		OnPropertyChanged(propertyName);
	}
}
