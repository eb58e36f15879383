/*
 * Immutable record holding one unsigned 32-bit license count.
 */
namespace TelreRex.Guardant.Domain;

public record NvrLicenses(uint LicenseCount);
