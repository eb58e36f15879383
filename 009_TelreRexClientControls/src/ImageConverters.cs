/*
 * Decodes image bytes into a frozen BitmapSource, optionally decoded at maxWidth pixels wide. When
 * the image declares a resolution other than 96 DPI, it is rebuilt at 96 DPI with the same pixels.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TelreRex.Client.Controls;

/// <summary>to image source</summary>
public static class ImageConverters
{
	public static BitmapSource ConvertToImage(byte[] array, int? maxWidth = default)
	{
		using (var memoryStream = new MemoryStream(array))
		{
			var bitmapImage = new BitmapImage();
			bitmapImage.BeginInit();
			if (maxWidth.HasValue)
			{
				bitmapImage.DecodePixelWidth = maxWidth.Value;
			}

			bitmapImage.StreamSource = memoryStream;
			bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
			// OnLoad reads every pixel during EndInit, so the stream can be disposed when the
			// using block ends.
			bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
			bitmapImage.EndInit();
			bitmapImage.Freeze();
			return ConvertBitmapTo96DPI(bitmapImage);
		}
	}
	private static BitmapSource ConvertBitmapTo96DPI(BitmapImage bitmapImage)
	{
		if (bitmapImage.DpiX == TargetDpi && bitmapImage.DpiY == TargetDpi)
		{
			return bitmapImage;
		}

		int width = bitmapImage.PixelWidth;
		int height = bitmapImage.PixelHeight;
		// Bytes per row, rounded up to whole bytes: e.g. width 101 at 24 bits gives (2424+7)/8 =
		// 303.
		int stride = (width * bitmapImage.Format.BitsPerPixel + 7) / 8;
		byte[] pixelData = new byte[stride * height];
		bitmapImage.CopyPixels(pixelData, stride, 0);
		return BitmapSource.Create(width, height, TargetDpi, TargetDpi, bitmapImage.Format, bitmapImage.Palette, pixelData, stride);
	}

	private const double TargetDpi = 96;

}
