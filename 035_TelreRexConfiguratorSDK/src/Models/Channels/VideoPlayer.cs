/*
 * Plays a channel's realtime video into a bitmap render target by joining a message source to a
 * decoding and rendering pipeline. The constructor builds the pipeline from the source and its
 * time synchronizer. StartAsync connects the source and starts the pipeline only on success, and
 * Dispose tears both down, pipeline before source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using TelreRex.Play.Libav;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;

namespace TelreRex.Configurator.SDK.Models.Channels
{
    public class VideoPlayer : IDisposable
    {
        private readonly IRenderTarget<BitmapSource> _renderTarget;

        private readonly RealtimeVideoPipeline<BitmapSource, Bgra> _videoPipeline;

        private readonly CancellationTokenSource _lifeTime = new();

        /// <summary>
        /// Subscribers are attached directly to the source's event and are invoked whenever the
        /// source raises it.
        /// </summary>
        public event EventHandler Disconnected
        {
            add => VideoMessagesSource.Disconnected += value;
            remove => VideoMessagesSource.Disconnected -= value;
        }

        public bool UseSubstream
        {
            get => VideoMessagesSource.UseSubstream;
            set => VideoMessagesSource.UseSubstream = value;
        }

        public VideoStreamMode VideoStreamMode
        {
            get => VideoMessagesSource.VideoStreamMode;
            set => VideoMessagesSource.VideoStreamMode = value;
        }

        public IVideoMessagesSource VideoMessagesSource { get; }

        public VideoPlayer(IVideoMessagesSource videoMessagesSource, IRenderTarget<BitmapSource> renderTarget,
            IFrameRenderer<BitmapSource> frameRenderer, IDecoderService<Bgra> decoderService)
        {
            VideoMessagesSource = videoMessagesSource ?? throw new ArgumentNullException(nameof(videoMessagesSource));
            _renderTarget = renderTarget ?? throw new ArgumentNullException(nameof(renderTarget));

            // Checked here even though only the pipeline keeps them.
            if (frameRenderer == null)
            {
                throw new ArgumentNullException(nameof(frameRenderer));
            }

            if (decoderService == null)
            {
                throw new ArgumentNullException(nameof(decoderService));
            }

            _videoPipeline = new RealtimeVideoPipeline<BitmapSource, Bgra>(VideoMessagesSource,
                VideoMessagesSource.TimeSynchronizer, frameRenderer, decoderService);
        }

        public async Task<bool> StartAsync(IVideoMessageSourceReporter reporter)
        {
            // The player's own lifetime token is passed, so starting can only be cancelled by
            // disposing the player.
            var success = await VideoMessagesSource.StartAsync(reporter, _lifeTime.Token).ConfigureAwait(false);
            if (success)
            {
                _videoPipeline.Start(_renderTarget);
            }

            return success;
        }

        /// <summary>
        /// Because this is async void, the caller gets control back at the first await; the source
        /// and the token source are disposed only after the pipeline has stopped, which is later
        /// than the call returns.
        /// </summary>
        public async void Dispose()
        {
            _lifeTime.Cancel();
            VideoMessagesSource.Stop();

            await _videoPipeline.StopAsync();

            VideoMessagesSource.Dispose();
            _lifeTime.Dispose();
        }

        public void RequestOneFrame()
        {
            VideoMessagesSource.RequestOneFrame();
        }
    }
}
