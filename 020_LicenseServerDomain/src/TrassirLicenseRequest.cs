/*
 * Positional record carrying an unsigned servers count, an idempotency key and a signature.
 */
namespace LicenseServer.Domain;

public record TrassirLicenseRequest(
    uint TrassirServersCount,
    IdempotencyKey IdempotencyKey,
    Signature Signature);
