namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
///     Shape of counted objects; the values are those the analytics server sends
/// </summary>
public enum Shape
{
    Nothing = 0x00,
    Triangle = 0x01,
    Quadrangle = 0x02,
    Circle = 0x04
}
