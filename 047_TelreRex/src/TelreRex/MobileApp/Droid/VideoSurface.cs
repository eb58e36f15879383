/*
 * Hosts an AndroidVideoDecoder on a SurfaceView and forwards messages to it together with the
 * holder's Surface. The view registers itself as the holder callback and creates the decoder in
 * SurfaceCreated with the rotation and aspect mode given at construction. It then re-raises the
 * decoder's ratio, first-release and format-change events as its own. SurfaceDestroyed pushes a
 * StopDecoderCommand and unhooks those events but keeps the decoder instance, which Dispose later
 * disposes.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using TelreRex.MobileApp.Infrastructure;
using TelreRex.MobileApp.Models;

namespace TelreRex.MobileApp.Droid 
{
    public class VideoSurface : SurfaceView, ISurfaceHolderCallback
    {
        private AndroidVideoDecoder Decoder { get; set; }
        private readonly int _rotation;
        private readonly AspectVideoView _mode;
        public event EventHandler<double> RatioChanged;
        public event EventHandler<(int, int)> DecoderFirstReleased;
        public event EventHandler IsFormatChanged;

        public VideoSurface(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _rotation = 0;
            Holder?.AddCallback(this);
            Focusable = true;
        }

        public VideoSurface(Context context)
            : base(context)
        {
            _rotation = 0;
            Holder?.AddCallback(this);
            Focusable = true;
        }

        public VideoSurface(Context context, int rotation, AspectVideoView mode)
            : base(context)
        {
            _rotation = rotation;
            _mode = mode;
            Holder?.AddCallback(this);
            Focusable = true;
            ConsoleD.WriteLine("[LIFETIME SURFACE] SurfaceConstructed");
        }

        public void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
        {
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // A new decoder is built on every surface creation and replaces the reference held
            // from any earlier surface.
            Decoder = new AndroidVideoDecoder(_rotation, _mode);

            Decoder.RatioChanged += OnRatioChanged;
            Decoder.FirstReleased += DecoderOnFirstReleased;
            Decoder.IsFormatChanged += DecoderOnIsFormatChanged;

            ConsoleD.WriteLine("[LIFETIME SURFACE] SurfaceCreated");
        }

        private void DecoderOnIsFormatChanged(object sender, EventArgs e)
        {
            IsFormatChanged?.Invoke(sender, EventArgs.Empty);
        }

        private void OnRatioChanged(object sender, double newRatio)
        {
            RatioChanged?.Invoke(sender, newRatio);
        }

        private void DecoderOnFirstReleased(object sender, (int, int) e)
        {
            DecoderFirstReleased?.Invoke(sender, e);
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            PushAsync(new StopDecoderCommand());
            Decoder.FirstReleased -= DecoderOnFirstReleased;
            Decoder.RatioChanged -= OnRatioChanged;
            Decoder.IsFormatChanged -= DecoderOnIsFormatChanged;
            // The stop command is pushed without being awaited, so unhooking the events and
            // resetting the format run while it may still be pending.
            Holder?.SetFormat(Format.Transparent);
            Holder?.SetFormat(Format.Opaque);

            ConsoleD.WriteLine("[LIFETIME SURFACE] SurfaceDestroyed");
        }

        public Task PushAsync(object message)
        {
            // Before the surface exists there is no decoder, so the message is dropped and a 1 ms
            // delay is returned, giving callers a task to await.
            if (Decoder == null)
                return Task.Delay(1);

            return Decoder?.PushAsync(message, Holder?.Surface);
        }


        protected override void Dispose(bool disposing)
        {
            // Calls with disposing false skip the decoder cleanup and only dispose the base view.
            if (!disposing)
            {
                base.Dispose(disposing);
                return;
            }

            PushAsync(new StopDecoderCommand());
            Decoder?.Dispose();
            Decoder = null;
            Holder?.SetFormat(Format.Transparent);
            Holder?.SetFormat(Format.Opaque);
            ConsoleD.WriteLine("[LIFETIME SURFACE] SurfaceDisposing");
            base.Dispose(disposing);
        }
    }
}
