using System.IO.Compression;
using System.Runtime.InteropServices;
using TelreRex.Codec.Interop;
using TelreRex.Codec.Utils;
using Xunit;

namespace TelreRex.Codec.Tests;

public class DecodingTests
{
    private readonly string _folder = Media.NewFolder();

    private static DecodedFrame CreatePicture(int width, int height, PixelFormat format)
    {
        var bytesPerPixel = format == PixelFormat.BGRA ? 4 : 3;
        return new DecodedFrame
        {
            Width = width,
            Height = height,
            PixelFormat = format,
            Stride0 = width * bytesPerPixel,
            Data0 = Marshal.AllocHGlobal(width * height * bytesPerPixel)
        };
    }

    private static byte[] Pixel(DecodedFrame picture, int x, int y)
    {
        var bytesPerPixel = picture.Stride0 / picture.Width;
        var pixel = new byte[3];
        Marshal.Copy(picture.Data0 + y * picture.Stride0 + x * bytesPerPixel, pixel, 0, 3);
        return pixel;
    }

    private static void AssertColor(byte[] expected, byte[] pixel)
    {
        for (var i = 0; i < 3; i++)
            Assert.InRange(pixel[i], expected[i] - 12, expected[i] + 12);
    }

    [Fact]
    public void H264KeyFrameDecodesToBgraPicture()
    {
        var units = Media.RedH264(_folder, 0.2);
        using var decoder = new StreamDecoder2(CodecType.H264, IntPtr.Zero);
        Assert.True(decoder.Decode(new[] { units[0] }));
        using var frame = new AVFrameHandle();
        Assert.True(decoder.GetData(frame));

        Assert.True(frame.GrabSource((w, h, f) => CreatePicture(w, h, PixelFormat.BGRA), GrabOptions.Default, out var picture));
        Assert.Equal((160, 120), (picture.Width, picture.Height));
        AssertColor(new byte[] { 0, 0, 255 }, Pixel(picture, 80, 60));
        Marshal.FreeHGlobal(picture.Data0);
    }

    /// <summary>
    /// Each full-range layout goes through its own conversion, scaled down or up to the size the
    /// caller asks for, up to the right edge.
    /// </summary>
    [Theory]
    [InlineData("yuvj420p")]
    [InlineData("yuvj422p")]
    [InlineData("yuvj444p")]
    public void JpegLayoutsConvertToScaledBgra(string layout)
    {
        var jpeg = Media.Make($"-f lavfi -i color=c=blue:size=160x120 -vf drawbox=x=120:w=40:h=120:color=red:t=fill " +
                              $"-frames:v 1 -pix_fmt {layout} -c:v mjpeg", Path.Combine(_folder, layout + ".jpg"));
        using var decoder = new StreamDecoder2(CodecType.MJPEG, IntPtr.Zero);
        Assert.True(decoder.Decode(new[] { jpeg }));
        using var frame = new AVFrameHandle();
        Assert.True(decoder.GetData(frame));

        foreach (var (width, height) in new[] { (80, 60), (320, 240) })
        {
            Assert.True(frame.GrabSource((w, h, f) => CreatePicture(width, height, PixelFormat.BGRA), GrabOptions.None, out var picture));
            Assert.Equal((width, height), (picture.Width, picture.Height));
            AssertColor(new byte[] { 255, 0, 0 }, Pixel(picture, width / 2, height / 2));
            AssertColor(new byte[] { 0, 0, 255 }, Pixel(picture, width - 1, height / 2));
            Marshal.FreeHGlobal(picture.Data0);
        }
    }

