/*
 * Adds a middleware license to the common dongle fields, passing type and id to the base record.
 */
using TelreRex.Guardant.Domain;

namespace LicenseServer.Domain;

public record DongleMiddlewareInfo(
    string Type, 
    DongleId DongleId, 
    MiddlewareLicense License) : DongleCommonInfo(Type, DongleId);
