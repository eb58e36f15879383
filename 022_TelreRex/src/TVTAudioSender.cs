/*
 * Sends audio through the server as a SaveAudioCommand for the channel instead of directly to the
 * camera. Construction throws NotSupportedException when the server version lacks audio saving.
 * Each call sends one command holding at most 320 bytes and returns an already completed task
 * without waiting for the server.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Messaging;
using TelreRex.Utils;

namespace TelreRex
{
    public class TVTAudioSender : IAudioSenderInternal
    {
        public bool IsSaveAudioRequired => false;
        public AudioStreamDescription AudioStreamDescription { get; }

        private const int CameraDependedChunkSize = 320;

        private readonly TelreRexServer _server;
        private readonly int _channelId;

        public TVTAudioSender(TelreRexChannel channel)
        {
            _server = channel.Server;
            if (!TelreRexServerFeatures.IsSaveAudioSupported(_server.Version))
            {
                throw new NotSupportedException();
            }

            _channelId = channel.ChannelID;
            AudioStreamDescription = new AudioStreamDescription(
                AudioCodecType.G711ALaw,
                8,
                1,
                8000,
                CameraDependedChunkSize
            );
        }

        public Task SendAudioAsync(byte[] data, CancellationToken cancellationToken)
        {
            // Bytes past the first 320 are not sent: a 500-byte buffer sends only 320.
            var segment = new ArraySegment<byte>(data, 0, Math.Min(data.Length, CameraDependedChunkSize));
            int samples = segment.Count / AudioStreamDescription.BitsPerSample;

            // The sample rate divided by 8000: an 8000 Hz rate gives 1, 16000 Hz would give 2.
            byte sampleCoef = (byte)(AudioStreamDescription.SampleRate / 8000);
            var payloadType = AudioPacketProcessor.GetPayloadTypeFromAudioType(AudioStreamDescription.AudioCodec, 1);
            var command = new SaveAudioCommand(_channelId, payloadType, sampleCoef, samples, true, segment);
            _server.SendRequest(command);
            return TaskExt.CompletedTask;
        }

        /// <summary>
        /// Nothing is held that needs releasing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
