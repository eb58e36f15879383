namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
///     Direction of a recognized object; the values are those the analytics server sends
/// </summary>
public enum MovingDirection
{
    Unknown = 0,
    Left = 0x03,
    Right = 0x04,
    Toward = 0x05,
    Backward = 0x06,
    LeftTop = 0x07,
    LeftBottom = 0x08,
    RightTop = 0x09,
    RightBottom = 0x0A
}
