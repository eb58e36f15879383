/*
 * Pairs a created MediaCodec with a flag recording whether that codec supports adaptive playback.
 */
using System.Threading.Channels;
using Android.Graphics;
using Android.Media;
using Android.Views;
using TelreRex.Client.SDK;
using TelreRex.MobileApp.Models;
using TelreRex.Play;

namespace TelreRex.MobileApp.Droid 
{
    public class CodecCreationInfo
    {
        public MediaCodec mediaCodec;
        public bool supportsAdaptivePlayback;
    }
}
