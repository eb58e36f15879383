/*
 * Enumerates the icon kinds of the TelreRex pack, each tagged with a Description attribute holding
 * a short name. TelreRexImageExtension uses a kind as the key into
 * PackIconTelreRexDataFactory.DataIndex to get its path data, and TelreRexIconExtension passes a
 * kind to PackIconExtensionHelper.GetPackIcon. No member sets an explicit value, so values run
 * upward from 0 for None in declaration order. Inserting or reordering members changes the numbers
 * of all later members.
 */
using System.ComponentModel;

// ReSharper disable InconsistentNaming
namespace MahApps.Metro.IconPacks.TelreRex
{
    /// <summary>
    /// Icon pack kinds for PackIconTelreRexKind.
    /// </summary>
    public enum PackIconTelreRexKind
    {
        /// <summary>
        /// None is value 0, so an unset Kind property or default(PackIconTelreRexKind) yields it.
        /// </summary>
        [Description("empty placeholder")]
        None,
        [Description("smoke")]
        Smoke,
        [Description("slow-motion")]
        SlowMotion,
        /// <summary>
        /// Shares the description "no-face-mask" with NoFaceMask below, so the description text
        /// alone cannot tell these two members apart.
        /// </summary>
        [Description("no-face-mask")]
        NoFaceMaskEvent,
        [Description("no-face-mask")]
        NoFaceMask,
        [Description("add-car")]
        AddCar,
        [Description("device-activated")]
        DeviceActivated,
        [Description("device-inactivated")]
        DeviceInactivated,
        [Description("device-control-detector")]
        DeviceControlDetector,
        [Description("human-alert")]
        HumanAlert,
        [Description("human-in-zone")]
        HumanInZone,
        [Description("zone-control-detector")]
        ZoneControlDetector,
        [Description("room-control-detector")]
        RoomControlDetector,
        [Description("room-control3D-detector")]
        RoomControl3DDetector,
        [Description("obstacle-appeared")]
        ObstacleAppeared,
        /// <summary>
        /// The description says car-entered rather than following the member name; ExitParking and
        /// DropAllCars below also differ from their descriptions.
        /// </summary>
        [Description("car-entered")]
        EnterParking,
        [Description("car-left")]
        ExitParking,
        [Description("parking-now")]
        ParkingNow,
        [Description("parking")]
        Parking,
        [Description("sabotage")]
        Sabotage,
        [Description("train")]
        Train,
        [Description("cow")]
        Cow,
        [Description("remove-all-cars")]
        DropAllCars,
        [Description("object-class-detector")]
        ObjectClassDetector,
        [Description("multi-export-mode")]
        MultiExportMode,
        [Description("exit-to-app-light")]
        ExitToAppLight,
        [Description("back-burger")]
        BackBurger,
        [Description("sort-up")]
        SortUp,
        [Description("sort-down")]
        SortDown,
        [Description("sort-channel-up")]
        SortChannelUp,
        [Description("sort-channel-down")]
        SortChannelDown,
        [Description("minimize-light")]
        MinimizeLight,
        [Description("maximize-light")]
        MaximizeLight,
        [Description("video-cell-indicator")]
        VideoCellIndicator,
        [Description("qr-verification-detector")]
        QrVerificationDetector,
        [Description("ptz-cctv")]
        PtzCctv,
        [Description("coveralls-control-detector")]
        CoverallsControlDetector,
        [Description("no-top-coveralls-detected")]
        NoTopCoverallsDetected,
        [Description("no-bottom-coveralls-detected")]
        NoBottomCoverallsDetected,
        /// <summary>
        /// The six volume, area and height members end in EventIcon, but their descriptions drop
        /// that suffix.
        /// </summary>
        [Description("max-volume-violated")]
        MaxVolumeViolatedEventIcon,
        [Description("min-volume-violated")]
        MinVolumeViolatedEventIcon,
        [Description("max-area-violated")]
        MaxAreaViolatedEventIcon,
        [Description("min-area-violated")]
        MinAreaViolatedEventIcon,
        [Description("max-height-violated")]
        MaxHeightViolatedEventIcon,
        [Description("min-height-violated")]
        MinHeightViolatedEventIcon,
        [Description("volume-3D")]
        Volume3DDetector,
        [Description("gesture-detector")]
        GestureDetector,
        [Description("gesture-event-note")]
        GestureEventNote,
        [Description("gesture-event-alarm")]
        GestureEventAlarm,
        [Description("gesture-event-help")]
        GestureEventHelp,
        [Description("gesture-event-medical")]
        GestureEventMedical,
        /// <summary>
        /// The member name capitalizes SOS while the description stays lowercase.
        /// </summary>
        [Description("gesture-event-sos")]
        GestureEventSOS,
        [Description("gesture-event-danger")]
        GestureEventDanger,
        [Description("gesture-event-trouble")]
        GestureEventTrouble,
        [Description("gesture-event-fire")]
        GestureEventFire,
        [Description("pose-detector")]
        PoseDetector,
        /// <summary>
        /// PoseStanding, PoseSquatting and PoseLying follow PoseDetector, as the gesture event
        /// members follow GestureDetector; their order affects only their implicit numbers.
        /// </summary>
        [Description("pose-standing")]
        PoseStanding,
        [Description("pose-squatting")]
        PoseSquatting,
        [Description("pose-lying")]
        PoseLying,
        [Description("multi-object-counter-detector")]
        MultiObjectCounterDetector,
        [Description("class-counting-notify")]
        ClassCountingNotify,
        [Description("class-counting-widget")]
        ClassCountingWidget,
        /// <summary>
        /// Uses an underscore where most descriptions use hyphens; ExportExcel below does the same.
        /// </summary>
        [Description("multi_cctv")]
        MultiCctv,
        [Description("event-handling-icon")]
        EventHandlingIcon,
        /// <summary>
        /// The description and the member name differ here, as they also do for
        /// HeadUnsafeEventReport and BodyUnsafeEventReport below.
        /// </summary>
        [Description("no-protective-equipment-icon")]
        NPEModuleIcon,
        [Description("glasses-event-icon")]
        GlassesEventIcon,
        [Description("respirator-event-icon")]
        RespiratorEventIcon,
        [Description("gloves-event-icon")]
        GlovesEventIcon,
        [Description("boots-event-icon")]
        BootsEventIcon,
        [Description("gasmask-event-icon")]
        GasMaskEventIcon,
        [Description("babushka-event-icon")]
        BabushkaEventIcon,
        /// <summary>
        /// The description mixes camelCase into the hyphenated form.
        /// </summary>
        [Description("safetyRope-event-icon")]
        SafetyRopeEventIcon,
        [Description("person-checkpoint-widget")]
        PersonCheckpointWidget,
        [Description("export_excel")]
        ExportExcel,
        [Description("items-detector")]
        ItemsDetector,
        [Description("stick-event-icon")]
        StickFoundEventIcon,
        [Description("shocker-event-icon")]
        ShockerFoundEventIcon,
        [Description("device-activity-report")]
        DeviceActivityReport,
        [Description("safety-control")]
        SafetyControl,
        [Description("arm-unsafe-event-icon")]
        ArmUnsafeEventIcon,
        [Description("leg-unsafe-event-icon")]
        LegUnsafeEventIcon,
        /// <summary>
        /// These member names end in Report while their descriptions end in event-icon, unlike
        /// ArmUnsafeEventIcon and LegUnsafeEventIcon above.
        /// </summary>
        [Description("head-unsafe-event-icon")]
        HeadUnsafeEventReport,
        /// <summary>
        /// This is the last member, so adding new kinds after it keeps the numeric values of all
        /// existing members unchanged.
        /// </summary>
        [Description("body-unsafe-event-icon")]
        BodyUnsafeEventReport,
    }
}
