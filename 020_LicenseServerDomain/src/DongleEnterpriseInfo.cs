/*
 * Adds an enterprise license to the common dongle fields, passing type and id to the base record.
 */
using TelreRex.Guardant.Domain;

namespace LicenseServer.Domain;

public record DongleEnterpriseInfo(
    string Type, 
    DongleId DongleId, 
    EnterpriseLicense License) : DongleCommonInfo(Type, DongleId);
