/*
 * Enumerates frame field orders, with zero meaning unknown and one progressive.
 */
namespace TelreRex.Codec;

public enum AVFieldOrder
{
    AV_FIELD_UNKNOWN = 0,
    AV_FIELD_PROGRESSIVE = 1,
    AV_FIELD_TT = 2,
    AV_FIELD_BB = 3,
    AV_FIELD_TB = 4,
    AV_FIELD_BT = 5
}
