/*
 * Builds region-of-interest masks of 0s and 1s from relative polygons, combines masks, and
 * serialises one as Base64 of its raw-DEFLATE bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OpenCvSharp;

namespace TelreRex.Analytics.Core
{
	public class MaskConverter
	{
		public static byte[,] Convert(IReadOnlyList<PointF> roi, int maskWidth, int maskHeight)
		{
			var mask = new byte[maskWidth, maskHeight];
			// The Mat reads the array as maskHeight rows of maskWidth bytes, so pixel (x, y) is
			// flat element y × maskWidth + x.
			using (var mat = Mat.FromPixelData(maskHeight, maskWidth, MatType.CV_8UC1, mask, 0L))
			{
				var points = roi.Select(p => new OpenCvSharp.Point((double)(p.X * maskWidth), (double)(p.Y * maskHeight)));
				mat.FillPoly(Enumerable.Repeat(points, 1), Scalar.White, LineTypes.Link8, 0, null);
				// FillPoly paints 255; anything above 1 becomes 1, so inside is 1 and outside 0.
				Cv2.Threshold(mat, mat, 1d, 1d, ThresholdTypes.Binary);
			}

			return mask;
		}

		public static byte[,] Merge(byte[,] mask1, byte[,] mask2)
		{
			var width = mask1.GetLength(0);
			var height = mask1.GetLength(1);
			var result = new byte[width, height];
			using (var resultMat = Mat.FromPixelData(height, width, MatType.CV_8UC1, result, 0L))
			using (var firstMat = Mat.FromPixelData(height, width, MatType.CV_8UC1, mask1, 0L))
			using (var secondMat = Mat.FromPixelData(height, width, MatType.CV_8UC1, mask2, 0L))
				firstMat.CopyTo(resultMat, secondMat);

			return result;
		}

		public static string Convert(byte[,] mask)
		{
			var bytes = new byte[mask.Length];
			Buffer.BlockCopy(mask, 0, bytes, 0, mask.Length);
			return System.Convert.ToBase64String(Deflate.Compress(bytes));
		}
	}
}
