/*
 * Base record holding a dongle's type string and id, which the license-specific dongle records
 * extend.
 */
using TelreRex.Guardant.Domain;

namespace LicenseServer.Domain;

public record DongleCommonInfo(
    string Type,
    DongleId DongleId);
