/*
 * Positional record carrying a channel reservation count, an idempotency key and a signature.
 */
namespace LicenseServer.Domain;

public record ChannelsReservationLicenseRequest(
    uint ChannelsReservationCount,
    IdempotencyKey IdempotencyKey,
    Signature Signature);
