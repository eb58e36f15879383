/*
 * Holds enterprise license counts plus the features mask that is stored in the binary layout.
 */
namespace TelreRex.Guardant.Domain;

public record EnterpriseLicenses(
    uint LicenseCount,
    uint LicenseChannelReservationCount,
    EnterpriseFeaturesMask FeaturesMask);
