/*
 * Turns encoded image bytes into frozen WPF bitmaps in two ways. Decode keeps the file's pixel
 * format and, when the DPI is not 96, rebuilds the same pixels at 96 DPI. ConvertToImage first
 * reads the EXIF orientation from the stream, then rewinds it and decodes with that rotation and
 * an optional width limit.
 */
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace ConfigGUI.ViewModel.Common
{
    public static class BytesToImageConverter
    {
        public static BitmapSource Decode(byte[] encodedImage)
        {
            // Disposed when the method returns. The OnLoad cache option below makes EndInit read
            // the whole stream first, so the bitmap outlives it.
            using var memStream = new System.IO.MemoryStream(encodedImage);

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = memStream;
            bitmap.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            // Freezing makes the bitmap read-only and usable from other threads.
            bitmap.Freeze();

            // WPF lays images out by DPI, so a 600-pixel-wide image at 192 DPI would take 300
            // units. Re-creating it at 96 DPI makes its layout size match its pixel count.
            if (bitmap.DpiX == 96 && bitmap.DpiY == 96)
            {
                return bitmap;
            }

            return ConvertBitmapTo96DPI(bitmap);
        }

        private static BitmapSource ConvertBitmapTo96DPI(BitmapImage bitmapImage)
        {

            int width = bitmapImage.PixelWidth;
            int height = bitmapImage.PixelHeight;

            int stride = width * bitmapImage.Format.BitsPerPixel;
            byte[] pixelData = new byte[stride * height];
            bitmapImage.CopyPixels(pixelData, stride, 0);

            // The pixels, format and palette are unchanged; only the DPI metadata differs.
            return BitmapSource.Create(width, height, 96, 96, bitmapImage.Format, bitmapImage.Palette, pixelData, stride);
        }

        public static BitmapSource ConvertToImage(byte[] encodedImage, int? maxWidth = null)
        {
            using var memStream = new System.IO.MemoryStream(encodedImage);

            Rotation rotation;
            // Missing or unreadable metadata should not stop the image from showing, so any
            // failure here means no rotation.
            try
            {
                rotation = GetRotation(memStream);
            }
            catch (Exception)
            {
                rotation = Rotation.Rotate0;
            }
            finally
            {
                // Reading the metadata advances the stream, and the decoder needs to start from
                // byte 0.
                memStream.Seek(0, System.IO.SeekOrigin.Begin);
            }

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // When only the width is set, the height is scaled to keep the aspect ratio.
            if (maxWidth != null)
                bitmap.DecodePixelWidth = maxWidth.Value;

            bitmap.Rotation = rotation;
            bitmap.StreamSource = memStream;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bitmap.EndInit();
            bitmap.Freeze();

            return bitmap;
        }

        private static Rotation GetRotation(System.IO.Stream stream)
        {
            var metadata = ImageMetadataReader.ReadMetadata(stream);
            var standaloneExifProfileDirectory = metadata.OfType<ExifIfd0Directory>().FirstOrDefault();

            // The description is used only to check that the tag exists before its raw value is
            // read.
            var orientationValue = standaloneExifProfileDirectory?.GetDescription(ExifIfd0Directory.TagOrientation);

            if (orientationValue != null)
            {
                var orientation = standaloneExifProfileDirectory!.GetInt16(ExifIfd0Directory.TagOrientation);

                // These are EXIF orientation values; for example, 6 gives Rotate90. The mirrored
                // values (2, 4, 5, 7) get no flip, because Rotation can only rotate. Unknown
                // values fall through to no rotation.
                switch(orientation)
                {
                    case 1: return Rotation.Rotate0;
                    case 2: return Rotation.Rotate0;
                    case 3: return Rotation.Rotate180;
                    case 4: return Rotation.Rotate0;
                    case 5: return Rotation.Rotate270;
                    case 6: return Rotation.Rotate90;
                    case 7: return Rotation.Rotate90;
                    case 8: return Rotation.Rotate270;
                }
            }
            return Rotation.Rotate0;
        }
    }
}
