using System.Windows;
using System.Windows.Media.Imaging;

namespace TelreRex.Client.Models
{
	public abstract partial class DataPlotBase<T>
	{
		/// <summary>
		/// Writes the plot's pixels (rows of Pbgra32) into the image, row by row as the image's stride asks.
		/// </summary>
		private static unsafe void CopyData(WriteableBitmap bitmap, PixelColor[,] data)
		{
			int height = data.GetLength(0);
			int width = data.GetLength(1);
			if (width == 0 || height == 0)
				return;

			bitmap.Lock();
			try
			{
				fixed (PixelColor* source = data)
				{
					for (int row = 0; row < height; row++)
					{
						Buffer.MemoryCopy(source + row * width, (byte*)bitmap.BackBuffer + row * bitmap.BackBufferStride,
							bitmap.BackBufferStride, width * sizeof(PixelColor));
					}
				}
				bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
			}
			finally
			{
				bitmap.Unlock();
			}
		}
	}
}
