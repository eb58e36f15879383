/*
 * Geometry, encoding and drawing helpers for frames. Relative rectangles live in the 0..1 unit
 * frame: Inflate grows them inside it, ToImageRectangle and ConvertToAbsolute turn them into
 * pixels, and SquareCrop makes a pixel rectangle square and keeps it inside the image. Encoding
 * goes through JpegConvert and disposes the intermediate ImageSharp image, while drawing wraps the
 * raster's own memory in an OpenCV Mat and paints in place.
 */
using System;
using System.Runtime.CompilerServices;
using OpenCvSharp;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using DrawingPoint = System.Drawing.Point;
using DrawingPointF = System.Drawing.PointF;
using DrawingRectangle = System.Drawing.Rectangle;
using DrawingRectangleF = System.Drawing.RectangleF;
using DrawingSize = System.Drawing.Size;
using DrawingSizeF = System.Drawing.SizeF;
using ImageRectangle = SixLabors.ImageSharp.Rectangle;

namespace TelreRex.Analytics.Core
{
	public static class ImageHelper
	{
		private const float FrameMin = 0f;
		private const float FrameMax = 1f;

		/// <summary>
		/// Scales width and height by factor about the centre, caps them at 1, then clamps the
		/// corner so the box stays in the frame. Example: (0.75, 0.4, 0.2, 0.2) × 2 gives size 0.4,
		/// x = 0.65 clamped to 1 − 0.4 = 0.6, y = 0.3.
		/// </summary>
		public static DrawingRectangleF Inflate(this DrawingRectangleF src, float factor)
		{
			var inflatedWidth = src.Width * factor;
			var inflatedHeight = src.Height * factor;
			var width = Fit(inflatedWidth, FrameMin, FrameMax);
			var height = Fit(inflatedHeight, FrameMin, FrameMax);
			var maxX = FrameMax - width;
			var maxY = FrameMax - height;
			var shiftX = (width - src.Width) / 2f;
			var shiftY = (height - src.Height) / 2f;
			var x = src.X - shiftX;
			var y = src.Y - shiftY;
			var fittedX = Fit(x, FrameMin, maxX);
			var fittedY = Fit(y, FrameMin, maxY);
			return new DrawingRectangleF(fittedX, fittedY, width, height);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static float Fit(float value, float min = FrameMin, float max = FrameMax)
		{
			return Math.Max(min, Math.Min(value, max));
		}

		private static ImageRectangle SquareCrop(this RasterImage image, DrawingRectangleF cropRectangle, float scaleFactor = 3f)
		{
			var bounds = new DrawingSize(image.Width, image.Height);
			var rectangle = ToImageRectangle(bounds, cropRectangle);
			return SquareCrop(bounds, rectangle, scaleFactor);
		}

		/// <summary>
		/// Side is the larger edge times scaleFactor, truncated and capped by both image
		/// dimensions; the box shifts by half the growth, then is pushed back inside. Example:
		/// bounds 640×480, src (600, 200, 40, 20), factor 3: side 120, corner (560, 150), Right
		/// 680, so X drops by 40 to 520.
		/// </summary>
		public static ImageRectangle SquareCrop(DrawingSize bounds, ImageRectangle src, float scaleFactor)
		{
			var side = (int)(Math.Max(src.Width, src.Height) * scaleFactor);
			side = Math.Min(side, bounds.Width);
			side = Math.Min(side, bounds.Height);
			var shiftX = Math.Abs(side - src.Width) / 2;
			var shiftY = Math.Abs(side - src.Height) / 2;
			src.X -= shiftX;
			src.Y -= shiftY;
			src.Width = side;
			src.Height = side;

			if (src.Left < 0)
				src.X -= src.Left;
			if (src.Top < 0)
				src.Y -= src.Top;
			if (src.Right >= bounds.Width)
				src.X -= src.Right - bounds.Width;
			if (src.Bottom >= bounds.Height)
				src.Y -= src.Bottom - bounds.Height;

			return src;
		}

		/// <summary>
		/// Each of X, Y, width and height is scaled and truncated separately, so the pixel box can
		/// lose up to a pixel per value.
		/// </summary>
		public static ImageRectangle ToImageRectangle(DrawingSize bounds, DrawingRectangleF cropRectangle)
		{
			return new ImageRectangle(
				(int)(cropRectangle.X * bounds.Width),
				(int)(cropRectangle.Y * bounds.Height),
				(int)(cropRectangle.Width * bounds.Width),
				(int)(cropRectangle.Height * bounds.Height));
		}

		/// <summary>
		/// Returns the largest square the image holds, centred on src's centre and slid back
		/// inside; e.g. 1920×1080 with centre x 1800 gives left 1260, clamped to 840.
		/// </summary>
		public static ImageRectangle SquareSideCrop(this Image image, ImageRectangle src)
		{
			var side = Math.Min(image.Width, image.Height);
			var center = src.Location + src.Size / 2;
			var left = center.X - side / 2;
			var top = center.Y - side / 2;
			var x = Math.Max(0, Math.Min(left, image.Width - side));
			var y = Math.Max(0, Math.Min(top, image.Height - side));
			return new ImageRectangle(x, y, side, side);
		}

		public static ImageRectangle SquareCrop(this Image image, ImageRectangle src, float scaleFactor = 3f)
		{
			return SquareCrop(new DrawingSize(image.Width, image.Height), src, scaleFactor);
		}

		/// <summary>
		/// The rectangle is squared and enlarged by scaleFactor before cropping; the cropped image
		/// is disposed once encoded.
		/// </summary>
		public static byte[] SquareCropToJpeg(this RasterImage image, DrawingRectangleF cropRectangle, float scaleFactor = 3f)
		{
			var rectangle = SquareCrop(image, cropRectangle, scaleFactor);
			using (var cropped = JpegConvert.Crop(image, rectangle))
				return JpegConvert.ToJpegArray(cropped);
		}

		public static byte[] ToJpeg(this RasterImage image)
		{
			using (var bitmap = JpegConvert.ToBitmap(image))
				return JpegConvert.ToJpegArray(bitmap);
		}

		/// <summary>
		/// quality goes to ImageSharp's JpegEncoder; the other overloads use its default.
		/// </summary>
		public static byte[] ToJpeg(this RasterImage image, int quality)
		{
			using (var bitmap = JpegConvert.ToBitmap(image))
			using (var stream = new MemoryStream())
			{
				bitmap.SaveJpeg(stream, quality);
				return stream.ToArray();
			}
		}

		public static byte[] ToJpeg(this RasterImage image, DrawingRectangleF cropRectangle)
		{
			var rectangle = ToImageRectangle(new DrawingSize(image.Width, image.Height), cropRectangle);
			using (var cropped = JpegConvert.Crop(image, rectangle))
				return JpegConvert.ToJpegArray(cropped);
		}

		public static byte[] ToPng(this RasterImage image)
		{
			using (var bitmap = JpegConvert.ToBitmap(image))
				return JpegConvert.ToPngArray(bitmap);
		}

		public static byte[] ToPng(this RasterImage image, DrawingRectangleF cropRectangle)
		{
			var rectangle = ToImageRectangle(new DrawingSize(image.Width, image.Height), cropRectangle);
			using (var cropped = JpegConvert.Crop(image, rectangle))
				return JpegConvert.ToPngArray(cropped);
		}

		/// <summary>
		/// Non-positive limits return the size unchanged; otherwise a landscape image gets
		/// maxWidth, anything else maxHeight, with the other side derived from the ratio. Example:
		/// limits 640×480, 1920×1080 → (640, 360), 1080×1920 → (270, 480).
		/// </summary>
		public static DrawingSize CalculateImageSize(int maxWidth, int maxHeight, int currentWidth, int currentHeight)
		{
			if (maxWidth <= 0 || maxHeight <= 0)
				return new DrawingSize(currentWidth, currentHeight);

			var aspectRatio = (double)currentWidth / currentHeight;
			// A NaN ratio from 0 / 0 also fails the test and lands here.
			if (!(aspectRatio > 1d))
				return new DrawingSize((int)(maxHeight * aspectRatio), maxHeight);

			return new DrawingSize(maxWidth, (int)(maxWidth / aspectRatio));
		}

		public static DrawingSize CalculateImageSize(DrawingSize maxSize, DrawingSize currentSize)
		{
			return CalculateImageSize(maxSize.Width, maxSize.Height, currentSize.Width, currentSize.Height);
		}

		/// <summary>
		/// Ratios are capped at 1 but not floored, so oversized areas become full-frame.
		/// </summary>
		public static DrawingSizeF ConvertToRelative(DrawingSize absoluteSize, DrawingSize canvasSize)
		{
			return new DrawingSizeF(
				Math.Min(FrameMax, (float)absoluteSize.Width / canvasSize.Width),
				Math.Min(FrameMax, (float)absoluteSize.Height / canvasSize.Height));
		}

		public static DrawingPoint ConvertToAbsolute(DrawingPointF relative, DrawingSize canvasSize)
		{
			var x = (int)(relative.X * canvasSize.Width);
			var y = (int)(relative.Y * canvasSize.Height);
			return new DrawingPoint(x, y);
		}

		public static DrawingSize ConvertToAbsolute(DrawingSizeF relative, DrawingSize canvasSize)
		{
			var width = (int)(relative.Width * canvasSize.Width);
			var height = (int)(relative.Height * canvasSize.Height);
			return new DrawingSize(width, height);
		}

		public static DrawingRectangle ConvertToAbsolute(DrawingRectangleF relative, DrawingSize canvasSize)
		{
			var location = ConvertToAbsolute(relative.Location, canvasSize);
			var size = ConvertToAbsolute(relative.Size, canvasSize);
			return new DrawingRectangle(location, size);
		}

		public static float CalcAspectRatio(DrawingSize size)
		{
			return (float)size.Width / size.Height;
		}

		public static void DrawRedRectangle(this RasterImage image, DrawingRectangleF rectangle, float scaleFactor = 1f)
		{
			DrawRectangle(image, rectangle, Scalar.Red, scaleFactor);
		}

		/// <summary>
		/// Inflate also clamps to the frame, so factor 1 only clamps. The 2-pixel outline is
		/// painted into the raster; Scalar colours are BGR-ordered, matching Bgr24.
		/// </summary>
		public static void DrawRectangle(this RasterImage image, DrawingRectangleF rectangle, Scalar color, float scaleFactor = 1f)
		{
			using (var mat = ToMat(image))
			{
				var inflated = Inflate(rectangle, scaleFactor);
				var x = (int)(inflated.X * mat.Width);
				var y = (int)(inflated.Y * mat.Height);
				var width = (int)(inflated.Width * mat.Width);
				var height = (int)(inflated.Height * mat.Height);
				var rect = new Rect(new OpenCvSharp.Point(x, y), new OpenCvSharp.Size(width, height));
				Cv2.Rectangle(mat, rect, color, 2, LineTypes.Link8, 0);
			}
		}

		public static void DrawGreenText(this RasterImage image, string text, int x, int y)
		{
			DrawText(image, text, x, y, Scalar.Lime);
		}

		/// <summary>
		/// OpenCV puts the text's bottom-left corner at (x, y), so y is the baseline.
		/// </summary>
		public static void DrawText(this RasterImage image, string text, int x, int y, Scalar color)
		{
			using (var mat = ToMat(image))
				Cv2.PutText(mat, text, new OpenCvSharp.Point(x, y), HersheyFonts.HersheyPlain, 1d, color, 1, LineTypes.Link8, false);
		}

		/// <summary>
		/// Wraps the pixel memory without copying, three bytes per pixel; step 0 makes OpenCV read
		/// tightly packed rows of Width × 3 bytes.
		/// </summary>
		private static Mat ToMat(this RasterImage image)
		{
			return Mat.FromPixelData(image.Height, image.Width, MatType.CV_8UC3, image.Data.DangerousGetHandle(), 0L);
		}
	}
}
