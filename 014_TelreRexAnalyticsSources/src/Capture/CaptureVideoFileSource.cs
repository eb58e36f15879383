/*
 * Plays a local video file through an OpenCV VideoCapture and returns one VideoFrame per
 * QueryFrame call. The constructor reads the loop, starttime, debug and systemtime options from
 * the source URI, opens the file, works out FPS and duration, and may seek to the start time.
 * QueryFrame and SetTimePosition share SyncRoot and the FrameID counter. A seek sets FrameID one
 * below the target, and each produced frame raises it by one and recomputes the timestamp. At the
 * end of the file the source either rewinds, when looping, or raises StreamEnded once until the
 * next seek.
 */
using JetBrains.Annotations;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Capture;

[UriVideoSource("file")]
[UsedImplicitly]
public class CaptureVideoFileSource : VideoSourceBase, IFileSource
{
    public event Action<IFileSource>? StreamEnded;
    private readonly VideoCapture _capture;
    [Diagnostic]
    public bool IsEnded => FrameID >= FrameCount - 1;
    public int FrameWidth { get; private set; }
    public int FrameHeight { get; private set; }

    public long Timestamp { get; private set; }
    public TimeSpan Duration { get; }
    /// <summary>
    /// ChangePosition subtracts this value, so a requested DateTime is read as an offset from
    /// DateTime.MinValue.
    /// </summary>
    public DateTime Start => DateTime.MinValue;
    public double FPS { get; }
    public int FrameID { get; private set; }
    public int FrameCount { get; }

    /// <summary>
    /// One Mat is reused for every retrieved or placeholder frame, and each VideoFrame is built
    /// from its current contents.
    /// </summary>
    public Mat CurrentMat { get; private set; }
    public string FileName { get; }

    /// <summary>
    /// Guards the capture and frame counter in QueryFrame and SetTimePosition. QueryFrame calls
    /// SetTimePosition while holding it, which works because a C# lock is reentrant on the same
    /// thread.
    /// </summary>
    protected object SyncRoot { get; } = new();
    private long StartTimeMs { get; }
    private bool IsLoop { get; }
    /// <summary>
    /// True when the file reports 1000 or more frames per second; FPS is then replaced by 25.
    /// </summary>
    private bool _fps1000 { get; }
    private bool IsSystemTime { get; }
    /// <summary>
    /// Base time added to every frame timestamp: the current local time in systemtime mode,
    /// otherwise DateTime.MinValue. It is reset on each loop.
    /// </summary>
    private DateTime StartTime { get; set; }

    private int GoodFrames = 0;
    private int BadFrames = 0;
    /// <summary>
    /// Stops StreamEnded from firing more than once per pass; only SetTimePosition clears it.
    /// </summary>
    private bool _streamEndedRaised;

    public CaptureVideoFileSource([NotNull] SourceSection sourceConfiguration)
        : base(new Uri(sourceConfiguration.Uri).LocalPath, new Uri(sourceConfiguration.Uri).LocalPath)
    {
        var uri = new Uri(sourceConfiguration.Uri);
        if (uri == null) throw new ArgumentNullException(nameof(uri));
        var path = uri.LocalPath;
        // Runs before the try block, so a missing file throws FileNotFoundException instead of
        // being caught.
        ValidatePath(path);

        try
        {
            IsLoop = uri.ReadBool("loop");
            StartTimeMs = (long)uri.ReadTime("starttime").TotalMilliseconds;
            IsDebug = uri.ReadBool("debug");
            IsSystemTime = uri.ReadBool("systemtime");
            FileName = path;
            _capture = new(FileName, VideoCaptureAPIs.ANY);
            _capture.PosAviRatio = 0;

            IsOpen = true;
        }
        catch (Exception)
        {
            IsOpen = false;
            _capture?.Dispose();
            return;
        }
        // Starts one below zero so the first frame read gets ID 0 and timestamp 0.
        FrameID = -1;
        CurrentMat = new Mat();
        FPS = _capture.Fps;
        FrameCount = _capture.FrameCount;
        // Time of the last frame; e.g. 250 frames at 25 fps gives 249 / 25 = 9.96 s. A zero FPS
        // gives zero duration.
        Duration = FPS > 0 ? TimeSpan.FromSeconds((FrameCount - 1) / FPS) : TimeSpan.Zero;
        _fps1000 = FPS >= 1000;
        // At such rates frames are timed at 25 per second, and duration is set to FrameCount
        // milliseconds.
        if (_fps1000)
        {
            FPS = 25;
            Duration = TimeSpan.FromMilliseconds(FrameCount, 0);
        }
        if (StartTimeMs > 0)
            SetTimePosition(StartTimeMs);
        UpdateStartTime();
    }

