/*
 * Converts RasterImages to ImageSharp Bgr24 images and encodes images as JPEG or PNG. ToBitmap
 * builds a new image from the raster's bytes, so callers own and dispose each returned image; Crop
 * and the resizing overload change that new image in place.
 */
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace TelreRex.Analytics.Core
{
	public static class JpegConvert
	{
		public static Image<Bgr24> ToBitmap(this RasterImage image)
		{
			return Image.LoadPixelData<Bgr24>(image.ToByteArray(), image.Width, image.Height);
		}

		public static Image<Bgr24> ToBitmap(this RasterImage image, int width, int height)
		{
			var bitmap = ToBitmap(image);
			bitmap.Mutate(x => x.Resize(width, height));
			return bitmap;
		}

		public static Image<Bgr24> Crop(this RasterImage image, Rectangle cropRectangle)
		{
			var bitmap = ToBitmap(image);
			// A zero width or height means no crop and the full frame comes back; otherwise
			// ImageSharp requires the rectangle to lie inside the image.
			if (cropRectangle.Width == 0 || cropRectangle.Height == 0)
				return bitmap;

			bitmap.Mutate(x => x.Crop(cropRectangle));
			return bitmap;
		}

		public static byte[] ToJpegArray(this Image image)
		{
			using (var stream = new MemoryStream())
			{
				SaveJpeg(image, stream);
				return stream.ToArray();
			}
		}

		public static void SaveJpeg(this Image image, Stream stream)
		{
			image.SaveAsJpeg(stream);
		}

		public static void SaveJpeg(this Image image, Stream stream, int quality)
		{
			image.Save(stream, new JpegEncoder { Quality = quality });
		}

		public static byte[] ToPngArray(this Image image)
		{
			using (var stream = new MemoryStream())
			{
				SavePng(image, stream);
				return stream.ToArray();
			}
		}

		public static void SavePng(this Image image, Stream stream)
		{
			image.SaveAsPng(stream);
		}
	}
}
