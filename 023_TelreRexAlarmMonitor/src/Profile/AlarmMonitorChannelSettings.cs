/*
 * Describes a video channel shown in the alarm monitor window, as a DataContract with an empty XML
 * namespace that declares no data members of its own, so all of its stored state comes from the
 * AlarmMonitorDeviceSettings base class. It overrides three hooks of that base.
 * GetAvailableEventTypes returns the analytics and signal event types a channel entry may react
 * to. CreateDefaultEventType supplies the device alarm type as the starting choice. Clone builds a
 * new channel settings object with the same retention time, source and output channel markers and
 * sound name. Clone takes its event type from EventType.Clone() rather than reusing the current
 * instance, so it needs EventType to be set before it is called.
 */
using System.Collections.Generic;
using TelreRex.AlarmMonitor.AlarmEvents;
using System.Runtime.Serialization;

namespace TelreRex.AlarmMonitor.Profile
{
	/// <summary>
	/// Видеоканал в окне монитора событий
	/// </summary>
	[DataContract(Namespace = "")]
	public class AlarmMonitorChannelSettings : AlarmMonitorDeviceSettings
	{
		#region Instantiating

		/// <inheritdoc />
		public override IReadOnlyList<IAlarmMonitorDeviceEventType> GetAvailableEventTypes()
		{
			// Each call builds a new array filled with new event type instances, so no two callers
			// share the same objects. The list covers signal loss and restore, face and number
			// plate recognition, line crossing and intrusion, object classes, protective equipment
			// checks, found items and unsafe body positions. It does not include the pin connected
			// and disconnected types, which belong to the pin settings. The default from
			// CreateDefaultEventType, AlarmMonitorDeviceAlarmEventType, is the third entry, so a
			// freshly created channel starts on a type that is also offered here.
			return new IAlarmMonitorDeviceEventType[]
			{
				new AlarmMonitorLostSignalEventType(),
				new AlarmMonitorRestoreSignalEventType(),
				new AlarmMonitorDeviceAlarmEventType(),
				new AlarmMonitorFaceDetectedEventType(),
				new AlarmMonitorFaceRecognizedEventType(),
				new AlarmMonitorFaceExcludeGroupsEventType(),
				new AlarmMonitorNotRecognizedEventType(),
				new AlarmMonitorLineCrossedInEventType(),
				new AlarmMonitorLineCrossedOutEventType(),
				new AlarmMonitorIntrusionEnteredEventType(),
				new AlarmMonitorIntrusionExitedEventType(),
				new AlarmMonitorObjectLeftEventType(),
				new AlarmMonitorObjectRemovedEventType(),
				new AlarmMonitorCounterInEventType(),
				new AlarmMonitorCounterOutEventType(),
				new AlarmMonitorSceneChangedEventType(),
				new AlarmMonitorDefocusedEventType(),
				new AlarmMonitorFlashedEventType(),
				new AlarmMonitorDarkenedEventType(),
				new AlarmMonitorFireDetectedEventType(),
				new AlarmMonitorSmokeDetectedEventType(),
				new AlarmMonitorLoudSoundEventType(),
				new AlarmMonitorLoiteringEventType(),
				new AlarmMonitorFaceHiddenDetectedEventType(),
				new AlarmMonitorFakeFaceDetectedEventType(),
				new AlarmMonitorSmokingDetectedEventType(),
				new AlarmMonitorLowSpeedDetectedEventType(),
				new AlarmMonitorHighSpeedDetectedEventType(),
				new AlarmMonitorWrongDirectionDetectedEventType(),
				new AlarmMonitorActiveAreaEventType(),
				new AlarmMonitorInactiveAreaEventType(),
				new AlarmMonitorHumanAppearedEventType(),
				new AlarmMonitorVehicleAppearedEventType(),
				new AlarmMonitorMotobikeAppearedEventType(),
				new AlarmMonitorBicycleAppearedEventType(),
				new AlarmMonitorBusAppearedEventType(),
				new AlarmMonitorTrainAppearedEventType(),
				new AlarmMonitorPetAppearedEventType(),
				new AlarmMonitorBirdAppearedEventType(),
				new AlarmMonitorStockAppearedEventType(),
				new AlarmMonitorAirplaneAppearedEventType(),
				new AlarmMonitorWeaponAppearedEventType(),
				new AlarmMonitorWagonNumberUnrecognizedEventType(),
				new AlarmMonitorWagonNumberRecognizedEventType(),
				new AlarmMonitorAlarmEventType(),
				new AlarmMonitorCarAlarmEventType(),
				new AlarmMonitorCarNumberRecognizedEventType(),
				new AlarmMonitorCarNumberUnrecognizedEventType(),
				new AlarmMonitorCarNumberDetectedEventType(),
				new AlarmMonitorCarGroupEventType(),
				new AlarmMonitorCarExcludeGroupsEventType(),
				new AlarmMonitorNoFaceMaskDetectedEventType(),
				new AlarmMonitorNoHardhatDetectedEventType(),
				new AlarmMonitorNoTopCoverallsDetectedEventType(),
				new AlarmMonitorNoBottomCoverallsDetectedEventType(),
				new AlarmMonitorPassageExceededEventType(),
				new AlarmMonitorTextIntegrationEventType(),
				new AlarmMonitorHumanInDangerEventType(),
				new AlarmMonitorTemperatureDetectedEventType(),
				new AlarmMonitorFeverDetectedEventType(),
				new AlarmMonitorMaxObjectViolatedEventType(),
				new AlarmMonitorDeviceActivatedEventType(),
				new AlarmMonitorDeviceInactivatedEventType(),
				new AlarmMonitorObstacleAppearedEventType(),
				new AlarmMonitorCodeRecognizedEventType(),
				new AlarmMonitorCodeUnrecognizedEventType(),
				new AlarmMonitorCodeNotFoundEventType(),
				new AlarmMonitorShowCameraOrionEventType(),
				new AlarmMonitorMaxVolumeViolatedEventType(),
				new AlarmMonitorMaxAreaViolatedEventType(),
				new AlarmMonitorMaxHeightViolatedEventType(),
				new AlarmMonitorGestureReactionEventType(),
				new AlarmMonitorMaxClassViolatedEventType(),
				new AlarmMonitorPoseDetectedEventType(),
				new AlarmMonitorNoGlassesDetectedEventType(),
				new AlarmMonitorNoRespiratorDetectedEventType(),
				new AlarmMonitorNoGlovesDetectedEventType(),
				new AlarmMonitorNoBootsDetectedEventType(),
				new AlarmMonitorNoGasMaskDetectedEventType(),
				new AlarmMonitorNoBabushkaDetectedEventType(),
				new AlarmMonitorNoHeadphonesDetectedEventType(),
				new AlarmMonitorNoHelmetDetectedEventType(),
				new AlarmMonitorNoSafetyRopeDetectedEventType(),
				new AlarmMonitorPhoneFoundEventType(),
				new AlarmMonitorKnifeFoundEventType(),
				new AlarmMonitorGunFoundEventType(),
				new AlarmMonitorStickFoundEventType(),
				new AlarmMonitorShockerFoundEventType(),
				new AlarmMonitorSprayFoundEventType(),
				new AlarmMonitorBackpackFoundEventType(),
				new AlarmMonitorArmUnsafeEventType(),
				new AlarmMonitorLegUnsafeEventType(),
				new AlarmMonitorHeadUnsafeEventType(),
				new AlarmMonitorBodyUnsafeEventType(),
			};
		} //GetAvailableEventTypes

		/// <inheritdoc />
		protected override IAlarmMonitorDeviceEventType CreateDefaultEventType() => new AlarmMonitorDeviceAlarmEventType();

		/// <inheritdoc />
		public override AlarmMonitorDeviceSettings Clone() => new AlarmMonitorChannelSettings
		{
			EventType             = EventType.Clone(),
			AlarmRetentionSeconds = AlarmRetentionSeconds,
			OutputChannelMarker   = OutputChannelMarker,
			SourceChannelMarker   = SourceChannelMarker,
			SoundName             = SoundName
		}; //Clone
		#endregion
	} //AlarmMonitorChannelSettings
} //TelreRex.AlarmMonitor.Profile