    private void UpdateStartTime()
    {
        StartTime = IsSystemTime ? DateTime.Now : DateTime.MinValue;
    }

    /// <summary>
    /// Returns null when no frame was produced: at the end of the file, after a failed Retrieve, or
    /// when an exception came before a frame was built.
    /// </summary>
    public override VideoFrame? QueryFrame()
    {
        VideoFrame? frame = null;
        try
        {
            lock (SyncRoot)
            {
                UpdateStatistics();
                // Grab advances through the file; Retrieve then decodes that frame into the reused
                // CurrentMat.
                if (_capture.Grab())
                {
                    UpdateSourceFps();
                    if (_capture.Retrieve(CurrentMat, 0))
                    {
                        GoodFrames++;
                        FrameWidth = CurrentMat.Width;
                        FrameHeight = CurrentMat.Height;

                        FrameID++;
                        UpdateTimeStamp();
                        frame = CreateCurrentFrame(RasterType.YUV420P);
                    }
                }
                else
                {
                    // A failed grab before the end counts as a bad frame. The capture moves to the
                    // next index, and a black placeholder is emitted with that index and time, so
                    // frame numbering has no gaps.
                    if (!IsEnded)
                    {
                        BadFrames++;
                        FrameID++;

                        _capture.PosFrames = FrameID;
                        UpdateTimeStamp();
                        SetBadMat();
                        frame = CreateCurrentFrame(RasterType.YUV420P);
                    }
                    else
                    {
                        // At the end the counters are printed only if bad frames were seen, then
                        // reset for the next pass.
                        if(BadFrames>0)
                            Console.WriteLine($"Good Frames: {GoodFrames}\nBad Frames: {BadFrames}\n");
                        BadFrames = GoodFrames = 0;
                        if (IsLoop)
                        {
                            UpdateStartTime();
                            // Seeking to 0 sets FrameID to -1 and clears the end flag; this call
                            // still returns null.
                            SetTimePosition(0);
                        }
                        else
                        {
                            if (!_streamEndedRaised)
                                StreamEnded?.Invoke(this);
                            _streamEndedRaised = true;
                        }
                    }
                }
            }

            // Checked after the lock. Reading the last frame leaves PosFrames equal to FrameCount,
            // so a looping file rewinds and a non-looping one raises StreamEnded in the same call
            // that returned that frame. E.g. with 250 frames, IsEnded is already true after frame
            // 249.
            if (_capture.IsDisposed || _capture.PosFrames == _capture.FrameCount)
            {
                if (IsLoop)
                {
                    UpdateStartTime();
                    SetTimePosition(0);
                }
                else if (IsEnded && !_streamEndedRaised)
                {
                    _streamEndedRaised = true;
                    StreamEnded?.Invoke(this);
                }
            }

            // In debug mode the frame also carries a JPEG of CurrentMat, which is the placeholder
            // image when the frame was bad.
            if (IsDebug && frame != null)
            {
                frame.SourceImage = new CompressedData
                {
                    Data = ToCompressedJpeg(CurrentMat),
                    ImageCodecType = Core.ImageCodecType.Jpeg,
                    IsInvertedColors = false,
                    IsKeyFrame = true,
                    IsSubstream = false,
                    KeyFrameIdx = frame.ID,
                    Timestamp = frame.Timestamp,
                };
            }
        }
        catch (Exception)
        {
            Close();
        }

        return frame;
    }

