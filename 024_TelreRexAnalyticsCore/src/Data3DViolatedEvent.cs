/*
 * Frame event with one measured float value. Six marker subclasses, which differ only by type,
 * stand for maximum or minimum limits on volume, area and height.
 */
namespace TelreRex.Analytics.Core
{
    public class Data3DViolatedEvent : FrameEvent
    {
        public float Value { get; set; }
    }

    public class MaxVolumeViolatedEvent : Data3DViolatedEvent
    {
    }

    public class MinVolumeViolatedEvent : Data3DViolatedEvent
    {
    }

    public class MaxAreaViolatedEvent : Data3DViolatedEvent
    {
    }

    public class MinAreaViolatedEvent : Data3DViolatedEvent
    {
    }

    public class MaxHeightViolatedEvent : Data3DViolatedEvent
    {
    }

    public class MinHeightViolatedEvent : Data3DViolatedEvent
    {
    }
}
