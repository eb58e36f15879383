using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Channels;
using TelreRex.Play.Decoding;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;

namespace TelreRex.Play.Tests;

/// <summary>
/// A clock that moves only when a test moves it.
/// </summary>
internal sealed class ManualClock : ICurrentTimeProvider
{
    public DateTime Now { get; set; } = new(2024, 5, 1, 12, 0, 0);
}

internal sealed class VideoMessage : IVideoMessage
{
    public DateTime Timestamp { get; init; }
    public IFrameData Data { get; init; }
    public bool IsKeyFrame { get; init; }
    public int KeyFrameIdx { get; init; }
    public bool IsInvertedColors => false;
    public ImageCodecType ImageCodecType { get; init; } = ImageCodecType.H264;
    public IntPtr DecoderParameters => IntPtr.Zero;
    public bool HasAlarm => false;
    public ChannelMessageType MessageType { get; init; } = ChannelMessageType.StreamData;
    public Crop Crop => null;
    public object Tag => null;
}

/// <summary>
/// Hands out the messages in order, then waits until cancelled, as a live channel does.
/// </summary>
internal sealed class FrameSource(IEnumerable<IVideoMessage> messages) : IRawFrameSource
{
    private readonly IEnumerator<IVideoMessage> _messages = messages.GetEnumerator();

    public async Task<IVideoMessage> GetNextFrameAsync(CancellationToken cancellationToken)
    {
        if (_messages.MoveNext())
            return _messages.Current;
        await Task.Delay(Timeout.Infinite, cancellationToken);
        throw new OperationCanceledException();
    }

    public bool IsFrameActual(IChannelMessage frame) => true;

    public FrameSourceStatistic Statistic { get; } = new();
}

/// <summary>
/// A BGRA picture in native memory; Image is a copy of its bytes.
/// </summary>
internal sealed class ImageHolder : IImageHolder<byte[]>
{
    public IntPtr Data { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public int Stride => Width * 4;

    public byte[] Image
    {
        get
        {
            var bytes = new byte[Stride * Height];
            Marshal.Copy(Data, bytes, 0, bytes.Length);
            return bytes;
        }
    }

    public void Ensure(int width, int height)
    {
        Dispose();
        (Width, Height) = (width, height);
        Data = Marshal.AllocHGlobal(Stride * height);
    }

    public void Dispose()
    {
        if (Data != IntPtr.Zero)
            Marshal.FreeHGlobal(Data);
        Data = IntPtr.Zero;
    }
}

/// <summary>
/// Hands each prepared frame straight to its target, as the WPF renderer does on its dispatcher.
/// </summary>
internal sealed class Renderer() : BaseFrameRenderer<byte[]>(new VideoStatisticAccumulator(), new ImageHolder())
{
    public override IImageHolder<byte[]> CreateHolder() => new ImageHolder();

    protected override Task RenderFrameOnTargetAsync(IImageHolder<byte[]> frameImage, IRenderTarget<byte[]> renderTarget,
        IDecodedFrame frameData, CancellationToken cancellationToken)
    {
        renderTarget.Update(new FrameRenderingData<byte[]>
        {
            Image = frameImage.Image,
            OriginalImageSize = frameData.OriginalFrameSize,
            FrameTimestamp = frameData.RawFrame.Timestamp,
            IsKeyFrame = frameData.RawFrame.IsKeyFrame,
        });
        return Task.CompletedTask;
    }
}

internal sealed class RenderTarget(Size desiredFrameSize) : IRenderTarget<byte[]>
{
    public Channel<FrameRenderingData<byte[]>> Rendered { get; } = Channel.CreateUnbounded<FrameRenderingData<byte[]>>();

    public Channel<DateTime> Checked { get; } = Channel.CreateUnbounded<DateTime>();

    public event EventHandler RenderParamsChanged;
    public bool OptimizePerformance => false;
    public bool IsUsingDeeperColor => false;
    public bool IsSubstreamDesired => false;
    public bool IsKeyFramesDesired => false;
    public FrameRateMode FrameRateMode => AllFramesMode.Mode;
    public Size DesiredFrameSize => desiredFrameSize;
    public RotationMode RotationMode => RotationMode.Rotate0;

    public void BeforeRender(Size frameSize)
    {
    }

    public void Update(FrameRenderingData<byte[]> data) => Rendered.Writer.TryWrite(data);

    public void CheckFrameIsActualFor(DateTime position) => Checked.Writer.TryWrite(position);
}
