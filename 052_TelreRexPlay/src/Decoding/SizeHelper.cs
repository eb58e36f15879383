using System;
using System.Drawing;

namespace TelreRex.Play.Decoding
{
  internal static class SizeHelper
  {
    /// <summary>
    /// The size scaled down, keeping its proportions, until it fits the bounds; a size that fits
    /// already is kept.
    /// </summary>
    public static Size GetFitSize(Size size, Size bounds)
    {
      double scale = Math.Min(1, Math.Min((double)bounds.Width / size.Width, (double)bounds.Height / size.Height));
      return new Size(Math.Max(1, (int)(size.Width * scale)), Math.Max(1, (int)(size.Height * scale)));
    }
  }
}
