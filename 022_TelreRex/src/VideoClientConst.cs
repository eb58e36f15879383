/*
 * Shared integer limits and bit values for the video client code, used by name from elsewhere.
 */
namespace TelreRex
{
    static class VideoClientConst
    {
        /// <summary>1 &lt;&lt; 5</summary>
        public const int SubStreamBit = 32;

        public const int ArecontH264IFramesLimit = 8;

        public const int FullStreamTimegapMin = 110;

        public const int ПорогПереходаНаGetImageClient = 1990;

        public const int ПорогПереходаНаGetImageNVR = 2990;
    }
}
