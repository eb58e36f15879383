/*
 * Shows a SlideVideoView as an Android ImageView by decoding frames from the element's frame queue
 * on a background task. Setting FramesQueue, or attaching an element that already has one,
 * disposes the running task's Lifetime and starts a new task that reads the queue's channel.
 * Rotation commands update the stored rotation, and each video message is decoded by a MediaCodec
 * that is rebuilt only when the stream description changes. The JPEG bytes, which may be null, go
 * to the element's OnFirstReleasedEvent. The renderer also relays the main activity's resume and
 * pause to the element and unsubscribes on Dispose.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using Android.Content;
using Android.Media;
using Android.Runtime;
using Android.Widget;
using TelreRex.Client.SDK;
using TelreRex.MobileApp.Droid.Parsers;
using TelreRex.MobileApp.Infrastructure;
using TelreRex.MobileApp.Models;
using TelreRex.MobileApp.Parsers;
using TelreRex.MobileApp.ViewModels;
using TelreRex.MobileApp.Views;
using TelreRex.UICommon;
using TelreRex.Play;
using Xamarin.Forms.Platform.Android;

namespace TelreRex.MobileApp.Droid
{
    public class SlideVideoViewRenderer : ViewRenderer<SlideVideoView, ImageView>
    {
        private bool _disposed;
        private double _ratio = 1;
        private Lifetime _lifeTime;
        int _rotation;
        /// <summary>
        /// Stream description, format, MIME and candidate list persist across frames on the render
        /// task, so a decoder is rebuilt only when the description changes.
        /// </summary>
        private VideoStreamDescription videoStreamDescription;
        private MediaFormat mediaFormat;
        private string mime;
        private System.Collections.Generic.List<string> codecList;
        private int codecIndex = -1;

        /// <summary>
        /// Subscribes to the current MainActivity's lifecycle events, and Dispose removes the same
        /// handlers; both assume that CurrentActivity is a MainActivity.
        /// </summary>
        public SlideVideoViewRenderer(Context context) : base(context)
        {
            ((MainActivity) MainActivity.CurrentActivity).
                OnActivityResume += OnActivityResume;
            ((MainActivity) MainActivity.CurrentActivity).
                OnActivityPause += OnActivityPause;
        }

        private void OnActivityResume(object sender, EventArgs e)
        {
            Element?.OnResumeEvent?.Invoke();
        }

        private void OnActivityPause(object sender, EventArgs e)
        {
            Element?.OnPauseEvent?.Invoke();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SlideVideoView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                SetUpdateElement(e.NewElement.FramesQueue);

                // An element attached with a queue already set raises no property change, so the
                // FramesQueue handling is run by hand; the _lifeTime == null check avoids starting
                // a second task while one is running.
                if (e.NewElement.FramesQueue != null && _lifeTime == null)
                    OnElementPropertyChanged(e.NewElement, new PropertyChangedEventArgs(nameof(SlideVideoView.FramesQueue)));
            }
        }

        protected override ImageView CreateNativeControl()
        {
            return new ImageView(Context);
        }

        private void SetUpdateElement(IFramesQueue renderer)
        {
            if (renderer == null)
                return;

            // Gives the queue a way to stop this renderer's decode task by disposing its Lifetime.
            renderer.DisposeDecoder = ReleaseSurface;
        }

        private void RunTaskForRender()
        {
            var frames = Element.FramesQueue.Frames;
            // The Lifetime is kept in both the field and a local: ReleaseSurface clears the field,
            // but the task keeps the token it was started with.
            var lifeTime = _lifeTime = new Lifetime();

            TaskWatcher.BreakIfFailed(
                Task.Run(() => RenderFrameAsync(frames, lifeTime.Token), lifeTime.Token)
            );
        }

        private async Task RenderFrameAsync(ChannelReader<object> frames, System.Threading.CancellationToken cancellationToken)
        {
            MediaCodec decoder = null;
            try
            {
                videoStreamDescription = new VideoStreamDescription();

                while (await frames.WaitToReadAsync(cancellationToken).ConfigureAwait(true))
                {
                    while (frames.TryRead(out var item))
                    {
                        switch (item)
                        {
                            case RotationCommand rotationCommand:
                                _rotation = rotationCommand.Rotation;
                                break;
                            case VideoMessage frame:
                                // The index is set to -1, so the loop below starts at the
                                // first decoder in the list.
                                codecIndex = -1;
                                var data = frame.GetData();
                                // The decoder is rebuilt only here; frames with an unchanged
                                // description reuse the running decoder and its configuration.
                                if (videoStreamDescription.Changed(frame, data, out var newDescription))
                                {
                                    decoder?.Release();
                                    decoder?.Dispose();
                                    this.videoStreamDescription = newDescription;
                                    this.mediaFormat = VideoStreamDescriptionEx.CreateFormat(videoStreamDescription);
                                    mime = videoStreamDescription.CodecType.GetMime();
                                    codecList = DecoderHelper.
                                        GetDecoders(mime, mediaFormat).
                                        ToList();

                                    // This block runs once, since the condition is while (false).
                                    // With codecIndex at -1, the increment selects the first
                                    // listed decoder, or, if the list is empty, the decoder
                                    // created by type for the MIME.
                                    do
                                    {
                                        codecIndex++;

                                        if (codecList.Count > 0 && codecIndex == codecList.Count)
                                        {
                                            break;
                                        }

                                        decoder = codecList.Count > 0
                                            ? MediaCodec.CreateByCodecName(codecList[codecIndex])
                                            : MediaCodec.CreateDecoderByType(mime);

                                        if (ImageDecoder.IsColorFormatSupported(
                                            ImageDecoder.COLOR_FormatYUV420Flexible,
                                            decoder.CodecInfo.GetCapabilitiesForType(mime)))
                                        {
                                            mediaFormat.SetInteger(MediaFormat.KeyColorFormat,
                                            ImageDecoder.COLOR_FormatYUV420Flexible);
                                        }

                                        decoder.Configure(mediaFormat,
                                            null, null, 0);
                                        decoder.Start();
                                    } while (false);
                                }

                                // A null result (100 empty dequeues or an all-zero picture) is
                                // still passed on to the element.
                                var res = ImageDecoder.DecodeFramesToImage(decoder, data);

                                Element?.OnFirstReleasedEvent?.Invoke(res);

                                break;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                
            }
            catch (Exception ex)
            {
                ConsoleD.WriteLine(ex.StackTrace);
            }
            finally
            {
                // Before the release, an end-of-stream marker is queued, but only if an input
                // buffer is free at once (timeout 0).
                int inIndex = decoder?.DequeueInputBuffer(0) ?? -1;
                if (inIndex >= 0)
                    decoder?.QueueInputBuffer(inIndex, 0, 0, 0, MediaCodecBufferFlags.EndOfStream);

                decoder?.Release();
                decoder?.Dispose();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only a change to a non-null FramesQueue restarts rendering: the previous task's
            // Lifetime is disposed first, then a new task starts for the new queue.
            if (e.PropertyName != nameof(SlideVideoView.FramesQueue))
                return;

            var element = sender as SlideVideoView;
            if(element?.FramesQueue is null)
                return;
                
            element.FramesQueue.IsStarted = true;
            ReleaseSurface();

            SetUpdateElement(element.FramesQueue);
            RunTaskForRender();
        }

        /// <summary>
        /// Disposing the Lifetime is what ends the render loop's token. An ObjectDisposedException
        /// from it is logged, and in that case the field is left as it was.
        /// </summary>
        private void ReleaseSurface()
        {
            try
            {
                _lifeTime?.Dispose();
                _lifeTime = null;
            }
            catch (ObjectDisposedException ex)
            {
                ConsoleD.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Handlers are removed on every call, including calls with disposing false; ReleaseSurface
        /// runs only on the first call with disposing true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ((MainActivity) MainActivity.CurrentActivity).
                OnActivityResume -= OnActivityResume;
            ((MainActivity) MainActivity.CurrentActivity).
                OnActivityPause -= OnActivityPause;

            if (!_disposed & disposing)
            {
                ReleaseSurface();
                _disposed = true;
            }

            base.Dispose(disposing);
        }
        
    }
}
