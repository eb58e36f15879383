/*
 * Carries a video server id, an idempotency key and a signature for a channel-license release
 * request.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace LicenseServer.Domain;

public record ReleaseVideoChannelsLicenseRequest(
    VideoServerId ServerId,
    IdempotencyKey IdempotencyKey,
    Signature Signature);
