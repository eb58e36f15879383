/*
 * Lets a settings type expose Targets, an ObjectClassType flag set that can combine several
 * classes.
 */
namespace TelreRex.Analytics.SDK
{
    public interface INeurotrackedTargetDetectorSettings
    {
        ObjectClassType Targets { get; set; }
    }
}
