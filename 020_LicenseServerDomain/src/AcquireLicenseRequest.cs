/*
 * Immutable request pairing a server name with its required license, idempotency key and
 * signature.
 */
namespace LicenseServer.Domain;

public record AcquireLicenseRequest( string ServerName,
                                     AnalyticsServerLicense RequiringLicense,
                                     IdempotencyKey IdempotencyKey,
                                     Signature Signature ) ;
