/*
 * Validates a machine-bound software license file. TryGetHardwareId derives an id on Linux from
 * two serial numbers. TryReadLicense reads the file, unpacks it through TryGetLicenseText, checks
 * its signature with Verify using that id as the key, deserializes JSON into SoftLicenseFile and
 * builds a ServerInformation. Every failure is reported and returns false.
 */
using Ionic.Zlib;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Services;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace TelreRex.Analytics.Core.Protection;

public static class SoftwareLicenseReader
{
    /// <summary>
    /// On success, id is set and errorMessage is null; on failure, the reverse holds.
    /// </summary>
    public static bool TryGetHardwareId([NotNullWhen(true)] out string? id, [NotNullWhen(false)] out string? errorMessage)
    {
        // Every non-Linux platform fails here.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            id = null;
            errorMessage = "Platform not supported.";
            return false;
        }
        var processorInfo = LinuxPlatformInfo.GetCpuInfo();
        var serialNumber = processorInfo.SerialNumber;
        if (string.IsNullOrEmpty(serialNumber))
        {
            id = null;
            errorMessage = "Can't detect hardware id";
            return false;
        }
        var environmentInfo = LinuxPlatformInfo.GetEnvironmentInfo();
        var deviceTreeSerialNumber = environmentInfo.DeviceTreeSerialNumber;
        if (string.IsNullOrEmpty(deviceTreeSerialNumber))
        {
            id = null;
            errorMessage = "Can't detect hardware id";
            return false;
        }
        
