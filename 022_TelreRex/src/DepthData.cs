/*
 * Holds raw depth image bytes, which can be set only inside this assembly.
 */
namespace TelreRex
{
    public class DepthData
    {
        public byte[] DepthImage { get; internal set; }
    }
}
