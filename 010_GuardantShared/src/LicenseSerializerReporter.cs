/*
 * Records license-parsing problems as text, appending one line per reported problem to a
 * StringBuilder supplied by the caller.
 */
using TelreRex.Guardant.Domain;
using System.Text;

namespace GuardantShared;

public class LicenseSerializerReporter : ILicenseSerializerReporter
{
    /// <summary>
    /// The caller owns this builder and reads the collected messages from it.
    /// </summary>
    private StringBuilder b;

    public LicenseSerializerReporter(StringBuilder builder)
    {
        this.b = builder;
    }

    /// <summary>
    /// The dongleId argument is not written out; only the two lengths are.
    /// </summary>
    public void LicenseBytesTooShort(DongleId dongleId, int licenseBytesLength, int expectedLength)
    {
        this.b.AppendLine($"License bytes are too short. Actual length = {licenseBytesLength}, expected = {expectedLength}");
    }

    public void InvalidHash(DongleId dongleId)
    {
        this.b.AppendLine("Invalid hash");
    }

    public void UnsupportedVersion(byte version)
    {
        this.b.AppendLine($"Version {version} is unsupported");
    }
}
