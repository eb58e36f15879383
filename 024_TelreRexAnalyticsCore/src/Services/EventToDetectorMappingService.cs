using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// An external source's event is taken when the channel's external source settings list the
/// detector that raises it, under the name that the configuration GUI saves for it
/// (case-insensitive); events of no listed detector, and every event of a channel without such
/// settings, are left out.
/// </summary>
public class EventToDetectorMappingService : IEventToDetectorMappingService
{
    private static readonly (Type Event, string Detector)[] Detectors =
    [
        (typeof(ClassViolatedEvent), "ClassCounting"),
        (typeof(LineEvent), "CrossLine"),
        (typeof(FireDetectedEvent), "FireDetector"),
        (typeof(AreaEvent), "IntrusionZone"),
        (typeof(MotionDetectedEvent), "Motion"),
        (typeof(HumanAppearedEvent), "ObjClassifierDetector"),
        (typeof(VehicleAppearedEvent), "ObjClassifierDetector"),
        (typeof(MotobikeAppearedEvent), "ObjClassifierDetector"),
        (typeof(BicycleAppearedEvent), "ObjClassifierDetector"),
        (typeof(BusAppearedEvent), "ObjClassifierDetector"),
        (typeof(TrainAppearedEvent), "ObjClassifierDetector"),
        (typeof(PetAppearedEvent), "ObjClassifierDetector"),
        (typeof(BirdAppearedEvent), "ObjClassifierDetector"),
        (typeof(StockAppearedEvent), "ObjClassifierDetector"),
        (typeof(AirplaneAppearedEvent), "ObjClassifierDetector"),
        (typeof(LicensePlateEvent), "RcPlateDetector"),
        (typeof(AbnormalEvent), "Sabotage"),
        (typeof(SmokeDetectedEvent), "SmokeDetector"),
        (typeof(WeaponAppearedEvent), "RcWeaponDetector"),
    ];

    public bool IsEventEnabled(Channel channel, AnalyticsEvent analyticsEvent)
    {
        var modules = channel.ExternalSourceSettings?.Modules;
        return modules != null && Detectors.Any(d => d.Event.IsInstanceOfType(analyticsEvent)
                                                     && modules.Contains(d.Detector, StringComparer.OrdinalIgnoreCase));
    }
}
