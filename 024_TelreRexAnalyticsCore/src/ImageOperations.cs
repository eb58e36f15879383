/*
 * Extension helpers that prepare photos on ImageSharp images: clearing embedded profiles, applying
 * orientation, scaling down and cropping a square around a face. Every transform except
 * RemoveMetadata works on a clone and leaves its input untouched, so the caller owns and disposes
 * both images.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace TelreRex.Analytics.Core
{
    internal static class ImageOperations
    {
        public static void RemoveMetadata(this IImageInfo image)
        {
            // Dropping the EXIF profile also drops the orientation tag, so this step belongs after
            // AutoOrient.
            image.Metadata.ExifProfile = null;
            image.Metadata.IccProfile = null;

            // Resets the stored JPEG quality to the library default, so an encode without an
            // explicit quality does not inherit the source file's setting.
            image.Metadata
                 .GetFormatMetadata(JpegFormat.Instance)
                 .Quality = JpegFormat.Instance.CreateDefaultFormatMetadata().Quality;
        }

        public static Image<TPixel> AutoOrient<TPixel>(this Image<TPixel> image)
            where TPixel : unmanaged, IPixel<TPixel>
        {
            return image.Clone(x => x.AutoOrient());
        }

        public static Image<TPixel> Resize<TPixel>(this Image<TPixel> input, int maxDim)
            where TPixel : unmanaged, IPixel<TPixel>
        {
            ResizeOptions resizeOptions;
            var outputSize = new Size(maxDim, maxDim);
            // Max mode keeps the aspect ratio and fits the image inside a maxDim square: 1200×800
            // with 320 gives 320×213.
            resizeOptions = new ResizeOptions
            {
                Mode = ResizeMode.Max,
                Sampler = KnownResamplers.Lanczos3,
                Size = outputSize
            };
            return input.Clone(ctx => ctx.Resize(resizeOptions));
        }

        public static Image<TPixel> SquareCropEyes<TPixel>(this Image<TPixel> input, Rectangle faceLocation, float factor = 1.5f)
            where TPixel : unmanaged, IPixel<TPixel>
        {
            Rectangle squareCropRectangle = ImageHelper.SquareCrop(input, faceLocation, factor);
            return input.Clone(ctx => ctx.Crop(squareCropRectangle));
        }
    }
}
