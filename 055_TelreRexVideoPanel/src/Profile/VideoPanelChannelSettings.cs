/*
 * Describes a video panel channel as a device setting. It lists the event types a channel can be
 * bound to, gives the device alarm event type as the starting choice, and copies itself.
 * GetAvailableEventTypes builds new event type objects on each call, so a filter set on one object
 * (a group, a code text, a pose) never appears in a list that another caller holds.
 * CreateDefaultEventType is protected, so only this class hierarchy can ask it for a starting
 * value. Clone is the one member here that copies the state inherited from the base class.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.VideoPanelEvents;

namespace TelreRex.VideoPanel.Profile
{
    /// <summary>
    /// The empty namespace keeps the serialized element names free of an XML namespace. This class
    /// declares no data members of its own.
    /// </summary>
    [DataContract(Namespace = "")]
    public class VideoPanelChannelSettings : VideoPanelDeviceSettings
    {
        /// <summary>
        /// Returns an array typed as IReadOnlyList, so callers cannot add entries through the
        /// interface they receive. An event type becomes selectable for a channel only if an
        /// instance of it appears in this array. The pin connected and disconnected types are not
        /// in it.
        /// </summary>
        public override IReadOnlyList<IVideoPanelDeviceEventType> GetAvailableEventTypes()
        {
            // Every entry is built with its parameterless constructor. The group, code and text
            // filters start null, and their Matches methods treat null as matching every event of
            // their kind. The pose entry starts at the standing pose.
            return new IVideoPanelDeviceEventType[]
            {
                new VideoPanelLostSignalEventType(),
                new VideoPanelRestoreSignalEventType(),
                new VideoPanelDeviceAlarmEventType(),
                new VideoPanelFaceDetectedEventType(),
                new VideoPanelFaceRecognizedEventType(),
                new VideoPanelFaceExcludeGroupsEventType(),
                new VideoPanelNotRecognizedEventType(),
                new VideoPanelLineCrossedInEventType(),
                new VideoPanelLineCrossedOutEventType(),
                new VideoPanelIntrusionEnteredEventType(),
                new VideoPanelIntrusionExitedEventType(),
                new VideoPanelObjectLeftEventType(),
                new VideoPanelObjectRemovedEventType(),
                new VideoPanelCounterInEventType(),
                new VideoPanelCounterOutEventType(),
                new VideoPanelSceneChangedEventType(),
                new VideoPanelDefocusedEventType(),
                new VideoPanelFlashedEventType(),
                new VideoPanelDarkenedEventType(),
                new VideoPanelFireDetectedEventType(),
                new VideoPanelSmokeDetectedEventType(),
                new VideoPanelLoudSoundEventType(),
                new VideoPanelLoiteringEventType(),
                new VideoPanelFaceHiddenDetectedEventType(),
                new VideoPanelFakeFaceDetectedEventType(),
                new VideoPanelSmokingDetectedEventType(),
                new VideoPanelLowSpeedDetectedEventType(),
                new VideoPanelHighSpeedDetectedEventType(),
                new VideoPanelWrongDirectionDetectedEventType(),
                new VideoPanelInactiveAreaEventType(),
                new VideoPanelActiveAreaEventType(),

                new VideoPanelHumanAppearedEventType(),
                new VideoPanelVehicleAppearedEventType(),
                new VideoPanelMotobikeAppearedEventType(),
                new VideoPanelBicycleAppearedEventType(),
                new VideoPanelBusAppearedEventType(),
                new VideoPanelTrainAppearedEventType(),
                new VideoPanelPetAppearedEventType(),
                new VideoPanelBirdAppearedEventType(),
                new VideoPanelStockAppearedEventType(),
                new VideoPanelAirplaneAppearedEventType(),
                new VideoPanelWeaponAppearedEventType(),

                new VideoPanelWagonNumberUnrecognizedEventType(),
                new VideoPanelWagonNumberRecognizedEventType(),
                new VideoPanelCarNumberRecognizedEventType(),
                new VideoPanelCarNumberUnrecognizedEventType(),
                new VideoPanelCarNumberDetectedEventType(),
                new VideoPanelCarGroupEventType(),
                new VideoPanelPassageExceededEventType(),
                new VideoPanelCarExcludeGroupsEventType(),

                new VideoPanelAlarmEventType(),
                new VideoPanelNoFaceMaskDetectedEventType(),
                new VideoPanelNoHardhatDetectedEventType(),
                new VideoPanelNoTopCoverallsDetectedEventType(),
                new VideoPanelNoBottomCoverallsDetectedEventType(),
                new VideoPanelTemperatureDetectedEventType(),
                new VideoPanelFeverDetectedEventType(),
                new VideoPanelTextIntegrationEventType(),
                new VideoPanelHumanInDangerEventType(),
                new VideoPanelMaxObjectViolatedEventType(),

                new VideoPanelDeviceActivatedEventType(),
                new VideoPanelDeviceInactivatedEventType(),
                new VideoPanelObstacleAppearedEventType(),
                new VideoPanelObstacleDisappearedEventType(),
                new VideoPanelCodeRecognizedEventType(),
                new VideoPanelCodeUnrecognizedEventType(),
                new VideoPanelCodeNotFoundEventType(),
                new VideoPanelShowCameraOrionEventType(),
                new VideoPanelMaxVolumeViolatedEventType(),
                new VideoPanelMinVolumeViolatedEventType(),
                new VideoPanelMaxAreaViolatedEventType(),
                new VideoPanelMinAreaViolatedEventType(),
                new VideoPanelMaxHeightViolatedEventType(),
                new VideoPanelMinHeightViolatedEventType(),
                new VideoPanelGestureReactionEventType(),
                new VideoPanelPoseDetectedEventType(),
                new VideoPanelMinClassViolatedEventType(),
                new VideoPanelMaxClassViolatedEventType(),
                new VideoPanelNoGlassesDetectedEventType(),
                new VideoPanelNoRespiratorDetectedEventType(),
                new VideoPanelNoGlovesDetectedEventType(),
                new VideoPanelNoBootsDetectedEventType(),
                new VideoPanelNoGasMaskDetectedEventType(),
                new VideoPanelNoBabushkaDetectedEventType(),
                new VideoPanelNoHeadphonesDetectedEventType(),
                new VideoPanelNoHelmetDetectedEventType(),
                new VideoPanelNoSafetyRopeDetectedEventType(),
                new VideoPanelPhoneFoundEventType(),
                new VideoPanelKnifeFoundEventType(),
                new VideoPanelGunFoundEventType(),
                new VideoPanelStickFoundEventType(),
                new VideoPanelShockerFoundEventType(),
                new VideoPanelSprayFoundEventType(),
                new VideoPanelBackpackFoundEventType(),
                new VideoPanelArmUnsafeEventType(),
                new VideoPanelLegUnsafeEventType(),
                new VideoPanelHeadUnsafeEventType(),
                new VideoPanelBodyUnsafeEventType()
            };
        }

        /// <summary>
        /// Device alarm is also an entry in GetAvailableEventTypes, so the starting value is always
        /// one of the listed choices. Each call creates a new instance.
        /// </summary>
        protected override IVideoPanelDeviceEventType CreateDefaultEventType()
        {
            // Initial value
            return new VideoPanelDeviceAlarmEventType();
        }

        /// <summary>
        /// Returns a new VideoPanelChannelSettings whose EventType comes from EventType.Clone().
        /// SourceMarker and VideoPanelID are assigned as they stand. A null EventType throws a
        /// NullReferenceException here. Any setting later added to this class or its base must also
        /// be copied here, or the copy will lose it.
        /// </summary>
        public override VideoPanelDeviceSettings Clone()
        {
            // The object initializer assigns each value through its property setter on the new
            // instance.
            return new VideoPanelChannelSettings
            {
                EventType = EventType.Clone(),
                SourceMarker = SourceMarker,
                VideoPanelID = VideoPanelID
            };
        }
    }
}
