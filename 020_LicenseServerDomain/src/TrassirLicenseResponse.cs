/*
 * Positional record returning the servers count, idempotency key and signature, plus error
 * messages.
 */
using System.Collections.Generic;

namespace LicenseServer.Domain;

public record TrassirLicenseResponse(
    uint TrassirServersCount,
    IdempotencyKey IdempotencyKey,
    Signature Signature,
    IReadOnlyList<string> Errors);
