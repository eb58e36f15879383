/*
 * Positional record returning the users-actions logging flag, idempotency key, signature and a
 * read-only list of error messages.
 */
using System.Collections.Generic;

namespace LicenseServer.Domain;

public record UsersActionsLoggingLicenseResponse(
    bool UsersActionsLogging,
    IdempotencyKey IdempotencyKey,
    Signature Signature,
    IReadOnlyList<string> Errors);
