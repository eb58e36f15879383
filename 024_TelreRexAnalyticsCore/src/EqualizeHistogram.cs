/*
 * Three-way switch, not flags: Default is 0, On is 1 and Off is 2.
 */
namespace TelreRex.Analytics.Core
{
    public enum EqualizeHistogram
    {
        Default = 0,
        On,
        Off
    }
}
