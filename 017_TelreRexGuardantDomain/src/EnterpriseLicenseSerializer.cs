/*
 * Reads enterprise licenses in versions 2, 3 and 4 of a binary layout and writes version 4 only.
 * Every layout starts with two little-endian uint counts and two 128-byte text blocks. Versions 3
 * and 4 add a one-byte features mask, and every version ends in a 32-byte SHA-256 value.
 * Deserializing recomputes the hash from the parsed fields and rejects a mismatch; the text blocks
 * are skipped, not compared. Version 2 uses its own string-based hash and always yields an empty
 * features mask.
 */
using System.Buffers.Binary;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;

namespace TelreRex.Guardant.Domain;

public static class EnterpriseLicenseSerializer
{
    /// <summary>
    /// The size is 4+4+128+128+32 bytes, with no mask byte.
    /// </summary>
    private const int SizeOfEnterpriseDataV2 = 296;
    /// <summary>
    /// This is the version 2 layout plus the one-byte features mask.
    /// </summary>
    private const int SizeOfEnterpriseDataV3 = 297;
    /// <summary>
    /// Both strings go into the hash input and the padded header, so changing either one
    /// invalidates every stored license.
    /// </summary>
    private const string Issuer = "TelreRex.Enterprise.AuthService";
    private const string Audience = "TelreRex.Client";

    public static bool TryDeserialize(byte[] inputData, byte version, DongleId dongleId,
        [NotNullWhen(true)] out EnterpriseLicenses? license, ILicenseSerializerReporter reporter)
    {
        // Versions 3 and 4 share one layout and differ only in whether the hash rewinds its
        // stream.
        if (version == 2)
        {
            return TryDeserializeV2(inputData, dongleId, out license, reporter);
        }

        if (version == 3)
        {
            return TryDeserializeV3(inputData, withSeek: false, dongleId, out license, reporter);
        }

        if (version == 4)
        {
            return TryDeserializeV3(inputData, withSeek: true, dongleId, out license, reporter);
        }

        reporter.UnsupportedVersion(version);
        license = null;
        return false;
    }

    public static bool TrySerialize(EnterpriseLicenses license, byte version, out byte[] serialized, ILicenseSerializerReporter reporter)
    {
        if (version == 4)
        {
            serialized = Serialize(license, withSeek: true);
            return true;
        }

        reporter.UnsupportedVersion(version);
        // For an unsupported version the out array is empty, not null.
        serialized = [];
        return false;
    }

    private static byte[] Serialize(EnterpriseLicenses license, bool withSeek)
    {
        // Copies into a zeroed array of the given length and cuts longer input. For example, the
        // 31-byte Issuer yields 31 bytes followed by 97 zeros.
        byte[] Padding(byte[] bytes, int resultLength)
        {
            var paddingBytes = new byte[resultLength];
            Array.Copy(bytes, paddingBytes, Math.Min(bytes.Length, resultLength));
            return paddingBytes;
        }
        
        using var stream = new MemoryStream();
        using var bw = new BinaryWriter(stream);
        
        bw.Write(license.LicenseCount);
        bw.Write(license.LicenseChannelReservationCount);
        // Audience comes before Issuer here, while the hash input puts Issuer first. The reader
        // skips both blocks, so only the order in the hash matters.
        bw.Write(Padding(Encoding.UTF8.GetBytes(Audience), 128));
        bw.Write(Padding(Encoding.UTF8.GetBytes(Issuer), 128));
        bw.Write((byte)license.FeaturesMask);
        // The output matches the 297-byte layout that the version 4 reader expects.
        bw.Write(CalcHash(license, withSeek));

        return stream.ToArray();
    }

    private static bool TryDeserializeV2(byte[] inputData, DongleId dongleId,
        [NotNullWhen(true)] out EnterpriseLicenses? license,
        ILicenseSerializerReporter reporter)
    {
        var sizeOfSerialized = SizeOfEnterpriseDataV2;
        if (inputData.Length < sizeOfSerialized)
        {
            reporter.LicenseBytesTooShort(dongleId, inputData.Length, sizeOfSerialized);
            license = null;
            return false;
        }

        using var binaryReader = new BinaryReader(new MemoryStream(inputData));

        var licenseCount = binaryReader.ReadUInt32();
        var licenseChannelReservationCount = binaryReader.ReadUInt32();
        // The reader moves past the two text blocks without checking their content.
        _ = binaryReader.ReadBytes(128);
        _ = binaryReader.ReadBytes(128);
        var hash = binaryReader.ReadBytes(32);
        
        // Version 2 has no mask byte, so the mask is set to 0.
        license = new EnterpriseLicenses(licenseCount, licenseChannelReservationCount, (EnterpriseFeaturesMask)0);
        if (!hash.SequenceEqual(CalcHashV2(license)))
        {
            reporter.InvalidHash(dongleId);
            license = null;
            return false;
        }
        
        return true;
    }

    private static bool TryDeserializeV3(byte[] inputData, bool withSeek, DongleId dongleId,
        [NotNullWhen(true)] out EnterpriseLicenses? license,
        ILicenseSerializerReporter reporter)
    {
        var sizeOfSerialized = SizeOfEnterpriseDataV3;
        if (inputData.Length < sizeOfSerialized)
        {
            reporter.LicenseBytesTooShort(dongleId, inputData.Length, sizeOfSerialized);
            license = null;
            return false;
        }

        using var binaryReader = new BinaryReader(new MemoryStream(inputData));

        var licenseCount = binaryReader.ReadUInt32();
        var licenseChannelReservationCount = binaryReader.ReadUInt32();
        _ = binaryReader.ReadBytes(128);
        _ = binaryReader.ReadBytes(128);
        var featuresMask = (EnterpriseFeaturesMask)binaryReader.ReadByte();
        var hash = binaryReader.ReadBytes(32);

        license = new EnterpriseLicenses(licenseCount, licenseChannelReservationCount, featuresMask);
        if (!hash.SequenceEqual(CalcHash(license, withSeek)))
        {
            reporter.InvalidHash(dongleId);
            license = null;
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// Hashes Issuer, Audience, both counts in BitConverter byte order and the mask byte, with no
    /// separators.
    /// </summary>
    private static byte[] CalcHash(EnterpriseLicenses license, bool withSeek)
    {
        var bytes = new MemoryStream(1024);
        bytes.Write(Encoding.UTF8.GetBytes(Issuer));
        bytes.Write(Encoding.UTF8.GetBytes(Audience));
        bytes.Write(BitConverter.GetBytes(license.LicenseCount));
        bytes.Write(BitConverter.GetBytes(license.LicenseChannelReservationCount));
        bytes.WriteByte((byte)license.FeaturesMask);
        if (withSeek)
        {
            // ComputeHash reads from the stream's current position, which after the writes is the
            // end. Rewinding makes it read the bytes written above.
            bytes.Seek(0, SeekOrigin.Begin);
        }

        using var sha256 = SHA256.Create();
        return sha256.ComputeHash(bytes);
    }
    
    private static byte[] CalcHashV2(EnterpriseLicenses license)
    {
        // Joins the parts in decimal with '+'; for example, counts 10 and 2 give
        // "TelreRex.Enterprise.AuthService+TelreRex.Client+10+2".
        var hashInput = $"{Issuer}+{Audience}+{license.LicenseCount}+{license.LicenseChannelReservationCount}";
        using var sha256 = SHA256.Create();
        return sha256.ComputeHash(Encoding.UTF8.GetBytes(hashInput));
    }
}
