/*
 * Lets a settings type expose one float Threshold; the interface sets no range for it.
 */
namespace TelreRex.Analytics.SDK
{
    public interface IThresholdedSettings
    {
        float Threshold { get; set; }
    }
}