    [Fact]
    public void StreamDecoderGrabsThroughFormatConverterWithInvertedChroma()
    {
        var jpeg = Media.Make("-f lavfi -i color=c=red:size=160x120 -frames:v 1 -pix_fmt yuvj420p -c:v mjpeg",
            Path.Combine(_folder, "red.jpg"));
        using var decoder = new StreamDecoder(CodecType.MJPEG, IntPtr.Zero);
        Assert.True(decoder.Decode(jpeg, 0, jpeg.Length));
        Assert.Equal(160, decoder.GetSize().Width);

        var plain = decoder.GrabSource((w, h, f) => CreatePicture(w, h, PixelFormat.BGR24));
        AssertColor(new byte[] { 0, 0, 255 }, Pixel(plain, 10, 10));
        var inverted = decoder.GrabSource((w, h, f) => CreatePicture(w, h, PixelFormat.BGR24), GrabOptions.InvertedColors);
        var pixel = Pixel(inverted, 10, 10);
        Assert.True(pixel[0] > 100 && pixel[2] < 30, $"BGR {pixel[0]},{pixel[1]},{pixel[2]}");
        Marshal.FreeHGlobal(plain.Data0);
        Marshal.FreeHGlobal(inverted.Data0);
    }

    [Fact]
    public unsafe void CorruptPacketReportsTheDecodersErrorCode()
    {
        var garbage = Enumerable.Range(0, 200).Select(i => (byte)(i * 37 + 11)).ToArray();
        garbage[0] = garbage[1] = garbage[2] = 0;
        garbage[3] = 1;
        garbage[4] = 0x65;
        using var decoder = new StreamDecoder(CodecType.H264, IntPtr.Zero);

        Assert.False(decoder.Decode(garbage, 0, garbage.Length));
        fixed (byte* data = garbage)
        {
            Assert.Equal(DecoderContextHandle.InvalidData,
                NativeMethods.Push(decoder.Context.DangerousGetHandle(), (IntPtr)data, garbage.Length));
        }
    }

    [Fact]
    public unsafe void DepthFrameDecodesToColourCodedPicture()
    {
        const int width = 8, height = 4;
        var samples = new byte[width * height * 2];
        for (var i = 0; i < samples.Length; i += 2)
            BitConverter.TryWriteBytes(samples.AsSpan(i), (ushort)1500);
        using var compressed = new MemoryStream();
        using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            zlib.Write(samples);
        var message = DepthFrameData.InternalUuid
            .Concat(BitConverter.GetBytes(7)).Concat(BitConverter.GetBytes(width)).Concat(BitConverter.GetBytes(height))
            .Concat(compressed.ToArray()).ToArray();

        using var decoder = new StreamDepthDecoder(CodecType.DepthH1265);
        Assert.True(decoder.Decode(message, 0, message.Length));
        var picture = decoder.GetCurrentFrame();
        Assert.Equal((width, height, PixelFormat.BGR24), (picture.Width, picture.Height, picture.PixelFormat));
        Assert.Equal(new byte[] { 105, 150, 0 }, Pixel(picture, 3, 2));

        using var decoder2 = new StreamDepthDecoder2(CodecType.DepthH1265);
        using var frame = new AVFrameHandle();
        fixed (byte* data = message)
            Assert.True(decoder2.Decode((IntPtr)data, message.Length));
        Assert.True(decoder2.GetData(frame));
        Assert.Equal((width, height), frame.GetCurrentFrameSize());

        message[0] ^= 0xFF;
        Assert.False(decoder.Decode(message, 0, message.Length));
    }

    [Fact]
    public void PngEncoderWritesPicture()
    {
        const int width = 6, height = 5;
        var rgb = Enumerable.Repeat(new byte[] { 200, 10, 10 }, width * height).SelectMany(x => x).ToArray();
        using var encoder = new PngEncoder();
        encoder.Initialize(width, height, PixelFormat.Rgb24);
        var data = Marshal.AllocHGlobal(rgb.Length);
        Marshal.Copy(rgb, 0, data, rgb.Length);

        Assert.True(encoder.Push(data, rgb.Length));
        encoder.Pop(out var packet);
        var png = new byte[packet.size];
        Marshal.Copy(packet.data, png, 0, png.Length);
        Marshal.FreeHGlobal(data);

        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
        var file = Path.Combine(_folder, "picture.png");
        File.WriteAllBytes(file, png);
        Assert.Equal(["height=5", "width=6"], Media.Probe(file, "stream=width,height"));
    }
}
