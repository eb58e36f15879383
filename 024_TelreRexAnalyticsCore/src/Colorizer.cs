/*
 * Turns scalar values into colours and renders a FloatMatrix as a BGR24 image; Colorizer holds the
 * pixel loop and two shared instances, and each subclass supplies ToColor. Both subclasses clamp
 * the value to 0..1 and map it to a level that walks through 256-step bands: blue, blue to cyan,
 * cyan to green, green to yellow, yellow to red. LinearBlueToWhite scales twice as far and adds a
 * final band from red to white.
 */
using System;

namespace TelreRex.Analytics.Core
{
	public abstract class Colorizer : IColorizer
	{
		public static readonly IColorizer LinearBlueToRed = new LinearBlueToRed();
		public static readonly IColorizer LinearBlueToWhite = new LinearBlueToWhite();

		public abstract void ToColor(float value, out byte r, out byte g, out byte b);

		/// <summary>
		/// Colours each value of the matrix into one pixel of a BGR24 image of the matrix's size.
		/// </summary>
		public unsafe RasterImage ToBgr24Image(FloatMatrix floatMatrix)
		{
			var image = RasterImage.CreateBgr24(floatMatrix.Width, floatMatrix.Height);
			for (var y = 0; y < floatMatrix.Height; y++)
			{
				// Rows are addressed by Stride0 rather than 3 × Width, so any row padding is
				// skipped; the matrix is packed row-major.
				var row = (byte*)image.Plane0 + y * image.Stride0;
				for (var x = 0; x < floatMatrix.Width; x++)
				{
					ToColor(floatMatrix.Data[y * floatMatrix.Width + x], out var r, out var g, out var b);
					row[3 * x] = b;
					row[3 * x + 1] = g;
					row[3 * x + 2] = r;
				}
			}
			return image;
		}
	}

	internal class LinearBlueToRed : Colorizer
	{
		public override void ToColor(float value, out byte r, out byte g, out byte b)
		{
			value = Math.Min(Math.Max(0f, value), 1f);
			ushort level = 0;
			// Zero, or a value so small that scaled truncates to 0, gives level 0 and black; any
			// positive scaled adds 255 and starts at pure blue (level 256). Example: 0.5 → 512 +
			// 255 = 767 → pure green.
			if (value != 0f)
			{
				var scaled = (int)(1024f * value);
				if (scaled > 0)
					level = (ushort)(scaled + 255);
			}

			if (level < 256)
			{
				b = (byte)level;
				g = 0;
				r = 0;
				return;
			}

			if (level >= 256 && level < 512)
			{
				level -= 256;
				b = 255;
				g = (byte)level;
				r = 0;
				return;
			}

			if (level >= 512 && level < 768)
			{
				level -= 512;
				b = (byte)(255 - (byte)level);
				g = 255;
				r = 0;
				return;
			}

			if (level >= 768 && level < 1024)
			{
				level -= 768;
				b = 0;
				g = 255;
				r = (byte)level;
				return;
			}

			if (level >= 1024 && level < 1280)
			{
				level -= 1024;
				b = 0;
				g = (byte)(255 - (byte)level);
				r = 255;
				return;
			}

			b = 0;
			g = 0;
			r = 255;
		}
	}

	internal class LinearBlueToWhite : Colorizer
	{
		public override void ToColor(float value, out byte r, out byte g, out byte b)
		{
			value = Math.Min(Math.Max(0f, value), 1f);
			ushort level = 0;
			if (value != 0f)
			{
				var scaled = (int)(2048f * value);
				if (scaled > 0)
					level = (ushort)(scaled + 255);
			}

			if (level < 256)
			{
				b = (byte)level;
				g = 0;
				r = 0;
				return;
			}

			if (level >= 256 && level < 512)
			{
				level -= 256;
				b = 255;
				g = (byte)level;
				r = 0;
				return;
			}

			if (level >= 512 && level < 768)
			{
				level -= 512;
				b = (byte)(255 - (byte)level);
				g = 255;
				r = 0;
				return;
			}

			if (level >= 768 && level < 1024)
			{
				level -= 768;
				b = 0;
				g = 255;
				r = (byte)level;
				return;
			}

			if (level >= 1024 && level < 1280)
			{
				level -= 1024;
				b = 0;
				g = (byte)(255 - (byte)level);
				r = 255;
				return;
			}

			// Levels 1280..2303 become 0..255, fading red to white; value 1 → 2048 + 255 = 2303 →
			// 255 → white.
			level -= 1280;
			level /= 4;
			b = (byte)level;
			g = (byte)level;
			r = 255;
		}
	}
}
