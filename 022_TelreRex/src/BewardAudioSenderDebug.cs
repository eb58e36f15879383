/*
 * Debug variant of the direct socket sender that fixes the chunk size at 320 bytes and describes
 * the stream as G.711 u-law; unlike the non-debug sender it reports that saving audio is not
 * required.
 */
namespace TelreRex
{
    public class BewardAudioSenderDebug : AudioSenderDebug, IAudioSenderInternal
    {
        private const int CameraDependedChunkSize = 320;

        public bool IsSaveAudioRequired => false;
        public AudioStreamDescription AudioStreamDescription { get; }

        public BewardAudioSenderDebug(TelreRexChannel cam) : base(cam, CameraDependedChunkSize)
        {
            AudioStreamDescription = new AudioStreamDescription(
                AudioCodecType.G711ULaw,
                8,
                1,
                8000,
                CameraDependedChunkSize
            );
        }
    }
}
