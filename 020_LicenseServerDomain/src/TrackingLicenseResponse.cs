/*
 * Positional record returning the tracking flag, idempotency key and signature, plus error
 * messages.
 */
using System.Collections.Generic;

namespace LicenseServer.Domain;

public record TrackingLicenseResponse(
    bool Tracking,
    IdempotencyKey IdempotencyKey,
    Signature Signature,
    IReadOnlyList<string> Errors);
