/*
 * Immutable request and response records for licensing trigger and radar counts and the
 * event-handling and user-actions-logging switches; each carries an idempotency key and signature,
 * and each response adds a list of error strings.
 */
using System.Collections.Generic;

namespace LicenseServer.Domain;

/// <summary>
/// The count is unsigned, so negative values cannot be expressed.
/// </summary>
public record TriggersLicenseRequest(uint TriggersCount, IdempotencyKey IdempotencyKey, Signature Signature);

public record TriggersLicenseResponse(uint TriggersCount, IdempotencyKey IdempotencyKey, Signature Signature, IReadOnlyList<string> Errors);

public record RadarsLicenseRequest(uint RadarsCount, IdempotencyKey IdempotencyKey, Signature Signature);

public record RadarsLicenseResponse(uint RadarsCount, IdempotencyKey IdempotencyKey, Signature Signature, IReadOnlyList<string> Errors);

/// <summary>
/// A boolean rather than a count: the feature is simply enabled or disabled.
/// </summary>
public record EventHandlingLicenseRequest(bool EventHandling, IdempotencyKey IdempotencyKey, Signature Signature);

public record EventHandlingLicenseResponse(bool EventHandling, IdempotencyKey IdempotencyKey, Signature Signature, IReadOnlyList<string> Errors);

public record UsersActionsLoggingLicenseRequest(bool UsersActionsLogging, IdempotencyKey IdempotencyKey, Signature Signature);
