/*
 * Combines the recording settings of several video channels into one editable view, so one edit
 * can apply to all of them. The constructor creates a per-channel settings object for each channel
 * and subscribes to its change events. It then builds the aggregate values from those objects.
 * Writes to AnalyticFramePreemption go to every channel. The HasUnsavedChanges and
 * HasExternalChanges flags are recomputed whenever any channel reports a change to them. SaveAsync
 * saves all channels and then rebuilds the aggregate, so every value afterwards reflects the saved
 * per-channel state.
 */
using System.ComponentModel;
using Catel;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

public class ManyChannelsWorkingModeSettings : NotifyObject, IChannelWorkingMode
{
	private TimeSpan? _analyticFramePreemption;
	public TimeSpan? AnalyticFramePreemption
	{
		get => _analyticFramePreemption;
		set
		{
			// Null is rejected because the aggregate uses null to mean that the channels differ.
			// When the aggregate is already null, any non-null value passes this check and is
			// pushed to every channel.
			if (!value.HasValue || _analyticFramePreemption == value.Value)
			{
				return;
			}

			// The value goes to each channel before the aggregate field is set and change
			// notification is raised.
			foreach (var setting in _settings)
			{
				setting.AnalyticFramePreemption = value;
			}
			SetProperty(ref _analyticFramePreemption, value);
		}
	}

	public IReadOnlyList<TimeSpan> PrerecordingPossibleValues { get; }

	private IReadOnlyList<ManyChannelsTimeZoneRecordingSettings> _timeZoneModes;
	public IReadOnlyList<ITimeZoneRecordingSettings> TimeZoneModes => _timeZoneModes;

	private void SetTimeZoneModes(IReadOnlyList<ManyChannelsTimeZoneRecordingSettings> value)
	{
		SetProperty(ref _timeZoneModes, value, nameof(TimeZoneModes));
	}

	private bool _hasUnsavedChanges;
	public bool HasUnsavedChanges
	{
		get => _hasUnsavedChanges;
		private set => SetProperty(ref _hasUnsavedChanges, value);
	}

	private bool _hasExternalChanges;
	public bool HasExternalChanges
	{
		get => _hasExternalChanges;
		private set => SetProperty(ref _hasExternalChanges, value);
	}

	private readonly IDisposable[] _notifications;
	/// <summary>
	/// These are per-channel settings, one per channel in constructor order; every aggregate value
	/// is derived from them.
	/// </summary>
	private readonly ChannelRecordingSettings[] _settings;

	public ManyChannelsWorkingModeSettings(IReadOnlyList<VideoChannel> channels)
	{
		if (channels == null)
		{
			throw new ArgumentNullException(nameof(channels));
		}

		_settings = channels.Select(c => c.CreateChannelRecordingSettings()).ToArray();

		// Each token attaches the change handler to one channel's PropertyChanged and detaches it
		// when disposed in Dispose.
		_notifications = _settings.Select(s => new DisposableToken<ChannelRecordingSettings>(s,
			t => t.Instance.PropertyChanged += ChannelRecordingSettingsOnPropertyChanged,
			t => t.Instance.PropertyChanged -= ChannelRecordingSettingsOnPropertyChanged)).ToArray();

		var sample = _settings.FirstOrDefault();
		// The allowed values come from the first channel only. With no channels the list is a
		// single zero.
		PrerecordingPossibleValues = sample?.PrerecordingPossibleValues ?? new[] { TimeSpan.Zero };

		InitPropertiesFrom(_settings);
	}

	private void InitPropertiesFrom(ChannelRecordingSettings[] settings)
	{
		var sample = settings.FirstOrDefault();

		UpdateAnalyticFramePreemption(settings);
		UpdateHasExternalChanges(settings);
		UpdateHasUnsavedChanges(settings);

		if (sample != null)
		{
			int count = sample.TimeZoneModes.Count;
			var timeZoneModes = new List<ManyChannelsTimeZoneRecordingSettings>(count);

			// Zones are matched by index, so each channel is expected to list the same zones in
			// the same order as the first channel.
			for (int i = 0; i < count; i++)
			{
				var zoneStart = sample.TimeZoneModes[i].ZoneStart;
				var zoneEnd = sample.TimeZoneModes[i].ZoneEnd;

				// ToArray runs the query at once, while i still holds this iteration's index.
				var zones = settings
					.Select(s => s.TimeZoneModes[i])
					.ToArray();

				timeZoneModes.Add(new ManyChannelsTimeZoneRecordingSettings(zoneStart, zoneEnd, zones));
			}

			SetTimeZoneModes(timeZoneModes);
		}
		else
		{
			SetTimeZoneModes(Array.Empty<ManyChannelsTimeZoneRecordingSettings>());
		}
	}

	public void Dispose()
	{
		foreach (var notification in _notifications)
		{
			notification.Dispose();
		}
	}

	public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false)
	{
		var tasks = _settings.Select(s => s.SaveAsync(trace, cancellationToken, suppressReconnection));
		// All channels are saved concurrently; if any save fails, the exception propagates and the
		// aggregate is not rebuilt.
		await Task.WhenAll(tasks.ToArray());

		InitPropertiesFrom(_settings);
	}

	private void ChannelRecordingSettingsOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
	{
		// Only the two change flags are recomputed here; other child property changes do not
		// refresh the aggregate.
		switch (args.PropertyName)
		{
			case nameof(HasExternalChanges):
				UpdateHasExternalChanges(_settings);
				break;
			case nameof(HasUnsavedChanges):
				UpdateHasUnsavedChanges(_settings);
				break;
		}
	}

	private void UpdateHasExternalChanges(ChannelRecordingSettings[] settings)
	{
		HasExternalChanges = settings.Any(s => s.HasExternalChanges);
	}

	private void UpdateHasUnsavedChanges(ChannelRecordingSettings[] settings)
	{
		HasUnsavedChanges = settings.Any(s => s.HasUnsavedChanges);
	}

	private void UpdateAnalyticFramePreemption(ChannelRecordingSettings[] settings)
	{
		var sample = settings.FirstOrDefault();
		if (sample != null)
		{
			var firstValue = sample.AnalyticFramePreemption;
			bool allEqual = settings.All(s => s.AnalyticFramePreemption == firstValue);
			// For example, channels with 2s, 2s, 2s give 2s; 2s and 5s give null, shown as mixed.
			SetProperty(ref _analyticFramePreemption, allEqual ? firstValue : default, nameof(AnalyticFramePreemption));
		}
		else
		{
			SetProperty(ref _analyticFramePreemption, TimeSpan.Zero, nameof(AnalyticFramePreemption));
		}
	}
}
