/*
 * Describes an audio stream format and provides senders that push raw audio bytes to a file, to
 * the server's save-audio command, or to several senders at once. The factory picks a
 * device-specific sender for a channel by its audio sender name, then media type, then camera
 * model. When the server supports saving audio and that sender requires it, the factory wraps it
 * with a server-save sender in a composite so every buffer goes to both. All senders in a
 * composite must share one stream description.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.IPCamsDesc;
using TelreRex.Messaging;

namespace TelreRex
{
    /// <summary>
    /// Immutable format of an audio stream; equality is by value over all five properties.
    /// </summary>
    public struct AudioStreamDescription
    {
        public AudioCodecType AudioCodec { get; }
        public int BitsPerSample { get; }
        public int Channels { get; }
        public int SampleRate { get; }
        public int DataAlignment { get; }

        public AudioStreamDescription(AudioCodecType audioCodec, int bitsPerSample, int channels, int sampleRate, int dataAlignment)
        {
            DataAlignment = dataAlignment;
            AudioCodec = audioCodec;
            BitsPerSample = bitsPerSample;
            Channels = channels;
            SampleRate = sampleRate;
        }

        public bool Equals(AudioStreamDescription other) => 
            AudioCodec == other.AudioCodec && 
            BitsPerSample == other.BitsPerSample && 
            Channels == other.Channels && 
            SampleRate == other.SampleRate && 
            DataAlignment == other.DataAlignment;

        public override bool Equals(object obj) => obj is AudioStreamDescription a && Equals(a);

        /// <summary>
        /// Each step multiplies the running value by 397 and XORs in the next field, so
        /// descriptions that are equal by Equals hash equally; the byte cast keeps only the codec's
        /// low eight bits.
        /// </summary>
        public override int GetHashCode() => 
            ((((((byte)AudioCodec * 397) ^ BitsPerSample) * 397) ^ Channels) * 397 ^ SampleRate) * 397 ^ DataAlignment;
    }

    public class ComposedAudioSender : IAudioSender
    {
        private readonly IAudioSender[] _senders;

        public AudioStreamDescription AudioStreamDescription { get; }

        /// <summary>
        /// Rejects any child whose description differs from the given one; with no children the
        /// check passes and sending completes at once.
        /// </summary>
        public ComposedAudioSender(AudioStreamDescription streamDescription, params IAudioSender[] senders)
        {
            AudioStreamDescription = streamDescription;
            _senders = senders;
            if (_senders.Any(s => !s.AudioStreamDescription.Equals(streamDescription)))
                throw new ArgumentException("All senders should have similar AudioStreamDescription");
        }

        public void Dispose()
        {
            foreach (var a in _senders)
                a.Dispose();
        }

        /// <summary>
        /// Every child gets the same buffer concurrently; the returned task ends when all finish
        /// and faults if any child faults.
        /// </summary>
        public Task SendAudioAsync(byte[] data, CancellationToken cancellationToken) =>
            Task.WhenAll(_senders.Select(s => s.SendAudioAsync(data, cancellationToken)));
    }

    public class SaveAudioToFileSender : IAudioSender
    {
        private readonly FileStream _file;
        public AudioStreamDescription AudioStreamDescription { get; }

        public SaveAudioToFileSender(string fileName, AudioStreamDescription audioStreamDescription)
        {
            // FileMode.Create truncates an existing file, so each sender starts a new recording.
            _file = File.Open(fileName, FileMode.Create, FileAccess.Write);
            AudioStreamDescription = audioStreamDescription;
        }

        public void Dispose() => _file.Dispose();

        public Task SendAudioAsync(byte[] data, CancellationToken cancellationToken) =>
            _file.WriteAsync(data, 0, data.Length, cancellationToken);
    }

    public class SaveAudioOnServerSender : IAudioSender
    {
        private readonly TelreRexServer _server;
        private readonly int _channelId;
        public AudioStreamDescription AudioStreamDescription { get; }

        public SaveAudioOnServerSender(TelreRexChannel channel, AudioStreamDescription audioStreamDescription)
        {
            _server = channel.Server;
            // Throws before the channel ID is read if the server version cannot save audio.
            if (!TelreRexServerFeatures.IsSaveAudioSupported(_server.Version))
                throw new NotSupportedException();
            _channelId = channel.ChannelID;
            AudioStreamDescription = audioStreamDescription;
        }

        public Task SendAudioAsync(byte[] data, CancellationToken cancellationToken)
        {
            var segment = new ArraySegment<byte>(data, 0, data.Length);
            // Integer division of byte count by BitsPerSample, e.g. 320 bytes at 16 gives 20; a
            // BitsPerSample of 0 throws DivideByZeroException.
            var samples = segment.Count / AudioStreamDescription.BitsPerSample;
            // Sample rate in units of 8000 Hz by integer division: 16000 gives 2, 8000 gives 1,
            // anything below 8000 gives 0.
            var sampleRateShort = (byte)(AudioStreamDescription.SampleRate / 8000);
            var type = AudioPacketProcessor.GetPayloadTypeFromAudioType(AudioStreamDescription.AudioCodec);
            // The command is sent synchronously and a completed task is returned, so the
            // cancellation token is not consulted.
            _server.SendRequest(new SaveAudioCommand(_channelId, type, sampleRateShort, samples, false, segment));
            return Utils.TaskExt.CompletedTask;
        }

        public void Dispose() {}
    }

    [PublicAPI]
    public class AudioSenderFactory
    {
        public bool CheckForBidirectionalAudio([NotNull] TelreRexChannel channel)
        {
            if (channel is null)
                throw new ArgumentNullException(nameof(channel));
            return IsBidirectionalAudioEnabled(channel);
        }

        /// <summary>
        /// Checks in order: Beward sender name or model always qualifies; the TVT name or TVT
        /// intercom media type and RaySharp back channel qualify only when the server version
        /// supports them.
        /// </summary>
        internal static bool IsBidirectionalAudioEnabled(TelreRexChannel channel)
        {
            var name = channel.AudioSender;
            var mediaType = (IPCamMediaType)channel.MediaType;
            var model = (IPCamModelType)channel.CamModel;
            var version = channel.Server.Version;

            if (name == nameof(BewardAudioSender) || name == nameof(BewardAudioSenderDebug) || model == IPCamModelType.Beward_B_Intercom || model == IPCamModelType.Beward_Intercom)
                return true;
            if ((name == nameof(TVTAudioSender) || mediaType == IPCamMediaType.TVTIntercom) && TelreRexServerFeatures.IsTVTInterComSupported(version))
                return true;
            if (mediaType == IPCamMediaType.RaySharpAudioBackChannel && TelreRexServerFeatures.IsRaySharpAudioBackChannelSupported(version))
                return true;
            return false;
        }

        public IAudioSender CreateBidirectionalAudioSender([NotNull] TelreRexChannel channel)
        {
            if (channel is null)
                throw new ArgumentNullException(nameof(channel));

            // The first non-null result wins: name, then media type, then model; an unknown name,
            // type and model yields null.
            var audioSender = CreateAudioSenderByName(channel.AudioSender, channel) ??
                              CreateAudioSenderByMediaType((IPCamMediaType)channel.MediaType, channel) ??
                              CreateAudioSenderByModelType((IPCamModelType)channel.CamModel, channel);

            if (audioSender is null)
                return null;

            // Wrapping happens only when the server can save audio and the sender asks for it;
            // otherwise the device sender is returned alone.
            if (!TelreRexServerFeatures.IsSaveAudioSupported(channel.Server.Version) || !audioSender.IsSaveAudioRequired)
                return audioSender;

            var descr = audioSender.AudioStreamDescription;
            return new ComposedAudioSender(descr, audioSender, new SaveAudioOnServerSender(channel, descr));
        }

        private static IAudioSenderInternal CreateAudioSenderByName(string audioSenderName, TelreRexChannel channel)
        {
            switch (audioSenderName)
            {
                case nameof(BewardAudioSender):
                    return new BewardAudioSender(channel);
                case nameof(BewardAudioSenderDebug):
                    return new BewardAudioSenderDebug(channel);
                // This guarded case must precede the plain TVT case so an unsupported server
                // version throws instead of building a sender.
                case nameof(TVTAudioSender) when !TelreRexServerFeatures.IsTVTInterComSupported(channel.Server.Version):
                    throw new NotSupportedException($"Version {channel.Server.Version} is not supported audio data transmission to TVT cameras.");
                case nameof(TVTAudioSender):
                    return new TVTAudioSender(channel);
                default:
                    return null;
            }
        }

        private static IAudioSenderInternal CreateAudioSenderByMediaType(IPCamMediaType mediaType, TelreRexChannel channel) =>
            mediaType switch
            {
                IPCamMediaType.TVTIntercom => CreateAudioSenderByName(nameof(TVTAudioSender), channel),
                IPCamMediaType.RaySharpAudioBackChannel => CreateAudioSenderByName(nameof(TVTAudioSender), channel),
                _ => null
            };

        private static IAudioSenderInternal CreateAudioSenderByModelType(IPCamModelType model, TelreRexChannel channel) =>
            model switch
            {
                IPCamModelType.Beward_Intercom => CreateAudioSenderByName(nameof(BewardAudioSender), channel),
                IPCamModelType.Beward_B_Intercom => CreateAudioSenderByName(nameof(BewardAudioSender), channel),
                _ => null
            };
    }
}
