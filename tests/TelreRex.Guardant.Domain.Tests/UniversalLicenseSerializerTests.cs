using System.Collections.Generic;
using TelreRex.Guardant.Domain;
using Xunit;

namespace TelreRex.Guardant.Domain.Tests;

public class UniversalLicenseSerializerTests
{
	internal sealed class Reporter : ILicenseSerializerReporter
	{
		public readonly List<string> Reports = new();
		public void LicenseBytesTooShort(DongleId dongleId, int licenseBytesLength, int expectedLength) => Reports.Add("short");
		public void InvalidHash(DongleId dongleId) => Reports.Add("hash");
		public void UnsupportedVersion(byte version) => Reports.Add("version");
	}

	private static readonly DongleId Dongle = new(0x1234ABCD);

	[Fact]
	public void TwoProgramsRoundTripAndATamperedBlobIsRefused()
	{
		var programs = new[]
		{
			new FirmwareData(ProgramNumber.Enterprise, new[] { new FeatureData(1, 2), new FeatureData(300, 40000) }),
			new FirmwareData(ProgramNumber.Analytics, new[] { new FeatureData(7, 500) }),
		};
		var blob = UniversalLicenseSerializer.Serialize(programs);

		var reporter = new Reporter();
		Assert.True(UniversalLicenseSerializer.TryDeserialize(blob, Dongle, out FirmwareData[] read, reporter));
		Assert.Equal(2, read.Length);
		Assert.Equal(ProgramNumber.Enterprise, read[0].ProgramNumber);
		Assert.Equal(new[] { new FeatureData(300, 40000), new FeatureData(1, 2) }, read[0].Licenses);
		Assert.Equal(ProgramNumber.Analytics, read[1].ProgramNumber);
		Assert.Equal(new[] { new FeatureData(7, 500) }, read[1].Licenses);
		Assert.Empty(reporter.Reports);

		blob[8] ^= 0x01; // the low byte of the value 40000
		Assert.False(UniversalLicenseSerializer.TryDeserialize(blob, Dongle, out FirmwareData[] _, reporter));
		Assert.Equal(new[] { "hash" }, reporter.Reports);
	}
}
