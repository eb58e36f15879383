/*
 * Holds one feature as a pair of 16-bit unsigned key and value.
 */
namespace TelreRex.Guardant.Domain;

public record FeatureData(ushort Key, ushort Value);
