/*
 * Plays a video file frame by frame through VideoFilePlayer, numbering frames from zero. Each
 * frame is stamped with its presentation time in milliseconds, offset from DateTime.MinValue. A
 * read failure is taken as the end of the stream and raises StreamEnded only while IsEnded is
 * false. Seeks by frame number, relative position or time all end in SetTimePosition, which moves
 * the player and sets FrameID to the frame expected next.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using TelreRex.Codec;

namespace TelreRex.Analytics.Sources;

[UriVideoSource("filecv")]
[UsedImplicitly]
public sealed class LibavFileSource : VideoSourceBase, IFileSource
{
    #region Attributes

    private readonly VideoFilePlayer _videoFilePlayer;

    public event Action<IFileSource>? StreamEnded;

    private readonly DateTime _initTime = DateTime.MinValue;

    [Diagnostic]
    public bool IsEnded { get; private set; } = false;

    #endregion


    #region Constructors

    public LibavFileSource(
        [NotNull] SourceSection sourceConfiguration) :
        base(new Uri(sourceConfiguration.Uri).LocalPath,
            new Uri(sourceConfiguration.Uri).LocalPath)
    {
        var uri = new Uri(sourceConfiguration.Uri);
        if (uri is null) throw new ArgumentNullException(nameof(uri));

        try
        {
            _videoFilePlayer = new VideoFilePlayer(uri.LocalPath);
            IsOpen = true;
        }
        catch (Exception)
        {
            // On open failure _videoFilePlayer stays null: a query finds the stream ended, a seek throws.
            IsOpen = false;
            return;
        }

        FPS = _videoFilePlayer.GetFps();
        FrameCount = (int)_videoFilePlayer.GetFrameCount();
    }

    #endregion


    #region Implementation of IFileCaptureSource

    public int FrameWidth { get; private set; }

    public int FrameHeight { get; private set; }

    public long Timestamp { get; private set; }

    public DateTime Start => DateTime.MinValue;

    public TimeSpan Duration => TimeSpan.FromSeconds(FrameCount / FPS);

    public double FPS { get; }

    public int FrameID { get; private set; }

    public int FrameCount { get; }
    #endregion

    #region Implementation of VideoSourceBase

    public override VideoFrame? QueryFrame()
    {
        long ptsTs, prcPtsTs;
        try
        {
            // Any exception here raises StreamEnded only the first time; IsEnded is cleared by the
            // next seek.
            _videoFilePlayer.ProcessNextFrame(out ptsTs, out prcPtsTs);
        }
        catch (Exception)
        {
            if (!IsEnded)
            {
                StreamEnded?.Invoke(this);
                IsEnded = true;
            }

            return null;
        }
        
        RasterImage? image = null;
        // The callback allocates an image in the decoder's pixel format at the decoded size, and
        // that image becomes the frame.
        var frame = StreamDecoderEx.GrabSource(
            _videoFilePlayer,
            delegate(int width, int height, PixelFormat format)
            {
                image = RasterImage.Create(width, height, format.GetPixelFormat());

                return FrameHelper.ToDecodedFrame(image);
            });

        FrameWidth = image!.Width;
        FrameHeight = image.Height;
        Timestamp = ptsTs;

        var result = new VideoFrame(image, null)
        {
            ID = FrameID,
            Timestamp = _initTime.AddTicks(Timestamp * TimeSpan.TicksPerMillisecond)
        };

        // FrameID counts up after each frame; reaching the player's frame count raises StreamEnded
        // without setting IsEnded.
        if (++FrameID == _videoFilePlayer.GetFrameCount()) StreamEnded?.Invoke(this);

        return result;
    }
    
    #endregion

    #region IFileSource  Member

    /// <summary>
    /// The position is taken as an offset from Start, which is DateTime.MinValue, so MinValue plus
    /// 4 s seeks to 4000 ms.
    /// </summary>
    public void ChangePosition(DateTime position) => SetTimePosition(
        (long)(position - Start).TotalMilliseconds);

    private bool SetPosition(int frameID)
    {
        // Frame 100 of 250 at 25 fps gives 0.4, then 10000 ms times 0.4 gives 4000 ms, and
        // SetTimePosition sets FrameID back to 100.
        var position = frameID / (double)FrameCount;
        
        return SetRelativePosition(position);
    }
    
    private bool SetRelativePosition(double position)
    {
        var time = 1000d / FPS * FrameCount;
        var millisecond = time * position;

        return SetTimePosition((long)millisecond);
    }

    private bool SetTimePosition(long millisecond)
    {
        IsEnded = false;
        var second =  millisecond / 1000d;
        
        // A seek exactly to the end is pulled back by one frame, 1/FPS seconds.
        if (Math.Abs(second - Duration.TotalSeconds) < double.Epsilon) second -= 1d / FPS;
        // FrameID becomes the frame expected at that time: 4 s at 25 fps gives 100.
        FrameID = (int)Math.Round(second * FPS);

        return _videoFilePlayer.Seek(second);
    }

    public bool TrySetPreviousFrame()
    {
        // FrameID is already one past the last returned frame, so minus 2 targets the frame before
        // it: after frame 9, with FrameID at 10, this seeks to 8. The result is clamped to the
        // last frame.
        int desideredFrame = Math.Min(FrameID - 2, FrameCount - 1);
        // Before the start, this seeks to frame 0 and reports the end; the method returns true
        // either way.
        if (desideredFrame < 0)
        {
            SetPosition(0);

            StreamEnded?.Invoke(this);

            IsEnded = true;

            return true;
        }

        SetPosition(desideredFrame);

        return true;
    }

    #endregion
    
    private void Close()
    {
        _videoFilePlayer?.Dispose();
    }
    public override void Dispose() => Close();
}
