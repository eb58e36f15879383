/*
 * Draws a scrolling strip chart into a WriteableBitmap. Each Update shifts a row-by-column pixel
 * buffer one column left and fills the rightmost column through the subclass's GetColor. It then
 * hands the bitmap and the buffer to CopyData. The single-value overload colours each pixel by its
 * height. The array overload colours row j from element j.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models
{
	public abstract partial class DataPlotBase<T>
	{
		protected PixelColor Red { get; } = FromColor(Colors.Red);

		/// <summary>
		/// This Color has A = 0, but FromColor ignores the source alpha, so Green gets the same
		/// alpha as the other colours.
		/// </summary>
		protected PixelColor Green { get; } = FromColor(new Color { G = 255 });

		protected PixelColor Blue { get; } = FromColor(Colors.Blue);

		protected PixelColor Orange { get; } = FromColor(Colors.Orange);

		protected PixelColor Purple { get; } = FromColor(Colors.MediumPurple);

		protected DataPlotBase(int pixelWidth, int pixelHeight)
		{
			if (pixelWidth <= 0)
				throw new ArgumentOutOfRangeException(nameof(pixelWidth));
			if (pixelHeight <= 0)
				throw new ArgumentOutOfRangeException(nameof(pixelHeight));

			this._pixelWidth = pixelWidth;
			this._pixelHeight = pixelHeight;
			// The bitmap and the buffer have the same dimensions. The buffer is indexed [row,
			// column].
			this.PlotImage = new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32, null);
			this._plotData = new PixelColor[pixelHeight, pixelWidth];
		}

		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			this._plotData = new PixelColor[0,0];
		}

		public void Update(T newData)
		{
			if (_disposed)
				return;
			int width = this._pixelWidth;
			int height = this._pixelHeight;
			// The shift must come first, because it frees the last column that FillLastColumn then
			// overwrites.
			this.MovePlotToLeft(width, height);
			this.FillLastColumn(width, height, newData);
			CopyData(this.PlotImage, this._plotData);
		}

		public void Update(T[] newData)
		{
			if (_disposed)
				return;
			int width = this._pixelWidth;
			int height = this._pixelHeight;
			this.MovePlotToLeft(width, height);
			this.FillLastColumn(width, height, newData);
			CopyData(this.PlotImage, this._plotData);
		}

		public WriteableBitmap PlotImage { get; }

		private void MovePlotToLeft(int width, int height)
		{
			for (int i = 1; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					this._plotData[j, i - 1] = this._plotData[j, i];
				}
			}
		}

		private void FillLastColumn(int width, int height, T data)
		{
			for (int j = 0; j < height; j++)
			{
				// Row j becomes y = height - j, so the first row gets y = height and the last row
				// gets y = 1.
				this._plotData[j, width - 1] = this.GetColor(height - j, data);
			}
		}

		private void FillLastColumn(int width, int height, T[] data)
		{
			for (int j = 0; j < height; j++)
			{
				// data must hold at least height elements, otherwise indexing throws.
				this._plotData[j, width - 1] = this.GetColor(data[j]);
			}
		}

		protected static PixelColor FromColor(Color color)
		{
			// Every colour built here gets alpha (byte)(0.8f * 255) = 204, and its RGB values are
			// copied unchanged.
			return new PixelColor
			{
				Alpha = (byte) (Alpha * 255),
				Red = color.R,
				Green = color.G,
				Blue = color.B,
			};
		}

		protected PixelColor Empty { get; } = new PixelColor
		{
			Alpha = 0,
			Red = 0,
			Blue = 0,
			Green = 0
		};

		protected abstract PixelColor GetColor(T t);

		protected abstract PixelColor GetColor(int y, T data);

		private const float Alpha = 0.8f;
		private PixelColor[,] _plotData;
		private readonly int _pixelWidth;
		private readonly int _pixelHeight;
		private bool _disposed;
	}

	public class RenderStatisticPlot : DataPlotBase<RenderingStatistic>
	{
		public RenderStatisticPlot() : base(200, 200)
		{
		}

		protected override PixelColor GetColor(int y, RenderingStatistic data)
		{
			double waitFrame = data.WaitDecodedFrame.TotalMilliseconds;
			double waitResize = data.WaitResizing.TotalMilliseconds;
			double waitSync = data.WaitSync.TotalMilliseconds;
			double waitPresentation = data.WaitRendering.TotalMilliseconds;
			// The waits, in milliseconds, stack up from y = 1. For example, frame 10, resize 5,
			// sync 3 and presentation 20 give blue for y 1–10, orange for 11–15, green for 16–18,
			// red for 19–38, and empty above that. A total over 200 fills the whole column.
			if (y <= waitFrame)
				return this.Blue;
			if (y <= waitFrame + waitResize)
				return this.Orange;
			if (y <= waitFrame + waitResize + waitSync)
				return this.Green;
			if (y <= waitFrame + waitResize + waitSync + waitPresentation)
				return this.Red;
			else
				return Empty;
		}

		protected override PixelColor GetColor(RenderingStatistic t)
		{
			return Empty;
		}
	} 

	public class DecodeStatisticPlot : DataPlotBase<DecodingStatistic>
	{
		public DecodeStatisticPlot() : base(200,200)
		{
		}

		protected override PixelColor GetColor(int y, DecodingStatistic data)
		{
			double waitMemory = data.WaitFreeBlock.TotalMilliseconds;
			double waitSource = data.WaitSource.TotalMilliseconds;
			double waitDecoding = data.WaitDecoding.TotalMilliseconds;
			// The same stacking applies: free-block wait in green, then source wait in blue, then
			// decoding in red.
			if (y <= waitMemory)
				return this.Green;
			if (y <= waitMemory + waitSource)
				return this.Blue;
			if (y <= waitMemory + waitSource + waitDecoding)
				return this.Red;
			else
				return Empty;
		}

		protected override PixelColor GetColor(DecodingStatistic t)
		{
			return Empty;
		}
	}

	public class OneColorPlot : DataPlotBase<int>
	{
		private PixelColor Color { get; }

		public OneColorPlot(Color color, int pixelWidth = 200, int pixelHeight = 200) : base(pixelWidth, pixelHeight)
		{
			this.Color = FromColor(color);
		}

		protected override PixelColor GetColor(int y, int value)
		{
			// A value of 50 fills the rows with y up to 50. A value of zero or less leaves the
			// column empty.
			if (y > value)
				return Empty;

			return this.Color;
		}

		protected override PixelColor GetColor (int t)
		{
			// The array form ignores Color and draws opaque red with intensity t. The cast keeps
			// only the low byte, so 300 becomes 44.
			return new PixelColor
			{
				Alpha = 255,
				Blue = 0,
				Green = 0,
				Red = (byte) t,
			};
		}
	}
}
