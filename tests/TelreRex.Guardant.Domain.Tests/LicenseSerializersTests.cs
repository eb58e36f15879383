using System.Linq;
using TelreRex.Guardant.Domain;
using Xunit;

namespace TelreRex.Guardant.Domain.Tests;

public class LicenseSerializersTests
{
	private static readonly DongleId Dongle = new(0x1234ABCD);

	[Fact]
	public void AnEnterpriseLicenceRoundTripsAndATamperedOneIsRefused()
	{
		var reporter = new UniversalLicenseSerializerTests.Reporter();
		var license = new EnterpriseLicenses(64, 8, EnterpriseFeaturesMask.UserActionsLogging | EnterpriseFeaturesMask.EventConfirmation);
		Assert.True(EnterpriseLicenseSerializer.TrySerialize(license, 4, out var blob, reporter));

		Assert.True(EnterpriseLicenseSerializer.TryDeserialize(blob, 4, Dongle, out var read, reporter));
		Assert.Equal(license, read);

		blob[264] = (byte)EnterpriseFeaturesMask.None; // the features byte
		Assert.False(EnterpriseLicenseSerializer.TryDeserialize(blob, 4, Dongle, out read, reporter));
		Assert.Null(read);
		Assert.Equal(new[] { "hash" }, reporter.Reports);
	}

	[Fact]
	public void AnNvrLicenceRoundTripsAndATamperedOrShortOneIsRefused()
	{
		var reporter = new UniversalLicenseSerializerTests.Reporter();
		var blob = NVRLicenseSerializer.Serialize(new NvrLicenses(32));

		Assert.True(NVRLicenseSerializer.TryDeserialize(blob, Dongle, out var read, reporter));
		Assert.Equal(new NvrLicenses(32), read);

		blob[0] = 33;
		Assert.False(NVRLicenseSerializer.TryDeserialize(blob, Dongle, out _, reporter));
		Assert.False(NVRLicenseSerializer.TryDeserialize(blob[..35], Dongle, out _, reporter));
		Assert.Equal(new[] { "hash", "short" }, reporter.Reports);
	}

	[Fact]
	public void AnAnalyticsLicenceRoundTripsAndATamperedOneIsRefused()
	{
		var reporter = new UniversalLicenseSerializerTests.Reporter();
		var modules = new[] { new AnalyticsModule(2, 4), new AnalyticsModule(31, 1) };
		var blob = AnalyticsLicenseSerializer.Serialize(new AnalyticsLicenses(16, modules));

		Assert.True(AnalyticsLicenseSerializer.TryDeserialize(blob, Dongle, out var read, reporter));
		Assert.Equal(16u, read.LicenseCount);
		Assert.Equal(255, read.AnalyticsModules.Count);
		Assert.Equal(modules, read.AnalyticsModules.Take(2));
		Assert.All(read.AnalyticsModules.Skip(2), module => Assert.Equal(new AnalyticsModule(0, 0), module));

		blob[7] = 5; // the count of the first module
		Assert.False(AnalyticsLicenseSerializer.TryDeserialize(blob, Dongle, out _, reporter));
		Assert.Equal(new[] { "hash" }, reporter.Reports);
	}
}
