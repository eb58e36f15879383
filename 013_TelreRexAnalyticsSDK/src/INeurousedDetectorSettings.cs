/*
 * Lets a settings type expose UseNeuro as a single read-write boolean switch.
 */
using TelreRex.Analytics.SDK;

namespace TelreRex.Analytics.SDK
{
    public interface INeurousedDetectorSettings
    {
        bool UseNeuro { get; set; }
    }
}
