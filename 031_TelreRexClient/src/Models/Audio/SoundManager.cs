/*
 * Swaps the audio source when Decoder is set. The old provider is told to stop requesting audio
 * and its pipeline is disposed. The new provider then builds a pipeline and runs it, passing each
 * decoded packet and its samples to AudioDecoded. Only one pipeline at a time is held in
 * _audioProcessor, which the start and close paths share and which SkipAudio reads and writes
 * through. Decoder and device errors become Error events with localized messages, and other
 * exceptions from the run are swallowed.
 */
using System;
using NAudio.Wave;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Client.SDK;
using TelreRex.Play;
using TelreRex.Play.Audio;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models.Audio
{
    public sealed class SoundManager : ISoundManager
    {
        private AudioPipelineBase _audioProcessor;

        /// <summary>
        /// Computed on each read: true while NAudio reports at least one wave-out device.
        /// </summary>
        public bool SystemCanSound => WaveOut.DeviceCount > 0;

        /// <summary>
        /// With no pipeline this reads false and drops writes, so a value set before a provider
        /// starts is not carried over to the next pipeline.
        /// </summary>
        public bool SkipAudio
        {
            get => (_audioProcessor != null && _audioProcessor.SkipAudio);
            set
            {
                if (_audioProcessor != null)
                {
                    _audioProcessor.SkipAudio = value;
                }
            }
        }

        private IAudioProvider _decoder;

        public IAudioProvider Decoder
        {
            get => _decoder;
            set
            {
                // Setting the same instance again neither restarts the pipeline nor raises
                // DecoderChanged.
                if (_decoder == value)
                {
                    return;
                }

                var oldValue = _decoder;
                _decoder = value;

                OnDecoderChanged(oldValue, value);
            }
        }

        /// <summary>
        /// Async void, so the Decoder setter returns before the old provider has finished closing
        /// and the swap completes later.
        /// </summary>
        private async void OnDecoderChanged(IAudioProvider beforeAudioProvider, IAudioProvider newAudioProvider)
        {
            if (beforeAudioProvider != null)
            {
                // Waits for the old provider's work so two pipelines never run at once, and goes on
                // in the setter's context, so changes made meanwhile take turns with this one.
                await CloseProviderAsync(beforeAudioProvider);
            }
            // A provider replaced while the old one was closing is not started.
            if (newAudioProvider != null && newAudioProvider == _decoder)
            {
                _providerWork = StartProviderAsync(newAudioProvider);
            }

            // Raised even when the new value is null or was replaced while the old provider was
            // closing.
            OnDecoderChanged();
        }

        /// <summary>
        /// Task of the latest StartProviderAsync run; CloseProviderAsync returns it so a caller can
        /// wait for that run to end after its pipeline is disposed.
        /// </summary>
        private Task _providerWork;

        private async Task StartProviderAsync([NotNull] IAudioProvider audioProvider)
        {
            if (audioProvider == null)
            {
                throw new ArgumentNullException(nameof(audioProvider));
            }

            // Set before the pipeline exists and cleared again by CloseProviderAsync.
            audioProvider.IsRequestingAudio = true;
            try
            {
                // Drops any leftover pipeline so the field holds only the one built for this
                // provider.
                if (_audioProcessor != null)
                {
                    _audioProcessor.Dispose();
                    _audioProcessor = null;
                }

                _audioProcessor = audioProvider.CreatePipeline();
                // The task ends when the pipeline's run ends; OnAudioDecoded is called for each
                // decoded packet, and the code after the await runs off the caller's context.
                await _audioProcessor.ExecuteSoundHandleAsync(OnAudioDecoded).ConfigureAwait(false);
            }
            catch (AudioDecoderException exception)
            {
                switch (exception.Error)
                {
                    // The default error value raises no event, but the provider is still closed
                    // below.
                    case default(AudioDecoderException.AudioError):
                        break;
                    case AudioDecoderException.AudioError.DecodeError:
                        OnError(new AudioErrorEventArgs(Client.Localization.Global.Language.SoundWorkError, false));
                        break;
                    case AudioDecoderException.AudioError.DeviceError:
                        OnError(new AudioErrorEventArgs(Client.Localization.Global.Language.SoundNoAudioDevice, false));
                        break;
                    default:
                        // An unknown error kind leaves the method as an exception and faults
                        // _providerWork.
                        throw new ArgumentOutOfRangeException();
                }

                // On a decoder or device error the provider stops requesting audio and the
                // pipeline is released; the returned task may be this one, so it is not awaited here.
                CloseProviderAsync(audioProvider);
            }
#pragma warning disable 168
            catch (Exception exception)
#pragma warning restore 168
            {
                // ignored
            }
        }

        private void OnAudioDecoded(IAudioMessage packet, byte[] samples)
        {
            // The cast requires each packet to be an AudioMessage; any other IAudioMessage throws
            // InvalidCastException inside the pipeline callback.
            AudioDecoded?.Invoke(this, ((AudioMessage)packet, samples));
        }

        /// <summary>
        /// Disposes whichever pipeline is current, clears the provider's request flag and returns
        /// the latest run task, or a completed task if none has started.
        /// </summary>
        private Task CloseProviderAsync(IAudioProvider audioProvider)
        {
            if (_audioProcessor != null)
            {
                _audioProcessor.Dispose();
                _audioProcessor = null;
            }
            if (audioProvider != null)
            {
                audioProvider.IsRequestingAudio = false;
            }

            return _providerWork ?? Task.CompletedTask;
        }

        public event EventHandler DecoderChanged;

        private void OnDecoderChanged()
        {
            DecoderChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<AudioErrorEventArgs> Error;

        private void OnError(AudioErrorEventArgs e)
        {
            Error?.Invoke(this, e);
        }

        public event EventHandler<(AudioMessage, byte[])> AudioDecoded;
    }
}
