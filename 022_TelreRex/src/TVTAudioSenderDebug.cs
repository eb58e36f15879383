/*
 * Debug variant that sends audio straight to the camera through the base class socket in 320-byte
 * chunks, described as G.711 A-law. It still requires a server version that supports audio saving
 * and throws NotSupportedException otherwise; at that point the base constructor has only stored
 * fields, since the socket opens on the first send.
 */
using System;

namespace TelreRex
{
    public class TVTAudioSenderDebug : AudioSenderDebug, IAudioSenderInternal
    {
        private const int CameraDependedChunkSize = 320;
        public bool IsSaveAudioRequired => false;
        public AudioStreamDescription AudioStreamDescription { get; }

        public TVTAudioSenderDebug(TelreRexChannel channel) : base(channel, CameraDependedChunkSize)
        {
            if (!TelreRexServerFeatures.IsSaveAudioSupported(channel.Server.Version))
            {
                throw new NotSupportedException();
            }
            AudioStreamDescription = new AudioStreamDescription(
                AudioCodecType.G711ALaw,
                8,
                1,
                8000,
                CameraDependedChunkSize
            );
        }
    }
}
