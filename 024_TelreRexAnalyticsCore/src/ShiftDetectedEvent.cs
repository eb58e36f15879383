namespace TelreRex.Analytics.Core;

/// <summary>
/// The camera's view shifted against its anchors: the anchors' new vector and the class of the
/// object that the shift was seen on.
/// </summary>
public class ShiftDetectedEvent : FrameEvent
{
    public AnchorVector AnchorVector { get; set; }

    public ObjectClassType ClassType { get; set; }

    public float ClassConfidence { get; set; }
}
