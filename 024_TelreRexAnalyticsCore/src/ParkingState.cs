/*
 * Parking validity, numbered from 1, so the default zero names no member.
 */
namespace TelreRex.Analytics.Core;

public enum ParkingState
{
    Valid = 1,
    NotValid
}
