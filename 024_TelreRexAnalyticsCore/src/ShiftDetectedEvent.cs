namespace TelreRex.Analytics.Core;

/// <summary>
/// The camera's view shifted against its anchors: the anchors' new vector and the object (id and
/// class) that the shift was seen on.
/// </summary>
public class ShiftDetectedEvent : FrameEvent
{
    public AnchorVector AnchorVector { get; set; }

    public Guid ObjectID { get; set; }

    public ObjectClassType ClassType { get; set; }

    public float ClassConfidence { get; set; }
}
