/*
 * ImageSharp extension helpers for preparing face images. Every method except RemoveMetadata
 * returns a new clone and leaves its input image untouched. RemoveMetadata clears the EXIF, ICC
 * and XMP profiles in place.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace TelreRex.Analytics.Core.Services;

internal static class ImageOperations
{
    public static void RemoveMetadata(this SixLabors.ImageSharp.Metadata.ImageMetadata imageMetadata)
    {
        imageMetadata.ExifProfile = null;
        imageMetadata.IccProfile = null;
        imageMetadata.XmpProfile = null;
    }

    public static Image<TPixel> AutoOrient<TPixel>(this Image<TPixel> image)
        where TPixel : unmanaged, IPixel<TPixel>
    {
        return image.Clone(x => x.AutoOrient());
    }

    public static Image<TPixel> Resize<TPixel>(this Image<TPixel> input, int maxDim)
        where TPixel : unmanaged, IPixel<TPixel>
    {
        // With ResizeMode.Max the image fits inside a maxDim square while keeping its aspect
        // ratio. For example, 640x480 with maxDim 320 becomes 320x240.
        var size = new Size(maxDim, maxDim);
        return input.Clone(ctx =>
        {
            ctx.Resize(new ResizeOptions
            {
                Mode = ResizeMode.Max,
                Sampler = KnownResamplers.Lanczos3,
                Size = size
            });
        });
    }

    public static Image<TPixel> SquareCropEyes<TPixel>(this Image<TPixel> input, Rectangle faceLocation, float factor = 1.5f)
        where TPixel : unmanaged, IPixel<TPixel>
    {
        // The crop rectangle comes from ImageHelper.SquareCrop using the face rectangle and
        // factor, which defaults to 1.5.
        var squareCropRectangle = ImageHelper.SquareCrop(input, faceLocation, factor);
        return input.Clone(ctx => ctx.Crop(squareCropRectangle));
    }
}
