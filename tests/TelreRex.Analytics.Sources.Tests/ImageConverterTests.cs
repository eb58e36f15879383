using System.Runtime.InteropServices;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.Tests;

/// <summary>
/// The converter of the configuration GUI's players: pictures whose width is no multiple of 16 go
/// through OpenCV, in the YUV 4:2:0 layouts, unless resized or inverted.
/// </summary>
public class ImageConverterTests
{
    private const int Width = 24, Height = 4, Luma = Width * Height;

    // Luma 16, 17 and so on, then U 100 and V 200 in each layout's order.
    private static readonly byte[] Y = Enumerable.Range(16, Luma).Select(x => (byte)x).ToArray();
    private static readonly byte[] I420 = Y.Concat(Enumerable.Repeat((byte)100, Luma / 4)).Concat(Enumerable.Repeat((byte)200, Luma / 4)).ToArray();
    private static readonly byte[] Nv12 = Y.Concat(Enumerable.Repeat(new byte[] { 100, 200 }, Luma / 4).SelectMany(x => x)).ToArray();
    private static readonly byte[] Nv21 = Y.Concat(Enumerable.Repeat(new byte[] { 200, 100 }, Luma / 4).SelectMany(x => x)).ToArray();

    private static RasterImage Image(RasterType type, byte[] bytes)
    {
        var image = RasterImage.Create(Width, Height, type);
        Marshal.Copy(bytes, 0, image.DataPtr, bytes.Length);
        return image;
    }

    internal static byte[] Bytes(RasterImage image)
    {
        var bytes = new byte[image.Data.Size];
        Marshal.Copy(image.DataPtr, bytes, 0, bytes.Length);
        return bytes;
    }

    [Fact]
    public void Semi_planar_and_planar_pictures_convert_with_their_planes_in_place()
    {
        var converter = new LibavImageConverter();
        using var nv12 = Image(RasterType.NV12, Nv12);
        using var nv21 = Image(RasterType.NV21, Nv21);
        using var i420 = Image(RasterType.YUV420, I420);

        using var fromNv12 = converter.Convert(nv12, Width, Height, RasterType.Gray8);
        using var fromNv21 = converter.Convert(nv21, Width, Height, RasterType.Gray8);
        using var toNv21 = converter.Convert(i420, Width, Height, RasterType.Nv21);
        Assert.Equal(I420, Bytes(fromNv12));
        Assert.Equal(I420, Bytes(fromNv21));
        Assert.Equal(Nv21, Bytes(toNv21));

        // V above U is reddish; both semi-planar orders give the same colours.
        using var bgr = converter.Convert(nv12, Width, Height, RasterType.Bgr24);
        using var bgrFromNv21 = converter.Convert(nv21, Width, Height, RasterType.Bgr24);
        Assert.Equal(Bytes(bgr), Bytes(bgrFromNv21));
        Assert.True(Bytes(bgr)[2] > Bytes(bgr)[0]);
        using var bgrToI420 = converter.Convert(bgr, Width, Height, RasterType.Gray8);
        using var bgrToNv21 = converter.Convert(bgr, Width, Height, RasterType.Nv21);
        using var i420ToNv21 = converter.Convert(bgrToI420, Width, Height, RasterType.Nv21);
        Assert.Equal(Bytes(i420ToNv21), Bytes(bgrToNv21));
    }

    [Fact]
    public void Pictures_of_any_width_take_the_size_and_inversion_asked()
    {
        var converter = new LibavImageConverter();
        using var nv12 = Image(RasterType.NV12, Nv12);

        using var half = converter.Convert(nv12, Width / 2, Height / 2, RasterType.Bgr24);
        using var inverted = converter.Convert(nv12, Width, Height, RasterType.Bgr24, true);

        Assert.Equal((Width / 2, Height / 2), (half.Width, half.Height));
        Assert.True(Bytes(half)[2] > Bytes(half)[0]);
        // Inverted chroma turns the reddish picture bluish.
        Assert.True(Bytes(inverted)[0] > Bytes(inverted)[2]);
    }
}
