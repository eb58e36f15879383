/*
 * Issues and validates HMAC-SHA256 signed JWTs whose signing key lives only in process memory. The
 * static constructor fills a random 32-byte key once per process, so tokens issued before a
 * restart fail validation afterwards. CreateToken signs a 30-minute token naming the login and a
 * fixed Admin role. CreateTokenValidator builds parameters over the same key, issuer and audience,
 * so the two must change together.
 */
using Microsoft.IdentityModel.Tokens;
using TelreRex.Integrations.PercoWeb.Interfaces;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
namespace TelreRex.Integrations.PercoWeb.AuthenticationSchemes;

internal class JwtProvider : IJwtProvider
{
    private const string Audience = "TelreRex.Client";
    private const string Issuer = "TelreRex.Integrations.PercoWeb";
    private static readonly TimeSpan LiveTime = TimeSpan.FromMinutes(30);
    /// <summary>
    /// Set once by the static constructor; token creation and validation each rebuild their key
    /// object from these same bytes.
    /// </summary>
    private static readonly byte[] Key;

    static JwtProvider()
    {
        using (var rng = RandomNumberGenerator.Create())
        {
            var key = new byte[32];
            rng.GetBytes(key);
            Key = key;
        }
    }

    private static SymmetricSecurityKey CreateSymmetricSecurityKey(byte[] key)
    {
        // KeyId is the uppercase hex of the key's SHA-256 hash, 64 characters, so separately built
        // signing and validation keys carry the same id.
        return new SymmetricSecurityKey(key)
        {
            KeyId = Convert.ToHexString(SHA256.HashData(key))
        };
    }

    private static ClaimsIdentity BuildClaims(string login)
    {
        // Every login gets the Admin role, which the controllers' Roles = "Admin" check requires.
        var claims = new List<Claim>
        {
            new Claim(ClaimTypes.Name, login, ClaimValueTypes.String, Issuer),
            new Claim(ClaimTypes.Role, "Admin", ClaimValueTypes.String, Issuer)
        };
        return new ClaimsIdentity(claims, "Bearer");
    }

    public static TokenValidationParameters CreateTokenValidator()
    {
        var securityKey = CreateSymmetricSecurityKey(Key);
        // ClockSkew of zero rejects a token the moment its lifetime ends, with no grace period.
        return new TokenValidationParameters
        {
            ValidateIssuer = true,
            ValidateAudience = true,
            ValidateLifetime = true,
            ClockSkew = TimeSpan.Zero,
            ValidateIssuerSigningKey = true,
            ValidIssuers = new[] { Issuer },
            ValidAudience = Audience,
            IssuerSigningKey = securityKey,
            AuthenticationType = "Token",
            NameClaimType = ClaimTypes.Name,
            RoleClaimType = ClaimTypes.Role
        };
    }

    public string CreateToken(string login, out DateTime expiresDateTimeUtc)
    {
        var securityKey = CreateSymmetricSecurityKey(Key);
        var credentials = new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256);
        var utcNow = DateTime.UtcNow;
        // The out value equals the token's expiry: issued at 10:00 UTC, it reads 10:30 UTC.
        expiresDateTimeUtc = utcNow.Add(LiveTime);

        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Issuer = Issuer,
            Audience = Audience,
            Subject = BuildClaims(login),
            NotBefore = utcNow,
            Expires = expiresDateTimeUtc,
            SigningCredentials = credentials
        };

        var tokenHandler = new JwtSecurityTokenHandler();
        var token = tokenHandler.CreateToken(tokenDescriptor);
        return tokenHandler.WriteToken(token);
    }
}
