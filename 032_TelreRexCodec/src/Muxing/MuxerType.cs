/*
 * Passed by number to the native muxer; Unknown is zero.
 */
namespace TelreRex.Codec.Muxing
{
    public enum MuxerType
    {
        Unknown,
        MpegTS,
    }
    
}
