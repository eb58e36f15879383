/*
 * Reads pan and tilt from a byte buffer, returning a bool result.
 */
namespace TelreRex.PTZ
{
    internal interface ICoordExtractor
    {
        bool GetCoords(byte[] data, out double pan, out double tilt);
    }
}
