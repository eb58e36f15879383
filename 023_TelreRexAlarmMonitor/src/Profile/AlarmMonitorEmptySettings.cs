using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.AlarmMonitor.AlarmEvents;

namespace TelreRex.AlarmMonitor.Profile
{
	/// <summary>
	/// Новое правило без источника: ни одного типа события, пока источник не выбран
	/// </summary>
	[DataContract(Namespace = "")]
	public class AlarmMonitorEmptySettings : AlarmMonitorDeviceSettings
	{
		public override IReadOnlyList<IAlarmMonitorDeviceEventType> GetAvailableEventTypes() => [];

		protected override IAlarmMonitorDeviceEventType CreateDefaultEventType() => null;

		public override AlarmMonitorDeviceSettings Clone() => new AlarmMonitorEmptySettings
		{
			AlarmRetentionSeconds = AlarmRetentionSeconds,
			SourceChannelMarker   = SourceChannelMarker,
			OutputChannelMarker   = OutputChannelMarker,
			SoundName             = SoundName
		};
	}
}
