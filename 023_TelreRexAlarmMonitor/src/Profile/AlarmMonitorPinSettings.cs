/*
 * Describes a dry contact open-close point shown in the alarm monitor window. It extends the base
 * device settings with a serialized PinMarker that identifies the point. It limits the event
 * choices to pin connected and disconnected, with connected as the default. Clone copies PinMarker
 * together with the inherited settings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.AlarmMonitor.AlarmEvents;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.Profile
{
	/// <summary>
	/// Вывод точки размыкания-замыкания(сухого контакта) в окне монитора событий
	/// </summary>
	[DataContract(Namespace = "")]
	public class AlarmMonitorPinSettings : AlarmMonitorDeviceSettings
	{
		#region Fields

		/// <summary>
		/// The field is private but is stored under the public property's name, so saved profiles
		/// use the key PinMarker.
		/// </summary>
		[DataMember(Name = nameof(PinMarker))]
		private Marker _pinMarker;

		#endregion


		#region Properties

		/// <summary>
		/// Идентификатор точки размыкания-замыкания
		/// </summary>
		public Marker PinMarker
		{
			get => _pinMarker;
			// Writes through the base SetProperty helper instead of assigning _pinMarker directly.
			set => SetProperty(ref _pinMarker, value);
		}

		#endregion


		#region Instantiating

		/// <inheritdoc />
		public override IReadOnlyList<IAlarmMonitorDeviceEventType> GetAvailableEventTypes()
		{
			// Only these two pin state types are offered, and the default from
			// CreateDefaultEventType is the first of them.
			return new IAlarmMonitorDeviceEventType[]
			{
				new AlarmMonitorPinConnectedEventType(),
				new AlarmMonitorPinDisconnectedEventType()
			};
		} //GetAvailableEventTypes

		/// <inheritdoc />
		protected override IAlarmMonitorDeviceEventType CreateDefaultEventType() => new AlarmMonitorPinConnectedEventType();

		/// <inheritdoc />
		public override AlarmMonitorDeviceSettings Clone() => new AlarmMonitorPinSettings
		{
			EventType             = EventType.Clone(),
			AlarmRetentionSeconds = AlarmRetentionSeconds,
			SourceChannelMarker   = SourceChannelMarker,
			OutputChannelMarker   = OutputChannelMarker,
			PinMarker             = PinMarker,
			SoundName             = SoundName
		}; //Clone

		#endregion
	} //AlarmMonitorPinSettings
} //TelreRex.AlarmMonitor.Profile
