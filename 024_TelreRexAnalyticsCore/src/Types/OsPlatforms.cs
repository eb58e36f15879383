/*
 * Operating systems the capability service can report, with None as zero.
 */
namespace TelreRex.Analytics.Core.Types;

public enum OsPlatforms
{
    None = 0,
    Linux,
    Windows,
    Macos,
    FreeBsd
}
