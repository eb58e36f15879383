using System;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TelreRex.Analytics.Core
{
    public partial class Photo
    {
        /// <summary>
        /// For a photo built from pixels, the pixels are kept as given and encoded to JPEG only on
        /// first access.
        /// </summary>
        private Photo(Image<Bgr24> pixels)
        {
            _pixelsLazy = new Lazy<Image<Bgr24>>(() => pixels);
            _jpegLazy = new Lazy<byte[]>(() => pixels.ToJpegArray());
        }
    }
}
