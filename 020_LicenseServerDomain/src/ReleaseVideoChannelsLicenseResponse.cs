/*
 * Has the same three fields as the release request, so the reply can echo the server, key and
 * signature.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace LicenseServer.Domain;

public record ReleaseVideoChannelsLicenseResponse(
    VideoServerId ServerId,
    IdempotencyKey IdempotencyKey,
    Signature Signature);
