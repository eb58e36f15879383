// Part of the enterprise server stand-in (see EnterpriseServer.cs): issues and checks the JWTs.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace EnterpriseServer;

public sealed class Tokens(TimeSpan lifetime)
{
    public const string SubjectClaim = "sub";
    public const string NameClaim = "name";
    public const string RoleClaim = "role";
    public const string AdminRole = "admin";
    public const string NvrRole = "nvr";
    private const string Issuer = "enterprise-stand-in";

    // A new key for every server instance: its tokens are worth nothing elsewhere.
    private readonly SymmetricSecurityKey _key = new(RandomNumberGenerator.GetBytes(32));

    public TokenValidationParameters ValidationParameters => new()
    {
        ValidIssuer = Issuer,
        ValidAudience = Issuer,
        IssuerSigningKey = _key,
        NameClaimType = NameClaim,
        RoleClaimType = RoleClaim,
        ClockSkew = TimeSpan.Zero
    };

    public string Issue(string subject, string name, string role)
    {
        var now = DateTime.UtcNow;
        var token = new JwtSecurityToken(Issuer, Issuer,
            [new Claim(SubjectClaim, subject), new Claim(NameClaim, name), new Claim(RoleClaim, role)],
            now, now + lifetime, new SigningCredentials(_key, SecurityAlgorithms.HmacSha256));
        return new JwtSecurityTokenHandler().WriteToken(token);
    }
}
