/*
 * Decodes a compressed image with an alpha channel into a BGR24 raster and a separate alpha mask.
 * It returns null for images without exactly four channels or when any exception occurs.
 */
using System;
using TelreRex.Analytics.Core.Services;
using OpenCvSharp;

namespace TelreRex.Analytics.Core
{
	public class OverlayDecoder : IOverlayDecoder
	{
		public OverlayDecodedData Decode(CompressedImage compressedImage)
		{
			try
			{
				// Unchanged keeps the alpha channel, which default decoding would drop.
				using (var image = Cv2.ImDecode(compressedImage.Data, ImreadModes.Unchanged))
				{
					Mat[] channels;
					Cv2.Split(image, out channels);
					// Grayscale or three-channel images yield null after their split planes are
					// released.
					if (channels.Length != 4)
					{
						foreach (var channel in channels)
							channel.Dispose();
						return null;
					}

					var blue = channels[0];
					var green = channels[1];
					var red = channels[2];
					var alphaMatrix = channels[3];

					var bgr = new Mat(new Size(image.Width, image.Height), MatType.CV_8UC3);
					try
					{
						// OpenCV splits channels in BGRA order, so merging the first three gives a
						// BGR image to copy out.
						Cv2.Merge(new[] {blue, green, red}, bgr);

						var bitmap = RasterImage.CreateBgr24(image.Width, image.Height);
						bitmap.Data.CopyFrom(bgr.Data);

						// The mask is sized at one byte per pixel, e.g. 12 bytes for a 4x3 image.
						var alpha = new UnmanagedArray(image.Width * image.Height);
						alpha.CopyFrom(alphaMatrix.Data);

						foreach (var channel in channels)
							channel.Dispose();

						return new OverlayDecodedData(bitmap, alpha);
					}
					finally
					{
						bgr?.Dispose();
					}
				}
			}
			catch (Exception)
			{
				// Corrupt data or any other failure is reported as null rather than thrown.
				return null;
			}
		}
	}
}
