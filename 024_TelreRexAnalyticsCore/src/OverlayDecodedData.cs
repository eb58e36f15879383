using System;

namespace TelreRex.Analytics.Core
{
	/// <summary>
	/// RGB matrix of overlay with mask.
	/// </summary>
	public class OverlayDecodedData : IDisposable
	{
		/// <summary>
		/// Takes ownership of both buffers; Dispose releases them.
		/// </summary>
		public OverlayDecodedData(RasterImage image, UnmanagedArray alpha)
		{
			Image = image;
			Alpha = alpha;
		}

		/// <summary>
		/// Image data in BGR24 format.
		/// </summary>
		public RasterImage Image { get; }

		/// <summary>
		/// Mask of the alpha-channel.
		/// </summary>
		public UnmanagedArray Alpha { get; }

		/// <summary>
		/// Only the image data is disposed, not the image object itself.
		/// </summary>
		public virtual void Dispose()
		{
			Image?.Data?.Dispose();
			Alpha?.Dispose();
		}
	}
}
