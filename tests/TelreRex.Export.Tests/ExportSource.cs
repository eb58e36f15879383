using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading.Channels;
using TelreRex.Codec;
using TelreRex.Codec.Tests;

namespace TelreRex.Export.Tests;

/// <summary>
/// An archive source that has recorded its messages already: the channel is complete, or, as the
/// client's source leaves it at the end of recording, left open.
/// </summary>
internal sealed class ExportSource : IExportSource
{
    private readonly Channel<IExportMessage> _messages = Channel.CreateUnbounded<IExportMessage>();

    public ExportSource(IEnumerable<IExportMessage> messages, bool complete = true)
    {
        foreach (var message in messages)
            _messages.Writer.TryWrite(message);
        if (complete)
            _messages.Writer.Complete();
    }

    public string ServerName => "server";
    public string ChannelName => "Gate: 1";
    public event EventHandler EndOfRecording;
    public event EventHandler Disconnected;
    public ChannelReader<IExportMessage> VideoStream => _messages.Reader;

    public void EndRecording() => EndOfRecording?.Invoke(this, EventArgs.Empty);

    public void Dispose()
    {
    }

    public static readonly DateTime Start = new(2024, 5, 1, 10, 0, 0);

    public static IMessageData Data(byte[] bytes)
    {
        var data = new ExportMessageDataHandle(bytes.Length);
        Marshal.Copy(bytes, 0, data.DangerousGetHandle(), bytes.Length);
        return data;
    }

    /// <summary>
    /// A red H.264 clip at 25 fps from Start, frames numbered within their key frame's group.
    /// </summary>
    public static List<ExportVideoMessage> Video(double seconds)
    {
        var messages = new List<ExportVideoMessage>();
        var key = -1;
        var delta = 0;
        foreach (var unit in Media.RedH264(Media.NewFolder(), seconds))
        {
            var isKeyFrame = Media.IsKeyFrame(unit);
            (key, delta) = isKeyFrame ? (key + 1, 0) : (key, delta + 1);
            messages.Add(new ExportVideoMessage
            {
                Data = Data(unit),
                Timestamp = Start.AddMilliseconds(40 * messages.Count),
                CodecType = CodecType.H264,
                IsKeyFrame = isKeyFrame,
                KeyFrameIdx = key,
                DeltaFrameIndex = delta,
            });
        }

        return messages;
    }

    /// <summary>
    /// The depth frame paired with a video frame: a picture of one distance, four rows high,
    /// escaped as it travels in the stream.
    /// </summary>
    public static ExportVideoAnalyticsMessage Depth(ExportVideoMessage video, int width)
    {
        using var compressed = new MemoryStream();
        using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            zlib.Write(Enumerable.Repeat(new byte[] { 0xDC, 0x05 }, width * 4).SelectMany(x => x).ToArray());
        var raw = DepthFrameData.InternalUuid.Concat(BitConverter.GetBytes(7)).Concat(BitConverter.GetBytes(width))
            .Concat(BitConverter.GetBytes(4)).Concat(compressed.ToArray());
        var escaped = new List<byte>();
        var zeros = 0;
        foreach (var b in raw)
        {
            if (zeros == 2 && b <= 3)
            {
                escaped.Add(3);
                zeros = 0;
            }

            escaped.Add(b);
            zeros = b == 0 ? zeros + 1 : 0;
        }

        return new ExportVideoAnalyticsMessage
        {
            Data = Data(escaped.ToArray()),
            Timestamp = video.Timestamp,
            CodecType = CodecType.DepthH1265,
            KeyFrameIdx = video.KeyFrameIdx,
            DeltaFrameIndex = video.DeltaFrameIndex,
        };
    }
}
