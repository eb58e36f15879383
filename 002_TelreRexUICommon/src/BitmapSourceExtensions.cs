/*
 * Saves a WPF bitmap to a stream as BMP, JPEG or PNG, maps the format enum to an encoder and a
 * lowercase extension, and turns arbitrary text into a usable file name. SaveTo gets its encoder
 * through Encoder, which defers to GetBitmapEncoder, then wraps the image in a single frame and
 * writes it.
 */
using System.Windows.Media.Imaging;
using System.IO;
using System;
using System.Linq;
using System.Reflection.PortableExecutable;
using System.Text;
using System.Windows;

namespace TelreRex.UICommon
{
    public static class BitmapSourceExtensions
    {
        public static void SaveTo(this BitmapSource image, Stream stream, ImageFileFormat imageFileFormat)
        {
            // The stream is checked before any encoder is built, and an undefined format value
            // throws ArgumentOutOfRangeException from GetBitmapEncoder.
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            var encoder = imageFileFormat.Encoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(stream);
        }

        public static BitmapEncoder GetBitmapEncoder(ImageFileFormat imageFormat)
        {
            switch (imageFormat)
            {
                case ImageFileFormat.Bmp: return new BmpBitmapEncoder();
                case ImageFileFormat.Jpeg: return new JpegBitmapEncoder();
                case ImageFileFormat.Png: return new PngBitmapEncoder();
            }
            throw new ArgumentOutOfRangeException(nameof(imageFormat), imageFormat, null);
        }

        public static BitmapEncoder Encoder(this ImageFileFormat fileFormat)
            => GetBitmapEncoder(fileFormat);
        /// <summary>
        /// Lowercases the enum name, so Png gives "png" and Jpeg gives "jpeg".
        /// </summary>
        public static string Extension(this ImageFileFormat fileFormat)
            => fileFormat.ToString().ToLowerInvariant();

        /// <summary> Replace invalid chars in a string to create a valid file name. </summary>
        /// <param name="text"> Original string. </param>
        /// <param name="replacement"> Replacement. Use null to remove invalid chars. </param>
        /// <param name="fancy"> Convert " and ' to ” and ’. </param>
        /// <returns> Valid file name. </returns>
        public static string ToValidFileName(this string text, char? replacement = '_', bool fancy = true)
        {
            // text must not be null. An invalid character is dropped when the replacement is null,
            // unless fancy maps it. A double quote, apostrophe or slash becomes its typographic
            // look-alike, and that look-alike is appended even when the replacement is null.
            var sb = new StringBuilder(text.Length);
            var invalid = Path.GetInvalidFileNameChars();
            var changed = false;
            foreach (var c in text)
                if (invalid.Contains(c))
                {
                    changed = true;
                    var r = replacement ?? '\0';
                    if (fancy)
                    {
                        if (c == '"') r = '”';
                        else if (c == '\'') r = '’';
                        else if (c == '/') r = '⁄';
                    }
                    if (r != '\0') sb.Append(r);
                }
                else sb.Append(c);
            // Empty input, or input made only of dropped characters, yields "_". Input with no
            // invalid character returns the original string instance.
            if (sb.Length == 0) return "_";
            if (!changed) return text;
            return sb.ToString();
        }
    }
}
