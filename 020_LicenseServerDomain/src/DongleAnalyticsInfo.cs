/*
 * Adds an analytics server license to the common dongle fields, passing type and id to the base
 * record.
 */
using TelreRex.Guardant.Domain;

namespace LicenseServer.Domain;

public record DongleAnalyticsInfo(
    string Type, 
    DongleId DongleId, 
    AnalyticsServerLicense License) : DongleCommonInfo(Type, DongleId);