    /// <summary>
    /// Resizes to the size ImageHelper computes for a 1000 by 1000 bound and encodes a JPEG at
    /// quality 70. The temporary Mat and raster image are disposed after encoding.
    /// </summary>
    private static byte[] ToCompressedJpeg(Mat mat)
    {
        const int imageWidth = 1000;
        const int quality = 70;
        var size = ImageHelper.CalculateImageSize(imageWidth, imageWidth, mat.Width, mat.Height);

        using var resizedMat = mat.Resize(new Size(size.Width, size.Height));
        using var rasterImage = FrameHelper.CreateRasterImageFromBGR24(resizedMat, RasterType.BGR24);
        return ImageHelper.ToJpeg(rasterImage, quality);
    }

    private void SetBadMat()
    {
        // Reuses CurrentMat when it holds data. Otherwise it allocates a 3-channel 8-bit image
        // sized from the last good frame, which is 0 by 0 before any good frame.
        if (CurrentMat == null || CurrentMat.Empty())
        {
            CurrentMat = new Mat(new Size(FrameWidth, FrameHeight), MatType.CV_8UC3);
        }
        CurrentMat.SetTo(new Scalar(0, 0, 0), null);
        // Drawn in red, because OpenCV scalars are in BGR order.
        Cv2.PutText(CurrentMat, "Bad frame", new Point(50, 100), HersheyFonts.HersheyComplex, 3, new Scalar(0, 0, 255), 2);

    }

    private void UpdateTimeStamp()
    {
        // Milliseconds from frame index and rate; e.g. frame 50 at 25 fps gives 2000, and frame 1
        // at 29.97 fps gives 33.37, rounded to 33.
        Timestamp = (long)Math.Round(FrameID * 1000 / FPS);
    }

    private VideoFrame CreateCurrentFrame(RasterType type)
    {
        return new VideoFrame(FrameHelper.CreateRasterImageFromBGR24(CurrentMat, type))
        {
            ID = FrameID,
            Timestamp = StartTime.Add(TimeSpan.FromMilliseconds(Timestamp))
        };
    }

    /// <summary>
    /// Turns a time into a frame index, clamps it to the last frame, and points the capture there.
    /// </summary>
    private void SetTimePosition(long millisecond)
    {
        lock (SyncRoot)
        {
            if (_capture is null)
                return;
            // Cleared here so the end of the file can raise StreamEnded again after any seek or
            // loop.
            _streamEndedRaised = false;

            var position = millisecond < 0 ? 0 : (int)millisecond;
            var sec = position / 1000;
            // Whole seconds times FPS, plus the leftover milliseconds divided by the frame length.
            // E.g. 2500 ms at 25 fps gives 50 + 500 / 40 = 62.5, which Math.Round turns into 62
            // (ties go to even).
            var frameId = (int)Math.Round(sec * FPS + (position - sec * 1000) / (1000 / FPS));

            try
            {
                frameId = frameId >= FrameCount - 1 ? FrameCount - 1 : frameId;
                // One below the target, because the next QueryFrame increments FrameID when it
                // reads that frame.
                FrameID = frameId - 1;
                _capture.PosFrames = frameId;
            }
            catch
            {
            }
        }
    }

    public void ChangePosition(DateTime position) => SetTimePosition(
        (long)(position - Start).TotalMilliseconds);

    public bool TrySetPreviousFrame()
    {
        // One frame length before the current timestamp; e.g. 2000 ms at 25 fps gives 1960 ms,
        // which is frame 49, so the next QueryFrame returns the frame before 50. On the first
        // frame the negative target clamps to 0.
        var millisecond = (long)Math.Round(Timestamp - 1000 / FPS);
        SetTimePosition(millisecond);
        return true;
    }

    private void Close()
    {
        CurrentMat?.Release();
        _capture?.Dispose();
    }

    private static string GetFullPath(string fileName)
    {
        // Turns forward slashes into backslashes and drops leading ones, e.g. "/videos/a.mp4"
        // becomes "videos\a.mp4", then requires that the file exists.
        var path = fileName.Replace("/", "\\").TrimStart('\\');
        ValidatePath(path);
        return path;
    }

    private static void ValidatePath(string path)
    {
        if (!File.Exists(path))
            throw new FileNotFoundException();
    }

    public override void Dispose() => Close();
}
