/*
 * Models a server's recording schedule as up to four consecutive daily time zones, each bound to
 * one of the server's four timezone slots by its internal index. TimeZonesSettings builds the list
 * from the slot settings and lets callers add or remove zones by splitting or merging intervals.
 * When a zone's start is edited, it moves the previous zone's end so the zones stay contiguous.
 * ApplyAsync writes the list back slot by slot, and the nested watcher reports slot Start and
 * State changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Settings;
using TelreRex.Utils;

#nullable enable

namespace TelreRex
{
	/// <summary>
	/// Recording options for one zone. The zone index, bounds and current flag are fixed at
	/// construction, while the recording modes, flags and alarm times stay editable.
	/// </summary>
	public class TimeZoneMode : IEquatable<TimeZoneMode>
	{
		private readonly DominationVersion _serverVersion;

		internal int ZoneIndex { get; }

		public TimeSpan ZoneStart { get; }
		public TimeSpan ZoneEnd { get; }

		public bool IsCurrent { get; }
		public VideoRecordingMode Permanent { get; set; }
		public VideoRecordingMode Motion { get; set; }
		public VideoRecordingMode Alarm { get; set; }
		public bool IsAudioRecorded { get; set; }
		public bool IsAnalyticsRecorded { get; set; }
		public TimeSpan AlarmPrerecordingTime { get; set; }
		public TimeSpan AlarmHoldTime { get; set; }

		public TimeZoneMode(int zoneIndex, TimeSpan zoneStart, TimeSpan zoneEnd, bool isCurrent, DominationVersion serverVersion)
		{
			ZoneIndex = zoneIndex;
			ZoneStart = zoneStart;
			ZoneEnd = zoneEnd;
			IsCurrent = isCurrent;
			_serverVersion = serverVersion;
		}

		public TimeZoneMode Clone()
			=> new TimeZoneMode(ZoneIndex, ZoneStart, ZoneEnd, IsCurrent, _serverVersion)
			   {
				   Permanent = Permanent, Motion = Motion, Alarm = Alarm,
				   IsAudioRecorded = IsAudioRecorded, IsAnalyticsRecorded = IsAnalyticsRecorded,
				   AlarmPrerecordingTime = AlarmPrerecordingTime, AlarmHoldTime = AlarmHoldTime
			   };

		/// <summary>
		/// Compares only the editable recording options, so modes for different zones or intervals
		/// are equal when those options match.
		/// </summary>
		public bool Equals(TimeZoneMode? other)
		{
			if (other == null)
				return false;

			return Permanent == other.Permanent &&
			       Motion == other.Motion &&
			       Alarm == other.Alarm &&
			       IsAudioRecorded == other.IsAudioRecorded &&
			       IsAnalyticsRecorded == other.IsAnalyticsRecorded &&
			       AlarmPrerecordingTime.Equals(other.AlarmPrerecordingTime) &&
			       AlarmHoldTime.Equals(other.AlarmHoldTime);
		}

		public override bool Equals(object? obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((TimeZoneMode)obj);
		}
	}

	public class TimeZonesSettings : SettingsSnapshot<TimeZonesSettings>, IEquatable<TimeZonesSettings>
	{
		private readonly ObservableCollection<TimeZone> _timeZones;
		/// <summary>
		/// Nonzero while AddTimeZone or RemoveTimezone sets starts itself, so the StartChanging
		/// handler skips its range checks during those edits.
		/// </summary>
		private int _ignorePropertyChangedCounter;

		/// <summary>
		/// Gives the server slot for a newly added zone, looked up by the zone count before
		/// insertion: counts 2 and 3 give slots 1 and 2.
		/// </summary>
		private static readonly int[] IndexesOrder = { 3, 0, 1, 2 };
		public ReadOnlyObservableCollection<TimeZone> TimeZones { get; }

		public TimeZonesSettings(TelreRexServerSettings.TimezoneProperties[] timezoneProperties)
		{
			var zones= GetActiveTimeZones(timezoneProperties);
			_timeZones = new ObservableCollection< TimeZone >(zones);
			TimeZones = new ReadOnlyObservableCollection<TimeZone>(_timeZones);
		}

		/// <summary>
		/// Builds fresh TimeZone objects subscribed to this instance, so edits on a clone never
		/// reach the original's zones or handlers.
		/// </summary>
		private TimeZonesSettings(IEnumerable< TimeZone > activeTimeZones)
		{
			_timeZones= new ObservableCollection< TimeZone >(activeTimeZones.Select(zone => CreateTimeZone(zone.InternalIndex, zone.Start, zone.End )));
			TimeZones = new ReadOnlyObservableCollection< TimeZone >(_timeZones);
		}

		[PublicAPI]
		public void AddTimeZone()
		{
			if (_timeZones.Count >= 4)
				return;

			using var _ = CreateIgnorePropertyChangedMonitor();

			// A single zone is pushed to start at 12:00, and a slot-0 zone covering
			// 00:00:00–11:59:59 goes in front of it.
			if (_timeZones.Count == 1)
			{
				_timeZones[0].Start = new TimeSpan(12, 0, 0);
				_timeZones.Insert(0, CreateTimeZone(0, new TimeSpan(0, 0, 0), new TimeSpan(11, 59, 59)));
				return;
			}

			var oneSec = TimeSpan.FromSeconds(1);
			var prev = _timeZones[^2];

			// Splits the second-to-last zone in half, rounded down to whole seconds. For
			// 00:00:00–11:59:59 that is 21599 s, so the zone shrinks to 00:00:00–05:59:59 and the
			// new zone takes 06:00:00–11:59:59. An interval too short to split leaves the list
			// unchanged.
			var halfInterval = TimeSpan.FromSeconds((int)((prev.End - prev.Start).TotalSeconds / 2));
			if (halfInterval < oneSec)
				return;
			
			var prevEnd = prev.End;
			prev.End = prev.Start + halfInterval;
			var currStart = prev.End + oneSec;

			_timeZones.Insert(_timeZones.Count - 1, CreateTimeZone(IndexesOrder[_timeZones.Count], currStart, prevEnd));
		}

		[PublicAPI]
		public void RemoveTimezone()
		{
			if (_timeZones.Count < 2)
				return;

			using var _ = CreateIgnorePropertyChangedMonitor();

			// With two zones, the first is dropped and the survivor is stretched to the full day,
			// 00:00:00–23:59:59.
			if (_timeZones.Count == 2)
			{
				ClearTimeZone(_timeZones[0]);
				_timeZones.RemoveAt(0);

				_timeZones[0].Start = TimeSpan.Zero;
				_timeZones[0].End = new TimeSpan(23, 59, 59);
				return;
			}

			// Otherwise the second-to-last zone is removed, and its end goes to the zone before it
			// so no gap opens.
			var prev = _timeZones[^2];
			ClearTimeZone(prev);
			_timeZones.Remove(prev);

			_timeZones[^2].End = prev.End;
		}

		/// <summary>
		/// Checks slots 0 to 3 in turn. A slot with a matching zone gets its start in seconds and
		/// state 1; a slot without one gets state 0. Each value is sent only when it differs from
		/// the server's current setting, and the result is a clone of the applied settings.
		/// </summary>
		internal override Task<TimeZonesSettings> ApplyAsync(TelreRexServer server,
			CancellationToken cancellationToken)
		{
			// ReSharper disable AccessToModifiedClosure
			void SetTimezone(int index, TimeSpan start)
			{
				if (server.Settings.Timezone[index].Start != start)
					SetValue(server, $"server.timezone.[{index}].start", (int)start.TotalSeconds);

				if (server.Settings.Timezone[index].State != 1)
					SetValue(server, $"server.timezone.[{index}].state", 1);
			}

			void DisableTimezone(int index)
			{
				if (server.Settings.Timezone[index].State != 0)
					SetValue(server, $"server.timezone.[{index}].state", 0);
			}
			// ReSharper restore AccessToModifiedClosure

			var applied = Clone();

			for (var i = 0; i < 4; i++)
			{
				var zone = applied.TimeZones.FirstOrDefault(zone => zone.InternalIndex == i);
				if (zone != null)
					SetTimezone(zone.InternalIndex, zone.Start);
				else
					DisableTimezone(i);
			}

			return Task.FromResult(applied);
		}

		public TimeZonesSettings Clone()
			=> new TimeZonesSettings(TimeZones);

		/// <summary>
		/// Walks the slots from 3 down to 0, ending each enabled slot one second before the start
		/// of the slot handled just before it. With slot 0 at 00:00, slot 1 at 08:00 and slot 3 at
		/// 18:00 enabled, the list is 00:00–07:59:59, 08:00–17:59:59, 18:00–23:59:59.
		/// </summary>
		private IReadOnlyList<TimeZone> GetActiveTimeZones(TelreRexServerSettings.TimezoneProperties[] settingsTimezones)
		{
			var result = new List<TimeZone>(settingsTimezones.Length);

			// для расчета интервала зон
			var oneSecond = TimeSpan.FromSeconds(1);

			var zoneEnd = settingsTimezones.Length > 0 && settingsTimezones[0].State != 0
				// при переносе устройства, время на нем не меняется. И получается, что конец первой зоны
				// находится в следующем дне. Т.к. обрабатывается первая зона, то будет i < 0, поэтому
				// указываем, что это для первой зоны.
				? AmendDayChange(settingsTimezones[0].Start.Subtract(oneSecond))
				: TimeSpan.FromDays(1).Subtract(oneSecond);

			for (var i = 3; i >= 0; i--)
			{
				if (i < settingsTimezones.Length && settingsTimezones[i].State != 0)
				{
					var zoneStart = settingsTimezones[i].Start;
					result.Insert(0, CreateTimeZone(i, zoneStart, zoneEnd));
					zoneEnd = zoneStart.Subtract(oneSecond);
					continue;
				}

				// Slot 3 is always in the list and takes 00:00 as its start when disabled.
				if (i == 3)
				{
					var zoneStart = TimeSpan.Zero;
					result.Insert(0, CreateTimeZone(i, zoneStart, zoneEnd));
					zoneEnd = zoneStart.Subtract(oneSecond);
				}
			}

			return result;
		}

		/// <summary>
		/// Wraps a negative time into the day, so −1 s becomes 23:59:59; other values pass through
		/// unchanged.
		/// </summary>
		private TimeSpan AmendDayChange(TimeSpan value)
		{
			// Ведется расчет часовых зон из настроек сервера. Часовая зона состоит из времени начала и
			// предыдущей зоны начало -1. Если зона 0, то конец 23:59:59. Т.е. при переносе устройства (server.sync.time), в которое данные попадают
			// как есть, т.к. поля изменяемые, то получается что конец первой зоны начинается аж в следующем дне.
			// Если это произошло, то отнимается 1 день.
			return value < TimeSpan.Zero
				? TimeSpan.FromDays(1).Add(value)
				: value;
		}

		private TimeZone CreateTimeZone(int index, TimeSpan start, TimeSpan end)
		{
			var result = new TimeZone(index, start, end);

			result.StartChanging += TimeZoneStartOnChanging;
			return result;
		}

		private void ClearTimeZone(TimeZone timeZone)
		{
			timeZone.StartChanging -= TimeZoneStartOnChanging;
		}

		/// <summary>
		/// Increments the counter now and decrements it on dispose. Because it counts rather than
		/// flags, nested scopes stay balanced.
		/// </summary>
		private IDisposable CreateIgnorePropertyChangedMonitor()
			=> new DisposableToken<object?>(null,
			                                _ => Interlocked.Increment(ref _ignorePropertyChangedCounter),
			                                _ => Interlocked.Decrement(ref _ignorePropertyChangedCounter));

		/// <summary>
		/// Validates an edit of a zone's start. When the edit is accepted, the previous zone's end
		/// moves to one second before the new start.
		/// </summary>
		private void TimeZoneStartOnChanging(object? sender, StartChangingEventArgs args)
		{
			if (_ignorePropertyChangedCounter > 0)
				return;
			
			// A lone zone's start cannot move.
			if (TimeZones.Count < 2)
			{
				args.Cancel = true;
				return;
			}

			var currentZone = (TimeZone)sender!;
			var currentZoneIndex = TimeZones.IndexOf(currentZone);
			if (currentZoneIndex < 0)
				return;

			var prevZoneIndex = currentZoneIndex - 1;
			// The first zone's neighbour wraps around to the last zone in the list.
			var prevZone = prevZoneIndex >= 0 ? TimeZones[prevZoneIndex] : TimeZones[TimeZones.Count - 1];

			// Slot 0 may start at 00:00, and slot 3 may start up to just before 24:00. Otherwise
			// the new start must lie strictly between the previous zone's start and this zone's
			// end. Example: moving 08:00 to 09:00 within 00:00 and 17:59:59 is accepted, and the
			// first zone then ends at 08:59:59.
			var prevStart = currentZone.InternalIndex > 0
				? prevZone.Start
				: TimeSpan.Zero.Subtract(TimeSpan.FromSeconds(1));

			var currEnd = currentZone.InternalIndex < 3
				? currentZone.End
				: TimeSpan.FromDays(1);

			if (args.NewValue <= prevStart || args.NewValue >= currEnd)
			{
				args.Cancel = true;
				return;
			}

			// для расчета интервала зон
			prevZone.End = AmendDayChange(args.NewValue.Subtract(TimeSpan.FromSeconds(1)));
		}

		public bool Equals(TimeZonesSettings? other)
		{
			if (other == null)
				return false;

			// Two single-zone settings are equal whatever their bounds; otherwise the zones are
			// compared pairwise in list order.
			if (TimeZones.Count == 1 && other.TimeZones.Count == 1)
				return true;
			
			return TimeZones.SequenceEqual(other.TimeZones);
		}

		public override bool Equals(object? obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((TimeZonesSettings)obj);
		}

		public static IPropertyWatcher CreateWatcher(TelreRexServer server)
			=> new Watcher(server);

		/// <summary>
		/// Forwards Start or State changes from each of the server's timezone slots, and detaches
		/// from the slots on dispose.
		/// </summary>
		private class Watcher : PropertyWatcherBase
		{
			private readonly TelreRexServer _server;

			public Watcher(TelreRexServer server)
			{
				_server = server;

				// ReSharper disable once ForCanBeConvertedToForeach
				for (var i = 0; i < server.Settings.Timezone.Length; ++i)
				{
					var settingsTimezone = server.Settings.Timezone[i];
					settingsTimezone.PropertyChanged += TimezoneOnPropertyChanged;
				}
			}

			private void TimezoneOnPropertyChanged(
				object? sender,
				System.ComponentModel.PropertyChangedEventArgs args)
			{
				if (args.PropertyName == nameof( TelreRexServerSettings.TimezoneProperties.Start) ||
				    args.PropertyName == nameof( TelreRexServerSettings.TimezoneProperties.State))
				{
					InvokePropertyChanged(sender, args);
				}
			}

			public override void Dispose()
			{
				// ReSharper disable once ForCanBeConvertedToForeach
				for (var i = 0; i < _server.Settings.Timezone.Length; ++i)
				{
					var settingsTimezone = _server.Settings.Timezone[i];
					settingsTimezone.PropertyChanged -= TimezoneOnPropertyChanged;
				}
				base.Dispose();
			}
		}
	}
}
