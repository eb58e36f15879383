/*
 * Immutable pair of parking and repeated-passage settings, compared by value.
 */
namespace TelreRex.Analytics.Core;

public record PostProcessingSettings(ParkingSettings Parking, RepeatedPassageSettings RepeatedPassage);
