/*
 * Draws the object tied to an event, but only when the event's exact runtime type is on a fixed
 * allow-list. Face objects go to a face drawer and every other object goes to a tracked-object
 * drawer. Both drawers are created once per instance and reused for every call.
 */
using System.Drawing;
using TelreRex.Analytics.Core;
using JetBrains.Annotations;
using OpenCvSharp;
using Point = OpenCvSharp.Point;

namespace TelreRex.Analytics.Sources.Visualizer;

internal class RelatedObjectDrawer
{
    private readonly FaceObjectDrawer _faceObjectDrawer = new();
    private readonly TrackedObjectDrawer _trackedObjectDrawer = new();

    public void DrawObject([NotNull] Mat img, [NotNull] ObjectRelatedEvent analyticsEvent, [NotNull] AnalyticsObject obj)
    {
        // Events whose type is not on the list draw nothing here. The caller does not fall back to
        // another drawer in that case.
        bool isDrawableObject = IsDrawableObject(analyticsEvent);
        if (isDrawableObject)
        {
            var drawer = GetObjectDrawer(obj);
            drawer.DrawObject(img, obj);
        }
    }
    
    /// <summary>
    /// The choice depends only on the object's type, not on the event. A face event whose related
    /// object is not a FaceObject is drawn by the tracked-object drawer.
    /// </summary>
    private ObjectDrawer GetObjectDrawer(AnalyticsObject obj)
    {
        if (obj is FaceObject)
            return _faceObjectDrawer;
        return _trackedObjectDrawer;
    }

    /// <summary>
    /// Entries are matched by exact type. A derived event type is skipped unless it is listed
    /// itself, even when its base type is on the list.
    /// </summary>
    private static readonly IReadOnlyList<Type> CanBeDrawn =
    [
        typeof(LineEvent),
        typeof(LineCrossedInEvent),
        typeof(LineCrossedOutEvent),
        typeof(IntrusionEnteredEvent),
        typeof(IntrusionExitedEvent),
        typeof(FaceDetectedEvent),
        typeof(NoFaceMaskEvent),
        typeof(NoHardhatEvent),
        typeof(NoTopCoverallsEvent),
        typeof(NoBottomCoverallsEvent),
        typeof(ObjectLeftEvent),
        typeof(ObjectRemovedEvent),
        typeof(LowSpeedEvent),
        typeof(HighSpeedEvent),
        typeof(WrongDirectionEvent),
        typeof(HumanAppearedEvent),
        typeof(VehicleAppearedEvent),
        typeof(MotobikeAppearedEvent),
        typeof(BicycleAppearedEvent),
        typeof(BusAppearedEvent),
        typeof(TrainAppearedEvent),
        typeof(PetAppearedEvent),
        typeof(BirdAppearedEvent),
        typeof(StockAppearedEvent),
        typeof(AirplaneAppearedEvent),
        typeof(ObjectAppearedEvent),
        typeof(WeaponAppearedEvent),
        typeof(ObstacleAppearedEvent),
        typeof(ObstacleDisappearedEvent),
        typeof(HumanInDangerEvent),
        typeof(FakeFaceDetectedEvent),
        typeof(CodeRecognizedEvent),
        typeof(CodeUnrecognizedEvent),
        typeof(CodeNotFoundEvent),
        typeof(SmokingDetectedEvent),
        typeof(GestureReactionEvent),
        typeof(PoseDetectedEvent),
        typeof(HumanLoiteringEvent),
        typeof(NoGlassesEvent),
        typeof(NoRespiratorEvent),
        typeof(NoGlovesEvent),
        typeof(NoBootsEvent),
        typeof(NoGasMaskEvent),
        typeof(NoBabushkaEvent),
        typeof(NoHeadphonesEvent),
        typeof(NoHelmetEvent),
        typeof(NoSafetyRopeEvent),
        typeof(NoCapEvent),
        typeof(PhoneFoundEvent),
        typeof(KnifeFoundEvent),
        typeof(GunFoundEvent),
        typeof(StickFoundEvent),
        typeof(ShockerFoundEvent),
        typeof(SprayFoundEvent),
        typeof(BackpackFoundEvent),
        typeof(FireDetectedEvent),
        typeof(SmokeDetectedEvent),
        typeof(ArmUnsafeEvent),
        typeof(LegUnsafeEvent),
        typeof(HeadUnsafeEvent),
        typeof(BodyUnsafeEvent),
    ];

    private static bool IsDrawableObject([NotNull] ObjectRelatedEvent ev)
    {
        var type = ev.GetType();
        // This is a linear search through the list on every call, comparing Type objects for
        // equality.
        return CanBeDrawn.Contains(type);
    }
}
