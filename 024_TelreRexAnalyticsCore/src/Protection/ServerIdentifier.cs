using System.Security.Cryptography;
using System.Text;

namespace TelreRex.Analytics.Core.Protection;

/// <summary>
/// The id under which a licence names this server.
/// </summary>
public static class ServerIdentifier
{
    /// <summary>
    /// The id of a server whose licence is bound to no hardware (the demo licence).
    /// </summary>
    public static string Dummy() => Guid.Empty.ToString();

    /// <summary>
    /// A stable id derived from the hardware id that a software licence is bound to.
    /// </summary>
    public static string GenerateServerId(string hardwareId)
    {
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(hardwareId));
        return new Guid(hash.AsSpan(0, 16)).ToString();
    }
}
