using System.Text;
using TelreRex.Guardant.Domain;
using Xunit;

namespace GuardantShared.Tests;

public class GuardantSharedTests
{
	private static readonly DongleId Dongle = new(0x1234ABCD);

	[Fact]
	public void TheReporterTellsWhyAnEnterpriseLicenceIsRefused()
	{
		var text = new StringBuilder();
		var reporter = new LicenseSerializerReporter(text);
		var license = new EnterpriseLicenses(64, 8, EnterpriseFeaturesMask.EventConfirmation);
		Assert.True(EnterpriseLicenseSerializer.TrySerialize(license, 4, out var blob, reporter));

		blob[0] ^= 0x01;
		Assert.False(EnterpriseLicenseSerializer.TryDeserialize(blob, 4, Dongle, out _, reporter));
		Assert.False(EnterpriseLicenseSerializer.TryDeserialize(blob[..100], 4, Dongle, out _, reporter));
		Assert.False(EnterpriseLicenseSerializer.TryDeserialize(blob, 1, Dongle, out _, reporter));

		Assert.Equal("Invalid hash\nLicense bytes are too short. Actual length = 100, expected = 297\nVersion 1 is unsupported\n",
			text.ToString().ReplaceLineEndings("\n"));
	}

	[Fact]
	public void TheDongleSearchFindsNoDongleOnTheStandInDevice()
	{
		Assert.False(GuardantMobileApiInterop.TryFindDongle((int)ProgramNumber.Analytics, out var interop));
		Assert.Null(interop);
	}
}
