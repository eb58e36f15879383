/*
 * Plays a folder of still pictures as a video source. The constructor reads an optional config.dat
 * for the frame rate, lists the pictures in ordinal name order and starts a background task that
 * decodes them one by one into a bounded channel. QueryFrame takes frames from that channel
 * without waiting for one and attaches a JPEG copy of each. FrameID belongs to the decoder, while
 * _lastReadFrameId and Timestamp follow the frame last handed out. Seeking cancels the decoder,
 * empties the channel and restarts decoding from a new FrameID, and timestamps are offsets from
 * DateTime.MinValue of frame index times 1000 / FPS milliseconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using OpenCvSharp;
using RasterImage = TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

[UriVideoSource("images")]
[UsedImplicitly]
public class ImagesSource : VideoSourceBase, IFileSource
{
    /// <summary>
    /// Matched against the lower-cased file name, so "A.PNG" is accepted; other files in the folder
    /// are ignored.
    /// </summary>
    public static IReadOnlyList<string> SupportedExtensions { get; } = [".bmp", ".jpg", ".jpeg", ".png", ".gif"];
    
    private bool _isDisposed;
    private IReadOnlyList<string> _images;
    
    public event Action<IFileSource> StreamEnded;
    
    public string DirectoryPath { get; }
    /// <summary>
    /// With an empty folder FrameCount is 0, so the initial -1 already counts as ended.
    /// </summary>
    public bool IsEnded => _lastReadFrameId >= FrameCount - 1;
    public DateTime Start => DateTime.MinValue;
    /// <summary>
    /// Span from the first to the last frame: 101 pictures at 40 FPS give 100 / 40 = 2.5 seconds.
    /// </summary>
    public TimeSpan Duration => FPS > 0 && FrameCount > 0
        ? TimeSpan.FromSeconds((FrameCount - 1) / FPS) 
        : TimeSpan.Zero;
    
    public int FrameCount { get; private set; }
    public int FrameID { get; private set; }
    public long Timestamp { get; private set; }
    public int FrameWidth { get; private set; }
    public int FrameHeight { get; private set; }
    
    public double FPS { get; private set; } = 40;
    
    /// <summary>
    /// Holds at most 30 decoded frames, and with Wait the decoder's write blocks when it is full,
    /// so decoding stays only that far ahead of QueryFrame.
    /// </summary>
    private readonly System.Threading.Channels.Channel<VideoFrame> _queueVideoFrame = System.Threading.Channels.Channel.CreateBounded<VideoFrame>(new BoundedChannelOptions(30)
    {
        SingleReader = false,
        SingleWriter = true,
        FullMode = BoundedChannelFullMode.Wait
    });
    
    private ChannelReader<VideoFrame> ChannelReader => _queueVideoFrame.Reader;
    private ChannelWriter<VideoFrame> ChannelWriter => _queueVideoFrame.Writer;

    private CancellationTokenSource _closeCancellationToken = new();
    private Task _decodeTask = Task.CompletedTask;
    private int _lastReadFrameId = -1;
    
    
    /// <summary>
    /// FPS must be loaded before decoding starts because ReadFramesAsync computes timestamps from
    /// it, and FrameID starts at -1 so the first picture read is index 0.
    /// </summary>
    public ImagesSource([NotNull] SourceSection sourceConfiguration) : base(sourceConfiguration.Uri, sourceConfiguration.Uri)
    {
        var uri = new Uri(sourceConfiguration.Uri);
        
        if(uri == null) throw new ArgumentNullException(nameof(uri));
        DirectoryPath = uri.LocalPath;
        LoadConfig();
        LoadImages(DirectoryPath);
        IsOpen = true;
        FrameID = -1;
        StartDecode();
    }
    
    private async Task ReadFramesAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            if (FrameID >= FrameCount - 1)
            {
                break;
            }
            
            // FrameID is advanced before use, so from -1 the first frame is picture 0; at 40 FPS
            // picture 3 gets round(3 * 1000 / 40) = 75 ms.
            var img = _images[++FrameID];
            var internalTimeStamp = (long)Math.Round(FrameID * 1000 / FPS);
            
            DecodingTime.Start();
            var frame = CreateVideoFrame(internalTimeStamp, img);
            DecodingTime.Stop();
            
            try
            {
                // Blocks while the channel is full; a cancellation from StopDecode lands in the
                // empty catch and the loop condition then ends the task.
                await ChannelWriter.WriteAsync(frame, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
    
    private void LoadConfig()
    {
        // Kept when config.dat is absent or unreadable, since FileNotFoundException and other
        // IOException cases are swallowed.
        var config = new[]{ "fps:40" };
        try
        {
            var configFile = Path.Combine(DirectoryPath, "config.dat");
            config = File.ReadAllLines(configFile);
        }
        catch (FileNotFoundException){}
        catch (IOException){}
        
        // Each line is key:value; lines without a colon and keys other than fps are skipped, and a
        // later fps line overrides an earlier one. "fps: 25" sets FPS to 25, while a non-integer
        // value makes Convert.ToInt32 throw out of the constructor.
        foreach (var setting in config)
        {
            var section = setting.Split(':');
            if (section.Length < 2)
                continue;
            var key = section[0].Trim();
            var value = section[1].Trim();
            switch (key)
            {
                case "fps":
                    break;
                default:
                    continue;
            }
            FPS = Convert.ToInt32(value);
        }
    }
    
    private void LoadImages(string path)
    {
        _images = GetImagesInFolder(path);
        FrameCount = _images.Count;
        FrameID = -1;
        Statistics.CountReconnect++;
    }
    
    private IReadOnlyList<string> GetImagesInFolder(string path)
    {
        // Lists only the top folder; ordinal sorting puts "img10.png" before "img2.png", and
        // frames follow that order.
        return Directory.GetFiles(path)
            .Where(file => SupportedExtensions.Any(file.ToLower().EndsWith))
            .Where(AcceptedFile)
            .Order(StringComparer.Ordinal)
            .ToList();
    }

    protected virtual bool AcceptedFile(string file) => true;

    protected VideoFrame CreateVideoFrameCore(long frameTimeStamp, RasterImage.RasterImage raster, RasterImage.RasterImage depth = null)
    {
        var frame = new VideoFrame(raster, depth);
        // Reads the shared FrameID, so the frame gets the index the decoder has just advanced to.
        frame.ID = FrameID;
        frame.Timestamp = DateTime.MinValue + TimeSpan.FromMilliseconds(frameTimeStamp);
        return frame;
    }

    public override VideoFrame QueryFrame()
    {
        // StreamEnded fires on every call made after the end, not only once.
        if (IsEnded)
        {
            StreamEnded?.Invoke(this);
            return null;
        }

        UpdateStatistics();
        UpdateSourceFps();

        // Null here means no frame is decoded yet, not end of stream; callers use IsEnded for
        // that, and the short delay keeps a polling loop from spinning.
        if (!ChannelReader.TryRead(out var frame))
        {
            // A picture that could not be read ends the decoding: its error reaches the reader.
            if (_decodeTask.IsFaulted) _decodeTask.GetAwaiter().GetResult();
            Task.Delay(TimeSpan.FromMilliseconds(15)).Wait();
            return null;
        }

        FrameWidth = frame.Raster.Width;
        FrameHeight = frame.Raster.Height;
        _lastReadFrameId = frame.ID;
        UpdateTimeStamp();
        
        // Each frame also carries its picture as a Bgr24 JPEG, marked as a key frame whose key
        // index is its own ID.
        var formatConverter = new LibavImageConverter();
        frame.SourceImage = new CompressedData
        {
            Data = formatConverter.Convert(frame.Raster, frame.Raster.Width, frame.Raster.Height, RasterImage.RasterType.Bgr24, false).ToJpeg(),
            ImageCodecType = Core.ImageCodecType.Jpeg,
            IsInvertedColors = false,
            IsKeyFrame = true,
            IsSubstream = false,
            KeyFrameIdx = frame.ID,
            Timestamp = frame.Timestamp
        };
        return frame;
    }

    protected virtual VideoFrame CreateVideoFrame(long frameTimeStamp, string filename)
    {
        var raster = ReadImage(filename, RasterImage.RasterType.Gray8);
        return CreateVideoFrameCore(frameTimeStamp, raster);
    }

    private void UpdateTimeStamp()
    {
        // The frame last handed out: the decoder's FrameID runs up to the queue's length ahead.
        Timestamp = (long)Math.Round(_lastReadFrameId * 1000 / FPS);
    }

    protected static RasterImage.RasterImage ReadImage(string img, RasterImage.RasterType rasterType)
    {
        // Color mode gives a three-channel BGR matrix even for grey files; the matrix is freed
        // once the raster is made.
        using var imgMat = Cv2.ImRead(img, ImreadModes.Color);
        return imgMat.CreateRasterImageFromBGR24(rasterType);
    }

    private void StopDecode()
    {
        _closeCancellationToken.Cancel();
    }

    private void StartDecode()
    {
        _closeCancellationToken = new CancellationTokenSource();
        _decodeTask = Task.Run(() => ReadFramesAsync(_closeCancellationToken.Token));
    }

    private void SetTimePosition(long millisecond)
    {
        StopDecode();
        ClearFramesQueue();
        
        // Negative positions start at frame 0. At 40 FPS, 2530 ms gives s = 2 and 2 * 40 + 530 /
        // 25 = 101.2, so frame 101, then clamped to the last picture.
        var clampedPosition = millisecond < 0 ? 0 : (int)millisecond;
        
        long s = clampedPosition / 1000;
        int frameId = (int)Math.Round(s * FPS + (clampedPosition - s * 1000) / (1000 / FPS));
        frameId = frameId >= FrameCount - 1 ? FrameCount - 1 : frameId;
        
        // One before the target because ReadFramesAsync pre-increments FrameID; setting
        // _lastReadFrameId too keeps IsEnded and Timestamp off the old position.
        _lastReadFrameId = FrameID = frameId - 1;
        StartDecode();
    }
    
    public void ChangePosition(DateTime position)
    {
        SetTimePosition((long)(position - Start).TotalMilliseconds);
    }
    
    public bool TrySetPreviousFrame()
    {
        // One frame interval back from the frame last handed out: from 2500 ms at 40 FPS, 2475 ms
        // maps to frame 99.
        long ms = (long)Math.Round(Timestamp - (1000 / FPS));
        SetTimePosition(ms);
        return true;
    }

    private void ClearFramesQueue()
    {
        while (ChannelReader.TryRead(out var frame))
            frame.Dispose();
    }
    
    private void Close()
    {
        Logger?.LogInformation("ImagesSource closed");
        StopDecode();
        ClearFramesQueue();
        // Completing the writer after cancelling and draining lets channel readers see that no
        // more frames will come.
        ChannelWriter.Complete();
    }

    public override void Dispose()
    {
        if (_isDisposed)
            return;
        Close();
        _isDisposed = true;
    }

    public static RasterImage.RasterImage CreateVirtualSample(byte[] virtualData3D, RasterImage.RasterType rasterType)
    {
        using var mat = Cv2.ImDecode(virtualData3D, ImreadModes.Color);
        return mat.CreateRasterImageFromBGR24(rasterType);
    }

    /// <summary>
    /// ConfigGUI's (012) form, in the raster names of Types.RasterImage: a three-byte colour sample
    /// in the order that the name gives.
    /// </summary>
    public static RasterImage.RasterImage CreateVirtualSample(byte[] virtualData3D, global::TelreRex.Analytics.Core.Types.RasterImage.RasterType rasterType)
    {
        // ImDecode in Color mode yields BGR order; RGB24 swaps the first and third channels in
        // place before the same Bgr24 conversion used for BGR24, and any other type throws.
        using var mat = Cv2.ImDecode(virtualData3D, ImreadModes.Color);
        if (rasterType == global::TelreRex.Analytics.Core.Types.RasterImage.RasterType.RGB24)
            Cv2.CvtColor(mat, mat, ColorConversionCodes.BGR2RGB);
        else if (rasterType != global::TelreRex.Analytics.Core.Types.RasterImage.RasterType.BGR24)
            throw new ArgumentOutOfRangeException(nameof(rasterType), rasterType, null);
        return mat.CreateRasterImageFromBGR24(RasterImage.RasterType.Bgr24);
    }
}
