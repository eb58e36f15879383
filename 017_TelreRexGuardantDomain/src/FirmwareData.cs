/*
 * Groups a program number with the list of feature entries it carries.
 */
namespace TelreRex.Guardant.Domain;

public record FirmwareData(
    ProgramNumber ProgramNumber,
    IReadOnlyList<FeatureData> Licenses);
