/*
 * Positional record returning a reservation count, idempotency key, signature and a read-only list
 * of error messages.
 */
using System.Collections.Generic;

namespace LicenseServer.Domain;

public record ChannelsReservationLicenseResponse(
    uint ChannelsReservationCount,
    IdempotencyKey IdempotencyKey,
    Signature Signature,
    IReadOnlyList<string> Errors);
