/*
 * Issues and validates HMAC-SHA256 signed JWTs using one random key per process. CreateToken signs
 * with that key and CreateTokenValidator builds validation parameters from the same bytes, so a
 * token validates only in the process that issued it and stops validating after a restart.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using TelreRex.Integration.PercoWeb.Interfaces;

namespace TelreRex.Integration.PercoWeb.AuthenticationSchemes;

internal class JwtProvider: IJwtProvider
{
    private const string Audience = "TelreRex.Client";
    private const string Issuer = "TelreRex.Integration.PercoWeb";
    private static readonly TimeSpan LiveTime = TimeSpan.FromMinutes(30);
    private static readonly byte[] Key;

    /// <summary>
    /// Fills the 32-byte key once, when the type is first used; every token and validator in the
    /// process shares it.
    /// </summary>
    static JwtProvider()
    {
        using var rng = RandomNumberGenerator.Create();
        var key = new byte[32]; // Size for HS256
        rng.GetBytes(key);
        Key = key;
    }

    public string CreateToken(string login, out DateTime expiresDateTimeUtc)
    {
        var securityKey = CreateSymmetricSecurityKey(Key);
        var creationDateTimeUtc = DateTime.UtcNow;
        // One instant sets both NotBefore and the returned expiry, so the caller's value matches
        // the token's exp claim: a token created at 12:00:00 UTC expires at 12:30:00 UTC.
        expiresDateTimeUtc = creationDateTimeUtc.Add(LiveTime);
        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Issuer = Issuer,
            Audience = Audience,
            Subject = BuildClaims(login),
            NotBefore = creationDateTimeUtc,
            Expires = expiresDateTimeUtc,
            SigningCredentials = new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256),
        };

        var tokenHandler = new JwtSecurityTokenHandler();
        var tokenValue = tokenHandler.CreateToken(tokenDescriptor);
        return tokenHandler.WriteToken(tokenValue);
    }

    /// <summary>
    /// KeyId is the hex SHA-256 of the key bytes, so the signing key and the validation key get the
    /// same id even though each is built separately.
    /// </summary>
    private static SymmetricSecurityKey CreateSymmetricSecurityKey(byte[] key) =>
        new(key)
        {
            KeyId = Convert.ToHexString(SHA256.HashData(key))
        };

    private static ClaimsIdentity BuildClaims(string login)
    {
        var claims = new List<Claim>
        {
            new(ClaimTypes.Name, login, ClaimValueTypes.String, Issuer),
            new(ClaimTypes.Role, "Admin", ClaimValueTypes.String, Issuer),
        };

        return new ClaimsIdentity(claims, JwtBearerDefaults.AuthenticationScheme);
    }

    public static TokenValidationParameters CreateTokenValidator()
    {
        var key = CreateSymmetricSecurityKey(Key);
        return new TokenValidationParameters
        {
            ValidateIssuer = true,
            ValidateAudience = true,
            ValidateLifetime = true,
            ClockSkew = TimeSpan.Zero,
            ValidateIssuerSigningKey = true,
            ValidIssuers = [Issuer],
            ValidAudience = Audience,
            IssuerSigningKey = key,
            AuthenticationType = "Token",
            NameClaimType = ClaimTypes.Name,
            RoleClaimType = ClaimTypes.Role,
        };
    }
}
