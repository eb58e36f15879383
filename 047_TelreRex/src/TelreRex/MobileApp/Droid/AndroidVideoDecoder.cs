/*
 * Feeds encoded video frames into an Android MediaCodec decoder that renders onto a Surface, and
 * rebuilds that decoder when the stream description, the rotation or the decoder's health calls
 * for it. PushAsync is the single entry point for frames and commands. It takes free input-buffer
 * indices from a channel that CustomCallBack fills from MediaCodec's asynchronous callbacks.
 * ReInitDecoder closes the old codec first, then picks a decoder by name from the list found for
 * the current format, and walks that list when creation fails. CustomCallBack raises OutputDied
 * when the decoder stops producing output, which moves the decoder index so the next PushAsync
 * rebuilds with another decoder; it also reports aspect-ratio changes and the first rendered frame
 * back to this class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Android.Media;
using Android.OS;
using Android.Views;
using TelreRex.Client.SDK;
using TelreRex.MobileApp.Droid.Parsers;
using TelreRex.MobileApp.Infrastructure;
using TelreRex.MobileApp.Models;
using TelreRex.MobileApp.Parsers;
using TelreRex.MobileApp.ViewModels;
using TelreRex.Play.Decoding;
using TelreRex.UICommon;
using Xamarin.Essentials;
using Debugger = System.Diagnostics.Debugger;

namespace TelreRex.MobileApp.Droid
{
    public class AndroidVideoDecoder : IVideoDecoder
    {
        private MediaCodec _codec;
        private CustomCallBack _callback;
        /// <summary>
        /// Rotation in degrees. It is written into the format as rotation-degrees, and the values
        /// 90 and 270 make the aspect ratio use height over width.
        /// </summary>
        private int Rotation;
        private readonly AspectVideoView AspectVideoView;
        /// <summary>
        /// Index into _codecList of the decoder to build next. Output death, a failed build and a
        /// Java exception while queuing a frame all move it forward.
        /// </summary>
        private int _indexOfDecoder;
        private List<string> _codecList;
        /// <summary>
        /// Once true, PushAsync returns at the top for every message, including commands.
        /// </summary>
        public bool Stopped { get; set; }
        private bool _isEndOfStream;
        /// <summary>
        /// Set from the codec callback thread and acted on at the start of the next PushAsync.
        /// </summary>
        private bool IsOutputDied;
        /// <summary>
        /// After an IllegalStateException while queuing, frames are dropped until ReInitDecoder
        /// clears this flag.
        /// </summary>
        private bool _bufferIllegalStateException;
        /// <summary>
        /// This flag and _startedInitialize let CloseCodec wait for a build that is still in
        /// progress.
        /// </summary>
        private bool _isInitialized;
        private bool _startedInitialize;
        private int _reinitCodecTryCount;
        public AndroidVideoDecoder(int rotation, AspectVideoView mode)
        {
            AspectVideoView = mode;
            Rotation = rotation;
        }
        private void SetRatio(double ratio)
        {
            RatioChanged?.Invoke(this, ratio);
        }
        /// <summary>
        /// Waits for a free input buffer and queues it empty with the end-of-stream flag. If the
        /// wait returns -1, which marks a dead decoder, nothing is sent.
        /// </summary>
        public async Task SendEndOfStreamAsync()
        {
            if (_callback != null)
            {
                if (_codec != null)
                {
                    var i = await _callback.Buffers.Reader.ReadAsync().ConfigureAwait(false);
                    if (i >= 0)
                    {
                        _codec.QueueInputBuffer(i, 0, 0, 0, MediaCodecBufferFlags.EndOfStream);
                        // Replaces the stored description with a new empty one, so the next key
                        // frame is compared against a fresh description.
                        VideoStreamDescription = new VideoStreamDescription();
                        // This makes CloseCodec skip Stop on this codec.
                        _isEndOfStream = true;
                    }
                }
            }
        }
        public event EventHandler<double> RatioChanged;
        public event EventHandler<(int width, int height)> FirstReleased;
        public event EventHandler IsFormatChanged; 
        /// <summary>
        /// The format of the current stream. ReInitDecoder builds the codec from it, and a key
        /// frame that reports a change replaces it.
        /// </summary>
        private VideoStreamDescription VideoStreamDescription = new VideoStreamDescription();
        public async Task PushAsync(object message, Surface surface)
        {
            if(!surface.IsValid||Stopped)
                return;
            if (IsOutputDied)
            {
                // Rebuilds with the index that CallbackOnOutputDied already advanced, rather than
                // starting again at the first decoder.
                ReInitDecoder(surface, _indexOfDecoder);
            }
            if (message is StopDecoderCommand command)
            {
                Stopped = true;
                // Stopped is set before this pause, so PushAsync calls that arrive meanwhile
                // return at the top and do not touch the codec being closed.
                await Task.Delay(42);
                CloseCodec();
                return;
            }

            if (message is ReinitDecoderCommand)
            {
                ReInitDecoder(surface);
                return;
            }
            // There is no return here. Resetting the try count gives the rebuild its full retry
            // budget.
            if (message is RotationCommand cmd)
            {
                Rotation = cmd.Rotation;
                _reinitCodecTryCount = 0;
                ReInitDecoder(surface);
            }

            if (message is ChannelMessage channelMessage)
            {
                if (channelMessage is VideoMessage video)
                {
                    try
                    {
                        var data = channelMessage.GetData();
                        // Only key frames are checked for a changed description, so a new
                        // resolution or codec takes effect at a key frame, and that same frame is
                        // then queued into the rebuilt codec.
                        if (video.IsKeyFrame)
                        {
                            if (VideoStreamDescription.Changed(video, data, out var videoStreamDescription))
                            {
                                VideoStreamDescription = videoStreamDescription;
                                ReInitDecoder(surface);
                                var (width, height) = VideoStreamDescription.ParseData();
                                ConsoleD.WriteLine($"Width = {width} Height = {height} Timestamp = {channelMessage.Timestamp}");
                            }
                        }

                        // If no codec is running, or the flag is set after an illegal-state error,
                        // the frame is dropped.
                        if (_bufferIllegalStateException || _codec == null) return;
                        var i = await _callback.Buffers.Reader.ReadAsync();
                        if (i >= 0)
                        {
                            var byteBuffer = _codec.GetInputBuffer(i);
                            byteBuffer?.Put(data);
                            // The presentation time is the fixed value 1000 µs, and only key
                            // frames carry the KeyFrame flag.
                            _codec.QueueInputBuffer(i, 0, data.Length, 1000, video.IsKeyFrame ? MediaCodecBufferFlags.KeyFrame : 0);
                        }
                    }
                    catch (Java.Lang.IllegalStateException ex)
                    {
                        // Reports the illegal state to IAvailableCodecs and raises
                        // IsFormatChanged. Later frames are skipped by the check above until a
                        // rebuild.
                        var selectedCodecs = Resolver.Get<IAvailableCodecs>();
                        _bufferIllegalStateException = true;
                        selectedCodecs.SetExceptionIllegalStateException(_bufferIllegalStateException);
                        IsFormatChanged?.Invoke(this, EventArgs.Empty);
                    }
                    catch (Java.Lang.Exception exception)
                    {
                        var s = exception.Message;
                        // Moves to the next decoder only while one remains after the current
                        // index. For example, with 3 decoders, an index of 2 stops here, because
                        // this path does not wrap around.
                        if (_codecList.Count > 0 && _indexOfDecoder < _codecList.Count - 1)
                        {
                            _indexOfDecoder++;
                            ReInitDecoder(surface, _indexOfDecoder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the codec for the current description and rotation and reports whether it
        /// started. A success resets the try count; a Java exception other than
        /// IllegalArgumentException retries with the next decoder, wrapping at the end of the list.
        /// </summary>
        private InitializeCodecReport ReInitDecoder(Surface surface, int indexDecoder = 0)
        {
            try
            {
                CloseCodec();
                _isInitialized =false;
                _startedInitialize = true;
                _bufferIllegalStateException = false;
                // This counts every attempt, including the recursive retries below. It is reset
                // by a rotation command and by a successful build.
                _reinitCodecTryCount++;
                IsOutputDied = false;
                var format = VideoStreamDescription.CreateFormat();
                format.SetInteger("rotation-degrees", Rotation);
                var mime = MimeHelper.GetMime(VideoStreamDescription.CodecType);
                // The decoder list is found again on every call and passed to IAvailableCodecs
                // together with the size, the error flag and the codec type.
                _codecList = DecoderHelper.GetDecoders(mime, format).ToList();
                var selectedCodecs = Resolver.Get<IAvailableCodecs>();
                selectedCodecs.SetCodecsForFormat(_codecList.ToArray());
                selectedCodecs.SetSize(format.GetInteger("width"), format.GetInteger("height"));
                selectedCodecs.SetExceptionIllegalStateException(_bufferIllegalStateException);
                selectedCodecs.SetCodecType(VideoStreamDescription.CodecType);
                if (_codecList.Count > 0)
                {
                    // With an empty list, the platform's default decoder for the MIME type is used
                    // instead.
                    _codec = MediaCodec.CreateByCodecName(_codecList[indexDecoder]);
                    _codec.SetVideoScalingMode(VideoScalingMode.ScaleToFitWithCropping);
                }
                else
                {
                    _codec = MediaCodec.CreateDecoderByType(mime);
                    _codec.SetVideoScalingMode(VideoScalingMode.ScaleToFitWithCropping);
                }

                selectedCodecs.SetSelectedCodec(_codec.Name);
                // Each codec gets a new callback, so its buffer channel and counters start empty;
                // CloseCodec has already marked the old callback closed.
                _callback = new CustomCallBack(this);
                _callback.OutputDied += CallbackOnOutputDied;
                _callback.FirstReleased += CallbackOnFirstReleased;
                _codec.SetCallback(_callback);
                // Passing the surface makes decoded frames render straight onto it.
                _codec.Configure(format, surface, null, MediaCodecConfigFlags.None);
                _codec.Start();
                _isInitialized = true;
                _startedInitialize = false;
                _reinitCodecTryCount = 0;
                IsFormatChanged?.Invoke(this, EventArgs.Empty);
                return new InitializeCodecReport(true);
            }
            catch (OperationCanceledException e)
            {
                _startedInitialize = false;
                CloseCodec();
            }
            catch (Java.Lang.IllegalArgumentException e)
            {
                _startedInitialize = false;
                CloseCodec();
            }
            catch (Java.Lang.Exception e)
            {
                _startedInitialize = false;
                // The retry budget is three attempts per listed decoder. With 2 decoders, attempts
                // 1 to 5 recurse, and the sixth failure gives up because 6 < 6 is false.
                if (_codecList != null && _codecList.Count > 0 && _reinitCodecTryCount < _codecList.Count * 3)
                {
                    if (_indexOfDecoder == _codecList.Count - 1)
                    {
                        _indexOfDecoder = 0;
                    }
                    else
                    {
                        _indexOfDecoder++;
                    }
                    return ReInitDecoder(surface, _indexOfDecoder);
                }

                CloseCodec();
                return new InitializeCodecReport(false, $"Try count is {_codecList?.Count * 3}");
            }

            return new InitializeCodecReport(false, "IllegalArgumentException or OperationCanceledException");
        }

        /// <summary>
        /// Fires 5 s after CloseCodec starts waiting and ends its wait loop even if initialization
        /// never finished.
        /// </summary>
        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _isInitialized = true;
        }

        private void CallbackOnFirstReleased(object sender, (int width, int height) e)
        {
            FirstReleased?.Invoke(sender, e);
        }

        private void CallbackOnOutputDied(object sender, EventArgs e)
        {
            // The index wraps to 0 after the last decoder, so the rebuild in PushAsync cycles
            // through the list.
            IsOutputDied = true;
            _indexOfDecoder++;
            if (_indexOfDecoder >= _codecList.Count)
            {
                _indexOfDecoder = 0;
            }
        }

        public void Dispose()
        {
            CloseCodec();
        }
        /// <summary>
        /// Detaches the current callback and stops and releases the codec. The callback is marked
        /// closed first, so callbacks still arriving from the old codec do nothing.
        /// </summary>
        private void CloseCodec()
        {
            if (_callback != null)
            {
                _callback.CodecClosed = true;
                _callback.OutputDied -= CallbackOnOutputDied;
                _callback.FirstReleased -= CallbackOnFirstReleased;
            }
            if (_codec != null)
            {
                if (_startedInitialize)
                {
                    var timer = new System.Timers.Timer(5000)
                    {
                        AutoReset = false,
                    };
                    timer.Elapsed += TimerOnElapsed;
                    timer.Start();
                    // Blocks the calling thread and polls every 100 ms until initialization ends
                    // or the timer fires.
                    while (_startedInitialize && !_isInitialized)
                    {
                        Thread.Sleep(100);
                    }
                    timer.Stop();
                }
                try
                {
                    // Stop is skipped once end of stream was sent.
                    if (!_isEndOfStream)
                    {
                        _codec?.Stop();
                    }
                }
                catch (Java.Lang.IllegalStateException e)
                {
                    // An IllegalStateException from Stop is only logged, and the codec is still
                    // released below.
                    ConsoleD.WriteLine("DONTRELEASE");

                }

                if (_codec != null)
                {
                    _codec.Release();
                    _codec = null;
                    ConsoleD.WriteLine("CODEC RELEASED");
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Turns MediaCodec's asynchronous callbacks into a channel of input-buffer indices and
        /// into events for the decoder. Every callback is ignored after CodecClosed is set or after
        /// the decoder is judged dead.
        /// </summary>
        private class CustomCallBack : MediaCodec.Callback
        {
            private readonly AndroidVideoDecoder _decoder;
            private bool _isDecoderDied;
            private MediaFormat _mOutputFormat;
            internal readonly Channel<int> Buffers;
            public bool CodecClosed { get; set; }
            public event EventHandler OutputDied;
            public event EventHandler<(int width, int height)> FirstReleased;

            public CustomCallBack(AndroidVideoDecoder decoder)
            {
                // Holds at most 50 indices; when it is full, the oldest index is dropped to make
                // room for the new one.
                var options = new BoundedChannelOptions(50)
                {
                    FullMode = BoundedChannelFullMode.DropOldest,
                    AllowSynchronousContinuations = false,
                    SingleReader = true,
                    SingleWriter = true,
                };
                Buffers = Channel.CreateBounded<int>(options);
                _decoder = decoder;
                _isFirstRelease = true;
            }
            private bool _isSetRatio;
            bool _isFirstRelease;
            bool _isSecondRelease;
            public override void OnError(MediaCodec codec, MediaCodec.CodecException e)
            {
                ConsoleD.WriteLine(e.DiagnosticInfo);    
                // Only a non-transient error counts, and only once. The -1 wakes a reader waiting
                // in ReadAsync without giving it a buffer.
                if (!e.IsTransient && !_isDecoderDied && !CodecClosed)
                {
                    _isDecoderDied = true;
                    OutputDied?.Invoke(this, EventArgs.Empty);
                    Buffers.Writer.TryWrite(-1);
                }
            }
            /// <summary>
            /// Counts input buffers offered minus outputs rendered, as a measure of frames that
            /// have not come out yet.
            /// </summary>
            private int i =0;
            public override void OnInputBufferAvailable(MediaCodec codec, int index)
            {
                if (!_isDecoderDied && !CodecClosed)
                {
                    i++;
                    // The ratio is taken once, from the input format. An IllegalStateException
                    // leaves the flag false, so the next callback tries again.
                    if (!_isSetRatio)
                    {
                        try
                        {
                            _decoder.SetRatio(GetAspectRatio(codec.InputFormat, _decoder.Rotation,
                                _decoder.AspectVideoView));
                            _isSetRatio = true;
                        }
                        catch (Java.Lang.IllegalStateException e)
                        {
                        }
                    }

                    Buffers.Writer.TryWrite(index);
                    // After 101 more input callbacks than outputs, the decoder is treated as dead,
                    // and later callbacks from it are ignored.
                    if (i > 100)
                    {
                        OutputDied?.Invoke(this, EventArgs.Empty);
                        _isDecoderDied = true;
                    }
                }
            }
            public override void OnOutputBufferAvailable(MediaCodec codec, int index, MediaCodec.BufferInfo info)
            {
                try
                {
                    if (!_isDecoderDied && !CodecClosed)
                    {
                        --i;
                        // Passing true renders the buffer to the configured surface as it is
                        // released.
                        codec.ReleaseOutputBuffer(index, true);
                        // The two flags make FirstReleased fire once per callback instance, on the
                        // first rendered output, with the output width and height.
                        if (_isFirstRelease)
                        {
                            _isFirstRelease = false;
                            _isSecondRelease = true;
                        }
                        if (_isSecondRelease)
                        {
                            if (!CodecClosed)
                            {
                                FirstReleased?.Invoke(this,
                                    (codec.OutputFormat.GetInteger("width"), codec.OutputFormat.GetInteger("height")));
                            }

                            _isSecondRelease = false;
                        }
                    }
                }
                catch (Java.Lang.Exception e)
                {
                }
            }
            public override void OnOutputFormatChanged(MediaCodec codec, MediaFormat format)
            {
                if (!CodecClosed)
                {
                    _mOutputFormat = format;
                    _decoder.SetRatio(GetAspectRatio(format, _decoder.Rotation, _decoder.AspectVideoView));
                }
            }
            /// <summary>
            /// For example, 1920×1080 gives 1.777…, but with rotation 90 it gives 1080 / 1920 =
            /// 0.5625. The mode argument does not affect the result.
            /// </summary>
            private static double GetAspectRatio(MediaFormat format, int rotation, AspectVideoView mode)
            {
                var (width, height) = GetSize(format);

                if (rotation == 270 || rotation == 90)
                {
                    return (double)height / width;
                }
                return (double)width / height;

            }
            /// <summary>
            /// Crop values are inclusive edges: crop-left 0 and crop-right 1919 give a width of
            /// 1919 + 1 − 0 = 1920. Without both keys, the plain width and height are used.
            /// </summary>
            private static (int width, int height) GetSize(MediaFormat format)
            {
                int width = format.GetInteger(MediaFormat.KeyWidth);
                if (format.ContainsKey("crop-left") && format.ContainsKey("crop-right"))
                {
                    width = format.GetInteger("crop-right") + 1 - format.GetInteger("crop-left");
                }

                int height = format.GetInteger(MediaFormat.KeyHeight);
                if (format.ContainsKey("crop-top") && format.ContainsKey("crop-bottom"))
                {
                    height = format.GetInteger("crop-bottom") + 1 - format.GetInteger("crop-top");
                }

                return (width, height);
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing)
                {
                    // Completing the writer ends any pending or later reads of the channel.
                    Buffers.Writer.TryComplete();
                }
            }
        }

        /// <summary>
        /// The outcome of ReInitDecoder: whether the codec started and, on failure, a short reason.
        /// </summary>
        private class InitializeCodecReport
        {
            public string Error { get; set; }
            public bool IsSuccess { get; set; }

            public InitializeCodecReport(bool isSuccess)
            {
                IsSuccess = isSuccess;
            }

            public InitializeCodecReport(bool isSuccess, string error)
            {
                Error = error;
            }
        }
    }
}
