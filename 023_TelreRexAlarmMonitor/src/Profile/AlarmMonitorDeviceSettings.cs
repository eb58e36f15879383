using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.AlarmMonitor.AlarmEvents;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.Profile
{
	/// <summary>
	/// Правило профиля монитора тревог: событие какого типа на каком источнике показывает какой
	/// канал, сколько секунд, с каким звуком и по какому расписанию
	/// </summary>
	[DataContract(Namespace = "")]
	public abstract class AlarmMonitorDeviceSettings : NotifyObject
	{
		[DataMember(Name = nameof(EventType))]
		private IAlarmMonitorDeviceEventType _eventType;

		[DataMember(Name = nameof(AlarmRetentionSeconds))]
		private int _alarmRetentionSeconds = 10;

		[DataMember(Name = nameof(SourceChannelMarker))]
		private Marker _sourceChannelMarker;

		[DataMember(Name = nameof(OutputChannelMarker))]
		private Marker _outputChannelMarker;

		[DataMember(Name = nameof(SoundName))]
		private string _soundName;

		[DataMember(Name = nameof(ScheduleID))]
		private string _scheduleID = Guid.Empty.ToString("N");

		protected AlarmMonitorDeviceSettings()
		{
			_eventType = CreateDefaultEventType();
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			_eventType ??= CreateDefaultEventType();
			_scheduleID ??= Guid.Empty.ToString("N");
		}

		public IAlarmMonitorDeviceEventType EventType
		{
			get => _eventType;
			set => SetProperty(ref _eventType, value);
		}

		public int AlarmRetentionSeconds
		{
			get => _alarmRetentionSeconds;
			set => SetProperty(ref _alarmRetentionSeconds, value);
		}

		public Marker SourceChannelMarker
		{
			get => _sourceChannelMarker;
			set => SetProperty(ref _sourceChannelMarker, value);
		}

		public Marker OutputChannelMarker
		{
			get => _outputChannelMarker;
			set => SetProperty(ref _outputChannelMarker, value);
		}

		public string SoundName
		{
			get => _soundName;
			set => SetProperty(ref _soundName, value);
		}

		public string ScheduleID
		{
			get => _scheduleID;
			set => SetProperty(ref _scheduleID, value);
		}

		/// <summary>
		/// Типы событий, которые может выбрать правило
		/// </summary>
		public abstract IReadOnlyList<IAlarmMonitorDeviceEventType> GetAvailableEventTypes();

		protected abstract IAlarmMonitorDeviceEventType CreateDefaultEventType();

		public abstract AlarmMonitorDeviceSettings Clone();
	}
}
