/*
 * Turns a stream of timestamped audio and video messages into an export file through an
 * ExportContext. Messages are buffered until enough video has arrived to detect frame size, pixel
 * format, codec, sample rate and frame rate; then the context is initialized and the buffer is
 * replayed through PushVideo and PushAudio. Video gaps longer than 1.5 s are shortened to 1 s of
 * export time and recorded as holes, which PushAudio later fills with silence or trims so audio
 * stays aligned with the shortened video. Close flushes queued audio and finishes the file;
 * Dispose only releases the context and decoder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using LazyCache;
using TelreRex.Codec;
using TelreRex.Codec.Decoder;
using TelreRex.Codec.Export;
using PixelFormat = TelreRex.Codec.PixelFormat;

namespace TelreRex.Export
{
    internal class ExportWriter : IDisposable
    {
        private readonly ExportWriterParameters _parameters;
        private readonly IAppCache _appCache;
        private readonly TimeSpan _timeForParamsDetect;
        private readonly ExportContext _context;
        private readonly SubtitlesWriter _subtitlesWriter;
        private readonly SmartAudioDecoder _smartAudioDecoder;
        /// <summary>
        /// Keeping the delegate in a field keeps it referenced for as long as the writer lives.
        /// </summary>
        private readonly PacketReceivedCallback _callback;
        private readonly bool _isMkvExport;

        private int _frameHeight;
        private bool _doExportAudio;
        /// <summary>
        /// These are positions on the export timeline, not wall-clock times: audio advances by the
        /// duration of every pushed byte block, and video by the gap between frame timestamps, with
        /// each hole counted as _gapDiff.
        /// </summary>
        private TimeSpan AudioExportTime { get; set; } = TimeSpan.Zero;
        private TimeSpan VideoExportTime { get; set; } = TimeSpan.Zero;

        private DateTime _firstAudioTimestamp = DateTime.MinValue;
        private DateTime _firstVideoTimestamp = DateTime.MinValue;
        private DateTime _lastAudioTimestamp = DateTime.MinValue;
        private TimeSpan _lastAudioLength = TimeSpan.Zero;
        private DateTime _lastVideoTimestamp = DateTime.MinValue;
        private readonly ConcurrentQueue<IExportAudioMessage> _audioMessagesQueue = new();
        /// <summary>
        /// Each entry is a video gap longer than _maxTimestampDiff, as wall-clock start and end.
        /// The written flag turns true once PushAudio has padded or trimmed audio for that gap.
        /// </summary>
        private readonly List<(DateTime start, DateTime end, bool written)>  _holes = [];
        private readonly TimeSpan _maxTimestampDiff = TimeSpan.FromSeconds(1.5);
        /// <summary>
        /// The length of export time that every hole is shortened to.
        /// </summary>
        private readonly TimeSpan _gapDiff = TimeSpan.FromSeconds(1.0);

        /// <summary>
        /// Holds messages until the context is opened; they are then replayed in arrival order.
        /// </summary>
        private readonly List<IExportMessage> _buffer = [];
        
        private readonly bool _needAudio = true;

        public ExportWriter(ExportWriterParameters parameters,
            double totalTimeSec,
            IAppCache appCache)
        {
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            _appCache = appCache ?? throw new ArgumentNullException(nameof(appCache));
            // For example, a 4 s export waits for 4 s of buffered video, while a 60 s export waits
            // for 10 s.
            _timeForParamsDetect = TimeSpan.FromSeconds(Math.Min(totalTimeSec, 10));

            // A watermark forces AVI. Otherwise the export is MKV, which gets subtitles instead of
            // a burned-in timestamp.
            var type = _parameters.WatermarkInfo.NeedWatermark ?
                ExportType.ExportToAvi : ExportType.ExportToMKV;
            _isMkvExport = ExportType.ExportToMKV == type;

            _context = new ExportContext(type, _parameters.FileName, _parameters.ExportQuality);
            _callback = CallbackPacket;
            _context.SetCallback(_callback);
            _subtitlesWriter = new SubtitlesWriter(_context);
            _smartAudioDecoder = new SmartAudioDecoder();
        }
        
        private void CallbackPacket(IntPtr packet)
        {
            // Unless NoLimitMjpegExport is set, each packet reported by the context blocks its
            // caller for 10 ms, which limits the export rate.
            if (!_parameters.NoLimitMjpegExport)
                Thread.Sleep(10);
        }

        public void PushAudio(IExportAudioMessage audio)
        {
            // TryToInitialize returns false while the message is still being buffered, and also on
            // the call that opens the context. Audio is also dropped when the detected streams
            // carried no audio.
            if (!TryToInitialize(audio) || !_doExportAudio)
                return;

            // Audio is dropped until a first frame has been pushed, and whenever its sample rate
            // differs from the rate the context was opened with.
            if (_firstVideoTimestamp == DateTime.MinValue || 
                audio.SampleRate != _context.AudioSampleRate)
                return;

            var timestamp = audio.Timestamp;

            // The first accepted packet must come after the first frame, and the gap between them
            // is pushed as silence so audio and video start together at export time zero. Packets
            // at or before the first frame are dropped until a later one arrives.
            if (_firstAudioTimestamp == DateTime.MinValue)
            {
                if (_firstVideoTimestamp < timestamp)
                {
                    var need = timestamp - _firstVideoTimestamp;
                    var emptyBytes = GetEmptyAudio(need);
                    PushAudioBytes(emptyBytes);
                }
                else
                {
                    return;
                }
                _firstAudioTimestamp = timestamp;
            }

            _audioMessagesQueue.Enqueue(audio);

            // A packet waits in the queue until it is at least 3 s older than the latest frame, so
            // any hole PushVideo records around it is already known when it is written.
            while (_audioMessagesQueue.TryPeek(out var peekAudio))
            {
                if (peekAudio.Timestamp > _lastVideoTimestamp.AddSeconds(-3))
                    break;

                _audioMessagesQueue.TryDequeue(out var dequeueAudio);
                var writePacket = true;

                // Each unwritten hole that spans this packet's timestamp is handled once.
                for (var i = 0; i < _holes.Count; i++)
                {
                    var hole = _holes[i];
                    if (hole.start <= dequeueAudio.Timestamp && hole.end >= dequeueAudio.Timestamp &&!hole.written)
                    {
                        var currentDiff = hole.end - dequeueAudio.Timestamp;
                        // A default DateTime equals DateTime.MinValue. With no audio written yet,
                        // the packet's own timestamp is used as the end of the last audio.
                        if (_lastAudioTimestamp == default)
                            _lastAudioTimestamp = dequeueAudio.Timestamp;

                        var lastDiff = _lastAudioTimestamp + _lastAudioLength - hole.start;
                        // need is the audio still missing from the 1 s the hole takes in the
                        // export: _gapDiff, minus the hole time left after this packet, minus how
                        // far the last written audio already ran into the hole. For a hole from
                        // 10:00:00 to 10:00:05, last audio ending at 10:00:00 and a packet at
                        // 10:00:04.8, need = 1 − 0.2 − 0 = 0.8 s of silence.
                        var need = _gapDiff - currentDiff - lastDiff;
                        // A negative need means audio is already ahead. That many bytes are cut
                        // from the front of the decoded packet and the rest is pushed. This path
                        // updates neither _lastAudioTimestamp nor _lastAudioLength.
                        if (need < TimeSpan.Zero)
                        {
                            var byteLengthNeed = GetByteLength(TimeSpan.FromMilliseconds(Math.Abs(need.TotalMilliseconds)), _context.AudioSampleRate, _context.AudioBitDepth);
                            var deferredBytes = ExportHelper.DecodeAudio(_smartAudioDecoder, dequeueAudio);
                            if (deferredBytes != null)
                            {
                                // If the cut covers the whole packet, the packet is dropped and
                                // the hole stays unwritten, so the next packet tries it again.
                                if (byteLengthNeed >= deferredBytes.Length)
                                {
                                    writePacket = false;
                                    break;
                                }

                                var bytes = new byte[deferredBytes.Length - byteLengthNeed];
                                Array.Copy(deferredBytes, byteLengthNeed, bytes, 0, bytes.Length);
                                PushAudioBytes(bytes);
                            }
                            writePacket = false;
                        }
                        else if (need == TimeSpan.Zero)
                        {
                            // A need of exactly zero leaves the hole unwritten and lets the packet
                            // be written normally.
                            break;
                        }
                        else
                        {
                            // A positive need pushes silence ahead of the packet, which is then
                            // written below.
                            var emptyBytes = GetEmptyAudio(need);
                            PushAudioBytes(emptyBytes);
                        }

                        // hole is a copy of the tuple, so the list entry is replaced to mark it as
                        // written.
                        _holes[i] = (hole.start, hole.end, true);
                    }
                }

                if (writePacket)
                {
                    // Only packets written here update the end of the last audio that lastDiff
                    // uses.
                    var audioBytes = ExportHelper.DecodeAudio(_smartAudioDecoder, dequeueAudio);
                    if (audioBytes != null)
                    {
                        _lastAudioLength = GetAudioDuration(audioBytes.Length, _context.AudioSampleRate, _context.AudioBitDepth);
                        PushAudioBytes(audioBytes);
                    }

                    _lastAudioTimestamp = dequeueAudio.Timestamp;
                }
            }
        }

        public void PushVideo(IExportVideoMessage video)
        {
            if (!TryToInitialize(video))
                return;

            // After buffering, this is the first replayed frame, and it anchors the silence
            // padding at the start of the audio.
            if (_firstVideoTimestamp == DateTime.MinValue)
                _firstVideoTimestamp = video.Timestamp;
            
            var videoTimestamp = video.Timestamp;
            
            if (_lastVideoTimestamp != DateTime.MinValue)
            {
                var timestampDiff = videoTimestamp - _lastVideoTimestamp;
                // Frames at 10:00:00 and 10:00:05 are 5 s apart, which is more than 1.5 s. The gap
                // is recorded as a hole, and export time advances by only 1 s.
                if (timestampDiff > _maxTimestampDiff)
                {
                    _holes.Add((_lastVideoTimestamp, videoTimestamp, false));
                    timestampDiff = _gapDiff;
                }

                VideoExportTime += timestampDiff;
            }
        
            TimestampWatermarkParams timestampParams;
            if (_isMkvExport)
            {
                // MKV exports draw no timestamp, so a disabled params object with no data is
                // passed.
                timestampParams = new TimestampWatermarkParams(false, [], 0);
            }
            else
            {
                // The key changes once per second, so frames within the same second share one
                // rendered timestamp, which is kept for 2 s.
                var key = videoTimestamp.ToString("ddMMyyyyhhmmss");
                timestampParams = _appCache.GetOrAdd(key,
                    () => GetTimestampWatermarkParams(videoTimestamp, _frameHeight),
                    TimeSpan.FromSeconds(2));
            }

            // Only handle-backed data is pushed. Other data is skipped but still advances the
            // timestamps used for holes and audio.
            if (video.Data is ExportMessageDataHandle handle)
            {
                _context.PushVideo(handle.DangerousGetHandle(), handle.Size, 
                    VideoExportTime, video.IsKeyFrame, timestampParams);
            }

            if (_isMkvExport)
            {
                _subtitlesWriter.WriteSubtitle(videoTimestamp, VideoExportTime);
            }

            _lastVideoTimestamp = videoTimestamp;
        }

        private void FinishedExport()
        {
            // Close calls this when the context never opened. It detects properties from whatever
            // is buffered, skipping the minimum-duration check, and gives up if fewer than two
            // keyframes were buffered.
            StreamsProperties streamsProperties = new();
            var success = GetStreamsProperties(_buffer, ref streamsProperties);
            if (!success)
                return;

            InitContextAndPushBuffer(streamsProperties);
        }

        private bool TryToInitialize(IExportMessage exportMessage)
        {
            // Once the context is open, every message passes straight through. Replayed messages
            // reach this point again and pass only because the context reports itself open after
            // Initialize.
            if (_context.IsOpen)
                return true;

            _buffer.Add(exportMessage);
            
            StreamsProperties streamsProperties = new();
            var streamsPropertiesDetected = DetectStreamsProperties(_buffer, ref streamsProperties);

            if (!streamsPropertiesDetected)
                return false;
            
            // The replay has pushed this message too, so the caller does not push it again.
            InitContextAndPushBuffer(streamsProperties);

            return false;
        }

        private void InitContextAndPushBuffer(StreamsProperties streamsProperties)
        {
            _frameHeight = streamsProperties.FrameHeight;
            // Audio is exported only if some buffered message carried audio, and this flag gates
            // PushAudio for the rest of the export.
            _doExportAudio = _needAudio && streamsProperties.HasAudio;

            var watermarkData = Array.Empty<byte>();
            var rowByteLength = 0;

            var watermarkInfo = _parameters.WatermarkInfo;
            // Watermark tiles are rendered only for AVI exports. Otherwise empty data with a row
            // length of 0 is passed.
            if (watermarkInfo.NeedWatermark)
            {
                (watermarkData, rowByteLength) = GetWatermarkData(streamsProperties.FrameWidth, 
                    streamsProperties.FrameHeight, watermarkInfo.WatermarkText);
            }

            var frameParams = new FrameParams(streamsProperties.FrameRate, streamsProperties.FrameWidth, 
                streamsProperties.FrameHeight, streamsProperties.FrameFormat);
            var audioParams = new AudioParams(_doExportAudio, streamsProperties.AudioSampleRate);
            var watermarkParams =new WatermarkParams(watermarkInfo.NeedWatermark, watermarkData, rowByteLength);
            
            _context.Initialize(streamsProperties.VideoCodecType, frameParams, 
                audioParams,watermarkParams, _parameters.RotationMode);

            // Replay runs in arrival order, so buffered audio still goes through the first-frame
            // padding, queueing and hole logic.
            foreach (var message in _buffer)
            {
                switch (message)
                {
                    case IExportVideoMessage video:
                        PushVideo(video);
                        break;
                    case IExportAudioMessage audio:
                        PushAudio(audio);
                        break;
                }
            }
            
            _buffer.Clear();
        }
    
        private static (byte[] data, int rowByteLength) GetWatermarkData(int frameWidth, int frameHeight, 
            string watermarkText, int horizontalCount = 5, int verticalCount = 3)
        {
            // With the default 5 by 3 grid, a 1920x1080 frame gives a 384x360 tile, and the tile
            // width is returned as the row byte length.
            var watermarkWidth = (frameWidth / horizontalCount);
            var watermarkHeight = (frameHeight / verticalCount);

            var fontSize = WatermarkImageCreator.GetFontSize(frameWidth, frameHeight, 24);
            var font = new Font("Arial", fontSize, FontStyle.Bold, GraphicsUnit.Pixel);
            var originalImage = WatermarkImageCreator.CreateWatermarkImage(watermarkWidth, watermarkHeight, 
                watermarkText, font);
            var watermark = WatermarkImageCreator.GetWatermarkBrightness(originalImage, watermarkMaxBrightness: 235);
            return (watermark, watermarkWidth);
        }

        private static TimestampWatermarkParams GetTimestampWatermarkParams(DateTime videoTimestamp, int frameHeight)
        {
            const int headerWidth = 270;
            const int headerHeight = 30;
            
            // The text is drawn at a fixed 270x30 size on black and then scaled to 4% of the frame
            // height. A 1080-line frame gives a header 43 pixels high and about 387 wide.
            var tempBitmap = new Bitmap(headerWidth, headerHeight);
            using (var tempGraphics = Graphics.FromImage(tempBitmap))
            {
                tempGraphics.Clear(Color.Black);
                tempGraphics.DrawString(videoTimestamp.ToString(),
                    new Font("Arial", 16, FontStyle.Bold),
                    Brushes.White, new PointF(0, 0));

                const float percent = 0.04f;

                var height = (int)(frameHeight * percent);
                var scale = (float) height / headerHeight;
                var width = (int)(headerWidth * scale);
            
                using var scaledBitmap = new Bitmap(width, height);
                using (var graphics = Graphics.FromImage(scaledBitmap))
                {
                    graphics.DrawImage(tempBitmap, new Rectangle(0, 0, width, height),
                        new Rectangle(0, 0, headerWidth, headerHeight), GraphicsUnit.Pixel);
                }
                var byteRect = new Rectangle(0, 0, scaledBitmap.Width, scaledBitmap.Height);
                var data = scaledBitmap.LockBits(byteRect, ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // This second bitmap is built over the locked pixel memory of scaledBitmap, so the
                // brightness data is read from those pixels.
                using var byteBitmap = new Bitmap(data.Width, data.Height, data.Stride,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb, data.Scan0);
       
                var dataArray = WatermarkImageCreator.GetWatermarkBrightness(byteBitmap, 235);
                var rowByteLength = byteBitmap.Width;
                return new TimestampWatermarkParams(true, dataArray, rowByteLength);
            }
        }

        private bool DetectStreamsProperties(List<IExportMessage> buffer, ref StreamsProperties streamsProperties)
        {
            var bufferDuration = GetBufferDuration(buffer);

            // Detection waits until the buffered video spans at least _timeForParamsDetect.
            if (bufferDuration < _timeForParamsDetect)
                return false;

            return GetStreamsProperties(buffer, ref streamsProperties);
        }

        private static bool GetStreamsProperties(List<IExportMessage> buffer, 
            ref StreamsProperties streamsProperties)
        {
            // The scan runs in arrival order. Width, height and format come from the first
            // keyframe that decodes, the codec from the latest video message and the sample rate
            // from the first audio message. Anything not found keeps the StreamsProperties
            // default.
            var frameDetected = false;
            var keyFrameCount = 0;
    
            foreach (var message in buffer)
            {
                switch (message)
                {
                    case IExportVideoMessage video:
                    {
                        if (video.IsKeyFrame)
                        {
                            ++keyFrameCount;
                            if (!frameDetected)
                            {
                                var frameWidth = streamsProperties.FrameWidth;
                                var frameHeight = streamsProperties.FrameHeight;
                                var format = streamsProperties.FrameFormat;
                                frameDetected = GetFrameProperties(video, 
                                    ref frameWidth, 
                                    ref frameHeight, 
                                    ref format);
                                streamsProperties.FrameWidth = frameWidth;
                                streamsProperties.FrameHeight = frameHeight;
                                streamsProperties.FrameFormat = format;
                            }
                        }

                        streamsProperties.VideoCodecType = video.CodecType;
                        break;
                    }
                    case IExportAudioMessage audio when !streamsProperties.HasAudio:
                    {
                        streamsProperties.AudioSampleRate = audio.SampleRate;
                        streamsProperties.HasAudio = true;
                        break;
                    }
                }
                
                // Detection succeeds as soon as a second keyframe is seen, and the frame rate is
                // computed then.
                if (keyFrameCount > 1)
                {
                    streamsProperties.FrameRate = CalculateFrameRate(buffer);
                    return true;
                }
            }

            return false;
        }

        private static TimeSpan GetBufferDuration(List<IExportMessage> buffer)
        {
            // The span runs from the first video message to the last, and lastMessage is non-null
            // whenever firstMessage is.
            var firstMessage = buffer.FirstOrDefault(x => x is IExportVideoMessage);
            var lastMessage = buffer.LastOrDefault(x => x is IExportVideoMessage);
            // Audio buffered ahead of the first frame covers no video time yet.
            if (firstMessage == null)
                return TimeSpan.Zero;
            return TimeSpan.FromMilliseconds((lastMessage.Timestamp - firstMessage.Timestamp).TotalMilliseconds);
        }
        
        private static double CalculateFrameRate(List<IExportMessage> buffer)
        {
            // The frame rate comes from the spacing of the keyframes. If the first keyframe is at
            // index 0 and the last is at index 50, 2000 ms later, that gives 40 ms per frame,
            // which is 25 fps. It needs two keyframes at different indexes, which
            // GetStreamsProperties ensures before calling.
            var videoMessages = buffer.Where(x => x is IExportVideoMessage).ToList();
            var firstKeyFrame = videoMessages.First(x => x is IExportVideoMessage { IsKeyFrame: true });
            var lastKeyFrame = videoMessages.Last(x => x is IExportVideoMessage { IsKeyFrame: true });

            var firstKeyFrameIndex = videoMessages.IndexOf(firstKeyFrame);
            var lastKeyFrameIndex = videoMessages.IndexOf(lastKeyFrame);
            var keyFrameDiffCount = lastKeyFrameIndex - firstKeyFrameIndex;

            var timeInMs = (lastKeyFrame.Timestamp - firstKeyFrame.Timestamp).TotalMilliseconds;
            var avgFrameTimeInMs = timeInMs / keyFrameDiffCount;
            var frameRate = 1000 / avgFrameTimeInMs;

            return Math.Round(frameRate, 2);
        }

        private static bool GetFrameProperties(IExportVideoMessage videoMessage, 
            ref int frameWidth, 
            ref int frameHeight, 
            ref PixelFormat format)
        {
            // The keyframe is decoded with a fresh decoder to read its size and pixel format. If
            // the data is not a handle, or if decoding or fetching the frame fails, the method
            // returns false and the ref values stay unchanged.
            if (videoMessage.Data is not ExportMessageDataHandle dataHandle)
                return false;

            using var streamDecoder = new StreamDecoder2(videoMessage.CodecType, IntPtr.Zero);
        
            if (!streamDecoder.Decode(dataHandle.DangerousGetHandle(), dataHandle.Size))
                return false;
        
            using var hwFrame = new AVFrameHandle();
            if (!streamDecoder.GetData(hwFrame))
                return false;
        
            var (width, height) = StreamDecoderEx.GetCurrentFrameSize(hwFrame);
            format = StreamDecoderEx.GetCurrentFormat(hwFrame);
            frameWidth = width;
            frameHeight = height;

            return true;
        }
        
        public void Close()
        {
            // A writer that never reached the detection threshold still gets one attempt to open
            // from its buffer. If that fails too, nothing is written.
            if (!_context.IsOpen && _buffer.Count > 0)
                FinishedExport();

            if (!_context.IsOpen)
                return;

            CloseSubtitle();
            CloseAudio();
            
            _context.CloseExport();
        }

        private void CloseSubtitle()
        {
            if (_isMkvExport)
                _subtitlesWriter.Close(_lastVideoTimestamp, VideoExportTime);
        }
    
        private void CloseAudio()
        {
            // Queued audio is flushed without hole handling. The flush stops at the first packet
            // at or after the last frame, and that packet and any later ones are discarded.
            while (_audioMessagesQueue.TryDequeue(out var audioMessage))
            {
                if (audioMessage.Timestamp >= _lastVideoTimestamp)
                    break;

                var bytes = ExportHelper.DecodeAudio(_smartAudioDecoder, audioMessage);
                if (bytes != null)
                    PushAudioBytes(bytes);
            }
        }
        
        private void PushAudioBytes(byte[] audioData)
        {
            _context.PushAudio(audioData, AudioExportTime);
            AudioExportTime += GetAudioDuration(audioData.Length, _context.AudioSampleRate,
                _context.AudioBitDepth);
        }
        
        /// <summary>
        /// Zeroed bytes serve as silence.
        /// </summary>
        private byte[] GetEmptyAudio(TimeSpan duration) => 
            new byte[GetByteLength(duration, _context.AudioSampleRate, _context.AudioBitDepth)];

        /// <summary>
        /// For example, 16000 bytes at 8000 Hz and 16 bits last 16000 / (8000 × 2) = 1 s.
        /// </summary>
        private static TimeSpan GetAudioDuration(int byteLength, int sampleRate, int bitDepth)
        {
            var resolution = bitDepth / 8;
            var bytesPerSecond = sampleRate * resolution;
            return TimeSpan.FromSeconds((double)byteLength / bytesPerSecond);
        }

        private static int GetByteLength(TimeSpan duration, int sampleRate, int bitDepth)
        {
            var resolution = bitDepth / 8;
            var bytesPerSecond = sampleRate * resolution;
            var byteLength = (int)(duration.TotalSeconds * bytesPerSecond);
            // Clearing the lowest bit keeps the length even: 1601 becomes 1600, and 1600 stays as
            // it is.
            return byteLength ^ (byteLength & 1);
        }
        
        /// <summary>
        /// Only the context and decoder are released; this does not close the export.
        /// </summary>
        public void Dispose()
        {
            _context?.Dispose();
            _smartAudioDecoder?.Dispose();
        }
        
        /// <summary>
        /// The defaults stand in for any property that detection does not find.
        /// </summary>
        private sealed class StreamsProperties
        {
            public CodecType VideoCodecType { get; set; }
            public bool HasAudio { get; set; }
            public double FrameRate { get; set; } = 25;
            public int FrameWidth { get; set; } = 1920;
            public int FrameHeight { get; set; } = 1080;
            public PixelFormat FrameFormat { get; set; } = PixelFormat.FORMAT_UNKNOWN;
            public int AudioSampleRate { get; set; } = 8000;
        }

    }
}
