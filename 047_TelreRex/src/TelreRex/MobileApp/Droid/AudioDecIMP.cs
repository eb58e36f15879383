/*
 * Queues incoming audio messages in a small bounded channel and plays them one at a time on a
 * background task through MyAudioDecoder. Start launches the reading loop under a new Lifetime
 * token, and Stop disposes that lifetime; the started flag keeps Start from launching a second
 * loop until Stop has run.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using TelreRex.MobileApp.Infrastructure;
using TelreRex.UICommon;
using Xamarin.Essentials;

namespace TelreRex.MobileApp.Droid
{
    public class AudioDecIMP : IAudioDec
    {
        public AudioDecIMP()
        {
            // With ten messages waiting, TryWrite in PushMessage returns false and drops the
            // message instead of waiting, so the caller is never blocked.
            var options = new BoundedChannelOptions(10)
            {
                FullMode = BoundedChannelFullMode.Wait,
                AllowSynchronousContinuations = false,
                SingleReader = true,
                SingleWriter = true,
                
            };
            _frames = Channel.CreateBounded<object>(options);
            _decoder = new MyAudioDecoder();
        }
        bool started;
        private MyAudioDecoder _decoder;
        private readonly Channel<object> _frames;
        private Lifetime _attachedLifetime;

        public DateTime LastVideoFrameTimestamp { get; set; }

        public void PushMessage(Play.Video.IAudioMessage audio)
        {
            _frames.Writer.TryWrite(audio);
        }

        public void Start()
        {
            if (started)
                return;
            started = true;
            _attachedLifetime = new Lifetime();
            RunPlayAudio(_attachedLifetime.Token);
        }
        /// <summary>
        /// This try/catch only covers starting Task.Run. Failures inside the loop are handled per
        /// frame in the filter below.
        /// </summary>
        private void RunPlayAudio(CancellationToken cancellationToken)
        {
            try
            {
                var frames = _frames.Reader;
                Task.Run(async () =>
                {
                    // The loop ends when the channel completes or the token is cancelled;
                    // cancellation surfaces as an exception from WaitToReadAsync.
                    while (await frames.WaitToReadAsync(cancellationToken).ConfigureAwait(false))
                    {
                        while (frames.TryRead(out var message))
                        {
                            try
                            {
                                await PlayFrameAsync(message, cancellationToken).ConfigureAwait(false);
                            }
                            catch (Exception ex) when (!(ex is OperationCanceledException && cancellationToken.IsCancellationRequested))
                            {
                                System.Diagnostics.Debug.WriteLine(ex);
                            }
                        }
                    }
                }, cancellationToken);
            }
            catch (OperationCanceledException e)
            {
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Break();
            }
        }
        private Task PlayFrameAsync(object message, CancellationToken cancellationToken)
        {
            if (!cancellationToken.IsCancellationRequested)
                return _decoder.PushAsync(message);
            return Task.CompletedTask;
        }
        public void Stop()
        {
            started = false;
            _attachedLifetime?.Dispose();
            _attachedLifetime = null;
        }
        public void Dispose()
        {
            _decoder?.Dispose();
        }

        public void Update(DateTime timeStamp)
        {
        }
    }
}
