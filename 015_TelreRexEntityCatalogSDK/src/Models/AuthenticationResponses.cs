/*
 * Immutable token results: either an access token alone, or an access and refresh token pair, each
 * lifetime given as seconds and as a DateTimeOffset expiry.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record AccessTokenResponse(
    string AccessToken,
    string TokenType,
    long ExpiresInSeconds,
    DateTimeOffset ExpiresAtUtc);

public sealed record TokenResponse(
    string AccessToken,
    string RefreshToken,
    string TokenType,
    long AccessTokenExpiresInSeconds,
    DateTimeOffset AccessTokenExpiresAtUtc,
    long RefreshTokenExpiresInSeconds,
    DateTimeOffset RefreshTokenExpiresAtUtc);