        // The id is Base64(HMAC-SHA256(key = CPU serial, data = device-tree serial)), a
        // 44-character string from the 32-byte hash. Changing either serial changes the id, and
        // that invalidates a license signed against it.
        var dataBytes = Encoding.UTF8.GetBytes(deviceTreeSerialNumber);
        var keyBytes = Encoding.UTF8.GetBytes(serialNumber);
        using var hmac = new HMACSHA256(keyBytes);
        var signatureBytes = hmac.ComputeHash(dataBytes);
        id = Convert.ToBase64String(signatureBytes);
        errorMessage = null;
        return true;
    }

    /// <summary>
    /// The checks run in order: hardware id, file presence, read, unpack, signature, deserialize.
    /// The first failure reports and returns false, leaving license null.
    /// </summary>
    internal static bool TryReadLicense(string filePath, LicenseWatcher.NonDublicateReporter reporter, [NotNullWhen(true)] out ServerInformation? license)
    {
        license = null;

        // Checked before the file exists, so on an unsupported platform the platform message is
        // the one reported.
        if (!TryGetHardwareId(out var hardwareId, out var error))
        {
            reporter.Report("Software license reading: " + error, LogLevel.Error);
            return false;
        }
        if (!File.Exists(filePath))
        {
            reporter.Report("Software license reading: '.lic' file doesn't exist.", LogLevel.Error);
            return false;
        }

        byte[] licenseBytes;
        try
        {
            licenseBytes = File.ReadAllBytes(filePath);
        }
        catch (Exception e)
        {
            reporter.Report("Software license reading: reading file error: " + e.Message, LogLevel.Error);
            return false;
        }

        if (!TryGetLicenseText(licenseBytes, reporter, out var licenseText, out var signatureText))
        {
            return false;
        }

        // The signature covers only the JSON body, keyed by this machine's id.
        if (!Verify(licenseText, signatureText, hardwareId))
        {
            reporter.Report("Software license reading: signature error", LogLevel.Error);
            return false;
        }

        SoftLicenseFile? licenseFile;
        try
        {
            // Yields null for JSON text "null", which the next check covers.
            licenseFile = JsonConvert.DeserializeObject<SoftLicenseFile>(licenseText);
        }
        catch (Exception e)
        {
            reporter.Report("Software license reading: deserialize license error: " + e.Message, LogLevel.Error);
            return false;
        }

        if (licenseFile is null)
        {
            reporter.Report("Software license reading: deserialize license error: license is null ", LogLevel.Error);
            return false;
        }

        // Derived from the hardware id, not read from the file.
        var serverId = ServerIdentifier.GenerateServerId(hardwareId);
        var maxChannels = licenseFile.MaxChannelsCount;
        var maxExternalChannels = licenseFile.MaxExternalChannelsCount;
        DateTime? expiration = licenseFile.Expiration;
        var errors = new StringBuilder();
        // These calls collect problems into errors instead of failing, so a license with problems
        // still loads and its problems are reported at Information level.
        var modules = DemoLicenseReader.GetModules(licenseFile.Modules, errors);
        var options = DemoLicenseReader.GetOptions(licenseFile.Options, errors);
        var reports = DemoLicenseReader.GetReports(licenseFile.Reports, errors);
        if (errors.Length > 0)
        {
            reporter.Report(errors.ToString(), LogLevel.Information);
        }
        else
        {
            // A clean read clears previously reported errors.
            reporter.ClearErrors();
        }
        license = new ServerInformation(serverId,
                                        maxChannels,
                                        maxExternalChannels,
                                        modules,
                                        options,
                                        reports,
                                        expiration,
                                        type: LicenseType.Software);
        return true;
    }

    /// <summary>
    /// CRLF is normalised to LF before hashing, so "a\r\nb" and "a\nb" verify the same. The Base64
    /// texts are compared ordinally, so case matters.
    /// </summary>
    private static bool Verify(string licenseText, string signatureText, string hardwareId)
    {
        licenseText = licenseText.Replace("\r\n", "\n");
        var dataBytes = Encoding.UTF8.GetBytes(licenseText);
        var keyBytes = Encoding.UTF8.GetBytes(hardwareId);
        string signatureText2;
        using (var hmac = new HMACSHA256(keyBytes))
        {
            var signatureBytes = hmac.ComputeHash(dataBytes);
            signatureText2 = Convert.ToBase64String(signatureBytes);
        }
        return string.Equals(signatureText2, signatureText, StringComparison.Ordinal);
    }


    /// <summary>
    /// Expected content after gzip decompression: the title line "TelreRex Analytics License", a
    /// blank line, the signature line, another blank line, then the license text to the end of the
    /// stream.
    /// </summary>
    private static bool TryGetLicenseText(byte[] licenseBytes, LicenseWatcher.NonDublicateReporter reporter, out string licenseText, out string signatureText)
    {
        licenseText = string.Empty;
        signatureText = string.Empty;
        try
        {
            using var memoryStream = new MemoryStream(licenseBytes);
            // False means the gzip stream also closes the memory stream. Input that is not gzip
            // throws here or on the first read, and the catch below reports it.
            using var gzip = new GZipStream(memoryStream, CompressionMode.Decompress, false);
            using var streamReader = new StreamReader(gzip);
            var licenseTitle = streamReader.ReadLine();
            // An exact, case-sensitive title match is required.
            if (licenseTitle != "TelreRex Analytics License")
            {
                reporter.Report("Software license reading: format error.", LogLevel.Error);
                return false;
            }
            // ReadLine returns null at the end of the stream, and IsNullOrWhiteSpace accepts null,
            // so a truncated file fails only at the signature check.
            var firstEmptyLine = streamReader.ReadLine();
            if (!string.IsNullOrWhiteSpace(firstEmptyLine))
            {
                reporter.Report("Software license reading: format error.", LogLevel.Error);
                return false;
            }
            var signatureLine = streamReader.ReadLine();
            if (string.IsNullOrWhiteSpace(signatureLine))
            {
                reporter.Report("Software license reading: format error.", LogLevel.Error);
                return false;
            }
            signatureText = signatureLine;
            var secondEmptyLine = streamReader.ReadLine();
            if (!string.IsNullOrWhiteSpace(secondEmptyLine))
            {
                reporter.Report("Software license reading: format error.", LogLevel.Error);
                return false;
            }
            // Everything that remains, trailing newline included, is the text that Verify hashes
            // and that is later deserialized.
            licenseText = streamReader.ReadToEnd();
        }
        catch (Exception e)
        {
            reporter.Report("Software license reading: reading content error: " + e.Message, LogLevel.Error);
            return false;
        }
        return true;
    }
}
