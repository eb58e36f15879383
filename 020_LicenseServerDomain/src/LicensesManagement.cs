/*
 * Immutable records for license management: pending server requests, dongle descriptions,
 * requested-versus-obtained licenses, and signed, idempotency-keyed acquire and release messages.
 */
namespace LicenseServer.Domain;

using System;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Guardant.Domain;

public record RequestsListItem(
    AnalyticsServerId ServerId,
    DateTime Timestamp,
    string ServerName,
    AnalyticsServerLicense RequiringLicense);

public record DongleInfo(
    string Type,
    DongleId DongleId,
    AnalyticsServerLicense License);

/// <summary>
/// Keeps the requested and the obtained license as two separate values.
/// </summary>
public record AnalyticsServerObtainedLicenseInfo(AnalyticsServerLicense Requested, AnalyticsServerLicense Obtained);

/// <summary>
/// Carries no license value, only the idempotency key and signature.
/// </summary>
public record ReleaseLicenseRequest(IdempotencyKey IdempotencyKey, Signature Signature);

public record AcquireLicenseResponse(AnalyticsServerLicense License, IdempotencyKey IdempotencyKey, Signature Signature);
