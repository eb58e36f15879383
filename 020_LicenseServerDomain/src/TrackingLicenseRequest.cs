/*
 * Positional record carrying a tracking flag with its idempotency key and signature.
 */
namespace LicenseServer.Domain;

public record TrackingLicenseRequest(
    bool Tracking,
    IdempotencyKey IdempotencyKey,
    Signature Signature);
