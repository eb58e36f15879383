/*
 * Lets a settings type expose Classes, an ObjectClassType flag set that can combine several
 * classes.
 */
namespace TelreRex.Analytics.SDK
{
    public interface INeurotrackedDetectorSettings
    {
        ObjectClassType Classes { get; set; }
    }
}
