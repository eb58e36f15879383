/*
 * Decodes audio messages with an Android MediaCodec and plays the decoded PCM through an
 * AudioTrack. PushAsync rebuilds both the track and the codec whenever the sample rate differs
 * from the last one. It then splits the payload into fixed-size chunks and queues each into an
 * input buffer whose index comes from the CallBacks channel. CallBacks writes each decoded buffer
 * straight to the track, and on a codec error it completes the channel, which makes the pending
 * read throw and leads to a codec rebuild.
 */
using Android.Media;
using Java.Nio;
using TelreRex.Client.SDK;
using TelreRex.MobileApp.Infrastructure;
using TelreRex.Play.Decoding;
using System;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace TelreRex.MobileApp.Droid
{
    public class MyAudioDecoder
    {
        MediaCodec _codec;
        private CallBacks _callback;
        private int _mSampleRate;
        private AudioTrack Track { get; set; }

        public async Task PushAsync(object message)
        {
            if (message is AudioMessage audio)
            {
                try
                {
                    var data = audio.GetData();
                    // _mSampleRate starts at 0, so the first message with a nonzero rate builds
                    // the track and the codec.
                    if (_mSampleRate != audio.SampleRate)
                    {
                        ReinitTrack(audio);
                        ReinitCodec(audio.AudioCodecType);
                    }

                    if (_codec == null) return;
                    // Splits the data into chunks of _chunkLength bytes, rounding up. For example,
                    // 800 bytes gives ceil(2.5) = 3 parts of 320, 320 and 160 bytes.
                    var parts = (int)Math.Ceiling((double)data.Length / _chunkLength);
                    var dataParts = Enumerable.Range(0, parts).Select(i =>
                        data.Skip(i * _chunkLength).Take(_chunkLength).ToArray());
                    foreach (var part in dataParts)
                    {
                        // Waits for the codec to offer a free input buffer before each chunk is
                        // queued.
                        var i = await _callback.Buffers.Reader.ReadAsync();
                        var byteBuffer = _codec.GetInputBuffer(i);
                        byteBuffer?.Put(part);
                        _codec.QueueInputBuffer(i, 0, part.Length, 0, 0);
                    }

                }
                catch (OperationCanceledException e)
                {
                    ConsoleD.WriteLine(e.Message);
                    ReinitCodec(audio.AudioCodecType);
                }
                catch (BufferOverflowException ex)
                {
                    ConsoleD.WriteLine(ex.Message);
                }
                catch (Exception ex)
                {
                    ConsoleD.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds a decoder for a mono stream at the current sample rate with no output surface. On
        /// failure the codec is left null, and PushAsync then drops messages until a new sample
        /// rate triggers another build.
        /// </summary>
        private void ReinitCodec(AudioCodecType audioAudioCodecType)
        {
            try
            {
                CloseCodec();
                var mime = Convert(audioAudioCodecType);
                _codec = MediaCodec.CreateDecoderByType(mime);
                _callback = new CallBacks(this);
                _codec.SetCallback(_callback);
                var format = MediaFormat.CreateAudioFormat(mime, _mSampleRate, 1);
                _codec.Configure(format, null, null, MediaCodecConfigFlags.None);
                _codec.Start();
            }
            catch (Exception e)
            {
                ConsoleD.WriteLine(e.Message);
                _codec?.Release();
                _codec = null;
                System.Diagnostics.Debugger.Break();
            }
        }

        private void CloseCodec()
        {
            if (_codec != null)
            {
                _codec.Stop();
                _codec.Release();
                _codec.Dispose();
                _codec = null;
            }
        }

        private string Convert(AudioCodecType codecType)
        {
            switch (codecType)
            {
                // NO_AUDIO and any unlisted type fall back to G.711 µ-law.
                case AudioCodecType.GSM: return "audio/gsm";
                case AudioCodecType.G711Ulaw: return MediaFormat.MimetypeAudioG711Mlaw;
                case AudioCodecType.G711Alaw: return MediaFormat.MimetypeAudioG711Alaw;
                case AudioCodecType.G726_16: return "audio/G726-16";
                case AudioCodecType.G726_24: return "audio/G726-24";
                case AudioCodecType.G726_32: return "audio/G726-32";
                case AudioCodecType.G726_40: return "audio/G726-40";
                case AudioCodecType.G729: return "audio/G729";
                case AudioCodecType.PCMA: return "audio/PCMA";
                case AudioCodecType.AAC: return MediaFormat.MimetypeAudioAac;
                case AudioCodecType.NO_AUDIO: return MediaFormat.MimetypeAudioG711Mlaw;
                default: return MediaFormat.MimetypeAudioG711Mlaw;
            }
        }

        /// <summary>
        /// Builds a mono 16-bit PCM streaming track at the message's sample rate and starts playing
        /// it. The buffer size is the platform minimum for 44100 Hz with the same channel and
        /// encoding settings.
        /// </summary>
        private void ReinitTrack(AudioMessage audio)
        {
            try
            {
                // The rate is stored before the track is built, so after a failure a later message
                // with the same rate does not rebuild anything.
                _mSampleRate = audio.SampleRate;

                Android.Media.Encoding encoding = Android.Media.Encoding.Pcm16bit;
                ChannelOut channelConfig = ChannelOut.Mono;

                var minBufferSize = AudioTrack.GetMinBufferSize(44100, channelConfig, encoding);
                var trackFormat = new AudioFormat.Builder()
                    .SetChannelMask(channelConfig)
                    .SetEncoding(encoding)
                    ?.SetSampleRate(_mSampleRate)
                    ?.Build();
                if (trackFormat == null)
                    return;
                Track = new AudioTrack.Builder()
                    .SetAudioFormat(trackFormat)
                    .SetTransferMode(AudioTrackMode.Stream)
                    .SetBufferSizeInBytes(minBufferSize)
                    .Build();
                Track.Play();
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Break();
                // The rethrow skips ReinitCodec in PushAsync, and its general catch logs the
                // error.
                throw;
            }

        }

        public void Dispose()
        {
            CloseCodec();
            Track?.Stop();
            Track?.Release();
            Track = null;
        }

        private int _chunkLength = 320;

        /// <summary>
        /// Passes input-buffer indices to PushAsync through an unbounded channel and plays each
        /// decoded buffer as it arrives.
        /// </summary>
        private class CallBacks : MediaCodec.Callback
        {
            private readonly MyAudioDecoder _decoder;
            internal readonly Channel<int> Buffers;

            public CallBacks(MyAudioDecoder decoder)
            {
                var options = new UnboundedChannelOptions
                {
                    AllowSynchronousContinuations = false,
                    SingleReader = true,
                    SingleWriter = true,
                };
                Buffers = Channel.CreateUnbounded<int>(options);
                _decoder = decoder;
            }

            public override void OnError(MediaCodec codec, MediaCodec.CodecException e)
            {
                ConsoleD.WriteLine(e.DiagnosticInfo);
                // Completing with an exception fails the pending and all later reads of this
                // channel.
                Buffers.Writer.TryComplete(new OperationCanceledException(e.Message));
            }
            public override void OnInputBufferAvailable(MediaCodec codec, int index)
            {
                Buffers.Writer.TryWrite(index);
            }
            public override void OnOutputBufferAvailable(MediaCodec codec, int index, MediaCodec.BufferInfo info)
            {
                try
                {
                    var buffer = codec.GetOutputBuffer(index);
                    if (buffer != null)
                        _decoder.Track.Write(buffer, info.Size, WriteMode.Blocking);
                    codec.ReleaseOutputBuffer(index, true);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
            public override void OnOutputFormatChanged(MediaCodec codec, MediaFormat format)
            {
            }
        }
    }
}
