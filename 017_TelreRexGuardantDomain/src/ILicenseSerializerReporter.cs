/*
 * Callbacks the license serializer uses to report why reading a license failed.
 */
namespace TelreRex.Guardant.Domain;

public interface ILicenseSerializerReporter
{
	void LicenseBytesTooShort(DongleId dongleId, int licenseBytesLength, int expectedLength);
	void InvalidHash(DongleId dongleId);
	void UnsupportedVersion(byte version);
}
