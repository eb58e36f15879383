/*
 * Writes an NVR license count as 4 little-endian bytes followed by the SHA-256 of those same 4
 * bytes. Reading recomputes that hash and compares it. Input shorter than 36 bytes is reported and
 * rejected, and bytes beyond 36 are ignored.
 */
using System.Buffers.Binary;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace TelreRex.Guardant.Domain;

public static class NVRLicenseSerializer
{
    /// <summary>
    /// The size is a 4-byte count plus a 32-byte SHA-256 value.
    /// </summary>
    private const int SizeOfNvrLicense = 36;

    public static bool TryDeserialize(
        byte[] inputData, 
        DongleId dongleId,
        [NotNullWhen(true)] out NvrLicenses? license,
        ILicenseSerializerReporter reporter)
    {
        var sizeOfSerialized = SizeOfNvrLicense;
        if (inputData.Length < sizeOfSerialized)
        {
            reporter.LicenseBytesTooShort(dongleId, inputData.Length, sizeOfSerialized);
            license = null;
            return false;
        }

        using var stream = new MemoryStream(inputData);
        using var binaryReader = new BinaryReader(stream);
        
        var licenseCount = binaryReader.ReadUInt32();
        var hash = binaryReader.ReadBytes(32);
        license = new NvrLicenses(licenseCount);
        if (!hash.SequenceEqual(CalcHash(license)))
        {
            reporter.InvalidHash(dongleId);
            // license keeps the parsed value even though false is returned.
            return false;
        }

        return true;
    }

    public static byte[] Serialize(NvrLicenses license)
    {
        // Capacity 4 is only the initial size; the stream grows to hold the 32-byte hash as well.
        using var stream = new MemoryStream(4);
        using var writer = new BinaryWriter(stream);
        writer.Write(license.LicenseCount);
        writer.Write(CalcHash(license));
        return stream.ToArray();
    }

    private static byte[] CalcHash(NvrLicenses license)
    {
        using var stream = new MemoryStream(4);
        using var writer = new BinaryWriter(stream);
        var serialValue = license.LicenseCount;
        writer.Write(serialValue);
        using var sha256 = SHA256.Create();
        // For example, count 5 hashes the bytes 05 00 00 00.
        return sha256.ComputeHash(stream.ToArray());
    }
}
