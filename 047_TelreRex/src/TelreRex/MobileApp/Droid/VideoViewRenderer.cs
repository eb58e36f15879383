/*
 * Renders a VideoView's frame channel into a VideoSurface on Android and keeps that surface sized
 * to the video's aspect ratio. Whenever the element's FramesQueue is set, the renderer stops any
 * running render loop, builds a fresh surface, wires its events and hands the queue callbacks for
 * screenshots and release. It then starts a background loop that drains the channel into the
 * surface. Surface events flow back to the element: ratio changes trigger relayout, the first
 * released frame becomes a JPEG thumbnail, and format changes ask the queue's listener to update
 * codecs.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using TelreRex.Client.SDK;
using TelreRex.MobileApp.Infrastructure;
using TelreRex.MobileApp.Views;
using TelreRex.UICommon;
using TelreRex.UICommon.Extensions;
using TelreRex.UICommon.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Environment = System.Environment;

namespace TelreRex.MobileApp.Droid
{
    public class VideoViewRenderer : ViewRenderer<VideoView, VideoSurface>
    {
        /// <summary>
        /// Holds the timestamp of the most recent ChannelMessage read by the render loop;
        /// SaveImageAsync stamps screenshots with it.
        /// </summary>
        private DateTime _currentTimestamp;
        
        /// <summary>
        /// Stores video width divided by height as last reported by the surface; it is 1 until the
        /// first report.
        /// </summary>
        double _ratio = 1;
        private bool _disposed;
        private VideoSurface _surfaceView;
        /// <summary>
        /// Owns the token of the current render loop. It is null when no loop runs, which
        /// OnElementChanged uses to decide whether to start one.
        /// </summary>
        private Lifetime _lifeTime;
        
        #region Ctors

        /// <summary>
        /// Subscribes to the current MainActivity's resume and pause events; Dispose removes these
        /// handlers. The cast requires CurrentActivity to be a MainActivity.
        /// </summary>
        public VideoViewRenderer(Context context) : base(context)
        {
            ((MainActivity)MainActivity.CurrentActivity).OnActivityResume += OnActivityResume;  
            ((MainActivity)MainActivity.CurrentActivity).OnActivityPause += OnActivityPause;
        }

        #endregion

        private  void OnActivityResume(object sender, EventArgs e)
        {
            // Resume is forwarded only when the surface built by SetUpdateElement has a holder.
            if (Element != null && _surfaceView.Holder != null)
            {
                Element.OnResumeEvent?.Invoke();
            }
        }
        
        private  void OnActivityPause(object sender, EventArgs e)
        {
            Element?.OnPauseEvent?.Invoke();
        }
        
        
        void OnRatioChanged(object sender, double newRatio)
        {
            // Ignores reports equal to the stored ratio, so the element is notified and a layout
            // is requested only on an actual change.
            if (Math.Abs(_ratio - newRatio) > double.Epsilon)
            {
                _ratio = newRatio;
                Element.RatioChanged(newRatio);
                RequestLayout();
            }
        }
        
        /// <summary>
        /// Lays out the surface child from _ratio. RatioFit pins the child to the top-left corner
        /// and fits the full height when the ratio is at least 1, otherwise the full width; for
        /// height 1000 and ratio 1.5 the child is 1500 wide. Other aspects center the child: in a
        /// 1920 by 1080 box with ratio 4/3, the video width of 1440 is less than 1920, so the child
        /// spans 240 to 1680 across the full height.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (ChildCount <= 0) return;
            var child = GetChildAt(0);
            var videoWidth = _ratio;
            var width = r - l;
            var height = b - t;
            
            if (Element.Aspect == AspectVideoView.RatioFit)
            {
                if (videoWidth >= 1)
                {
                    var newWidth = (int)(height * videoWidth);
                    child?.Layout(0, 0, newWidth, height);
                    
                }
                else
                {
                    /** with aspect ratio preserved */
                    var newHeight = (int) (width / videoWidth);
                    child?.Layout(0, 0, width, newHeight);
                }

            }
            else
            {
                // Example: for a 1080 by 1920 box with ratio 16/9, 1080 is not greater than 3413,
                // so the height becomes 607 and the child spans rows 656 to 1263.
                if (width > height * videoWidth)
                {
                    /** video is wider than screen  */
                    var newWidth = (int)(height * videoWidth);
                    child?.Layout((width - newWidth) / 2, 0, 
                        (width + newWidth) / 2, height);
                }
                else
                {
                    /** with aspect ratio preserved */
                    var newHeight = (int) (width / videoWidth);
                    child?.Layout(0, (height - newHeight) / 2, 
                        width, (height + newHeight) / 2);
                }
                
            }
        }

        protected override VideoSurface CreateNativeControl()
        {
            // Without an element or queue the surface uses its default constructor; otherwise it
            // is built with the queue's rotation and the element's aspect mode.
            if (Element == null || Element.FramesQueue == null)
                return new VideoSurface(Context);

            return new VideoSurface(Context, Element.FramesQueue.Rotation, Element.Aspect);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<VideoView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                SetUpdateElement(e.NewElement.FramesQueue);
                
                // When a queue already exists and no loop is running, a FramesQueue property
                // change is synthesized so that rendering starts through OnElementPropertyChanged,
                // as for a later assignment.
                if(e.NewElement.FramesQueue != null && _lifeTime == null)
                    OnElementPropertyChanged(e.NewElement, new System.ComponentModel.PropertyChangedEventArgs(
                        nameof(VideoView.FramesQueue)));
            }
        }
        
        /// <summary>
        /// Replaces the native surface. Handlers are detached from the previous surface first, so a
        /// discarded surface cannot raise events into this renderer; the new one is then sized to
        /// the current view, wired and installed. The queue receives SaveImageAsync and
        /// ReleaseSurface so its owner can request screenshots and stop rendering.
        /// </summary>
        private void SetUpdateElement(IFramesQueue renderer)
        {
            if (_surfaceView != null)
            {
                _surfaceView.RatioChanged -= OnRatioChanged;
                _surfaceView.DecoderFirstReleased -= DecoderOnFirstReleased;
                _surfaceView.IsFormatChanged -= OnIsFormatChanged;
            }
            _surfaceView = CreateNativeControl();
            _surfaceView.SetMinimumHeight(Height);
            _surfaceView.SetMinimumWidth(Width);
            _surfaceView.RatioChanged += OnRatioChanged;
            _surfaceView.DecoderFirstReleased += DecoderOnFirstReleased;
            _surfaceView.IsFormatChanged += OnIsFormatChanged;
            SetNativeControl(_surfaceView);
            if (renderer != null)
            {
                renderer.SaveImageImpl = SaveImageAsync;
                renderer.DisposeDecoder = ReleaseSurface;
            }
        }
        
        /// <summary>
        /// Starts the render loop under a new Lifetime. The local copy keeps this loop bound to its
        /// own token even after _lifeTime is replaced or cleared.
        /// </summary>
        private void RunTaskForRender()
        {
            var framesChannel = Element.FramesQueue.Frames;
            var lTime = _lifeTime = new Lifetime();
            
            TaskWatcher.BreakIfFailed(Task.Run(()=>NewMethodAsync(framesChannel, lTime.Token), lTime.Token));
        }

        /// <summary>
        /// Runs the render loop. It waits until the channel has data, drains every available
        /// message and repeats, ending when the channel completes or the token is cancelled. Each
        /// push is awaited, so frames reach the surface in channel order, and each goes to whatever
        /// surface _surfaceView holds at that moment.
        /// </summary>
        async Task NewMethodAsync(ChannelReader<object> frames, CancellationToken cancellationToken)
        {
            try
            {
                while (true)
                {
                    var canRead = await frames
                        .WaitToReadAsync(cancellationToken)
                        .ConfigureAwait(true);
                    if(!canRead) break;
                    
                    while (frames.TryRead(out var msg))
                    {
                        if (msg is ChannelMessage cm)
                            _currentTimestamp = cm.Timestamp;
                        await _surfaceView.PushAsync(msg).ConfigureAwait(true);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                //ignores
            }
            catch (System.Exception e)
            {
                ConsoleD.WriteLine(e.StackTrace);
            }finally
            {
                ConsoleD.WriteLine("FINALLY SurfaceView");
            }
        }
        
        /// <summary>
        /// Builds a thumbnail when the surface reports its first released frame. For rotations of
        /// 90 or 270 the reported width and height are swapped before capture, and capture is
        /// skipped when there is no holder.
        /// </summary>
        private void DecoderOnFirstReleased(object sender, (int width, int height) e)
        {
            Bitmap bitmap = null;
            if (Element?.FramesQueue == null) return;
            if (Element.FramesQueue.Rotation == 270 || Element.FramesQueue.Rotation == 90)
            {
                if (_surfaceView.Holder != null)
                    bitmap = FileSaveHelper.GetSurfaceImage(e.height, e.width, _surfaceView.Holder.Surface);
                
            }
            else
            {

                if (_surfaceView.Holder != null)
                    bitmap = FileSaveHelper.GetSurfaceImage(e.width, e.height, _surfaceView.Holder.Surface);
            }

            if (bitmap != null)
            {
                byte[] bytes;
                using (var stream = new System.IO.MemoryStream())
                {
                    // Compresses the capture as JPEG at quality 20 before the bytes go to
                    // OnFirstReleasedEvent. No event is raised when no bitmap was captured.
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 20, stream);
                    bytes = stream.ToArray();
                }
                Element?.OnFirstReleasedEvent?.Invoke(bytes);
            }
        }
        
        private void OnIsFormatChanged(object sender, EventArgs e)
        {
            Element?.FramesQueue?.Listener?.UpdateCodecs();
        }


        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only a FramesQueue change restarts rendering. The old loop is ended before
            // SetUpdateElement replaces the surface, and the new loop begins only after the new
            // surface is installed.
            if (e.PropertyName != nameof(VideoView.FramesQueue)) return;
            {
                if (!(sender is VideoView view) || view.FramesQueue == null) return;
                view.FramesQueue.IsStarted = true;
                ReleaseSurface();
                SetUpdateElement(view.FramesQueue);
                RunTaskForRender();
            }
        }
        
         private Task<bool> SaveImageAsync()
        {
            var save = DependencyService.Get<IFileSaveHelper>();
            // Captures the native control, stamped with the timestamp of the last ChannelMessage
            // rendered.
            return save.SaveScreenShotAsync(string.Empty, _currentTimestamp, Control);
        }
        
        /// <summary>
        /// Disposes the Lifetime whose token the render loop runs under, then clears the field so a
        /// later element change may start a new loop. An ObjectDisposedException from disposal is
        /// logged and ignored.
        /// </summary>
        private void ReleaseSurface()
        {
            try
            {
                _lifeTime?.Dispose();
                _lifeTime = null;
                ConsoleD.WriteLine("DISPOSE DECODER " + Element?.FramesQueue?.Name);
            }
            catch (ObjectDisposedException e)
            {
                ConsoleD.WriteLine(e.StackTrace);
            }
        }
        
        /// <summary>
        /// Removes the activity handlers added in the constructor on every call, then records
        /// disposal once before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ((MainActivity)MainActivity.CurrentActivity).OnActivityResume -= OnActivityResume;
            ((MainActivity)MainActivity.CurrentActivity).OnActivityPause -= OnActivityPause;
            if (!_disposed && disposing)
            {
                _disposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
