using System.Security.Cryptography;
using LicenseServer.Domain;
using LicenseServer.Infrastructure;

namespace LicenseServer;

/// <summary>
/// A signature is the SHA-256 of the shared secret, the idempotency key and the value, laid out by
/// BinarySerializer; requests and replies are signed alike.
/// </summary>
public static class SignatureExtensions
{
    public static Signature SignRequestData(this string secret, IdempotencyKey idempotencyKey, uint value)
    {
        using var data = BinarySerializer.Serialize(secret, idempotencyKey, value);
        return new Signature(SHA256.HashData(data));
    }

    public static bool VerifyResponseSignature(this Signature signature, string secret, IdempotencyKey idempotencyKey, uint value)
    {
        return CryptographicOperations.FixedTimeEquals(signature.Bytes, secret.SignRequestData(idempotencyKey, value).Bytes);
    }
}
