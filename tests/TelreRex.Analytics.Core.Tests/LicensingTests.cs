using System.IO.Compression;
using System.Text;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Protection;

namespace TelreRex.Analytics.Core.Tests;

public class LicensingTests
{
    private static byte[] LicenseFile(string signature, string text)
    {
        using var stream = new MemoryStream();
        using (var gzip = new GZipStream(stream, CompressionMode.Compress))
            gzip.Write(Encoding.UTF8.GetBytes($"TelreRex Analytics License\n\n{signature}\n\n{text}"));
        return stream.ToArray();
    }

    [Fact]
    public void With_no_dongle_and_no_licence_file_the_demo_defaults_have_expired()
    {
        var license = new CompositeLicenseManager().License;

        Assert.Equal(4, license.MaxChannelsCount);
        Assert.Equal(DateTime.MinValue, license.ExpiresAt);
        Assert.Empty(license.AvailableModules);
    }

    [Fact]
    public void A_licence_whose_signature_does_not_verify_is_refused()
    {
        var forged = LicenseFile(Convert.ToBase64String(new byte[40]), "{\"channels\": 64}");

        Assert.Throws<Exception>(() => LicenseChecker.GetLicenseText(forged));
    }

    [Fact]
    public void The_watcher_reports_a_software_licence_it_cannot_read_and_falls_back_to_the_demo()
    {
        var report = new LicenseCheckingReport();
        var messages = new List<string>();
        report.PropertyChanged += (_, _) => messages.AddRange(report.Messages);
        ServerInformation updated = null;
        var provider = new ConfigurationManager(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"), null,
            new ServerInformation(), NullLogger<ConfigurationManager>.Instance);

        using var watcher = new LicenseWatcher(provider, report, license => updated = license,
            new LicenseWatcherOptions { LicenseFilePath = "/nonexistent/analytics.lic" });

        Assert.Contains(messages, m => m.StartsWith("Software license reading"));
        Assert.NotNull(updated);
        Assert.Equal(LicenseType.Demo, updated.Type);
        Assert.Equal(DateTime.MinValue, updated.ExpiresAt);
    }
}
