using System;
using System.Text;

namespace TelreRex
{
    internal static class BelvetorUtility
    {
        /// <summary>
        /// Validate parameters for UrlEncode and UrlDecode methods
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="bytes" /> is <see langword="null" />.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="offset" /> or <paramref name="count" /> is less than zero.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="offset" /> plus <paramref name="count" /> is greater than the length of
        /// <paramref name="bytes" />.</exception>
        private static bool ValidateUrlEncodingParameters(
            byte[] bytes,
            int offset,
            int count)
        {
            // A null array with zero count is treated as nothing to decode, so the caller returns
            // null.
            if (bytes == null && count == 0)
                return false;
            if (bytes == null)
                throw new ArgumentNullException(nameof(bytes));

            if (offset < 0 || offset > bytes.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));
            if (count < 0 || offset + count > bytes.Length)
                throw new ArgumentOutOfRangeException(nameof(count));

            return true;
        }

        /// <summary>Converts a URL-encoded string into a decoded string, using the specified encoding object.</summary>
        /// <returns>A decoded string.</returns>
        /// <param name="bytes">The array of bytes to decode.</param>
        /// <param name="offset">The position in <paramref name="bytes" /> at which to begin decoding.</param>
        /// <param name="count">The number of bytes to decode.</param>
        /// <param name="encoding">(Optional) An <see cref="T:System.Text.Encoding" /> object that specifies the decoding scheme.</param>
        /// <exception cref="T:System.ArgumentNullException">A string is passed to <paramref name="encoding" /> parameter.</exception>
        internal static string UrlDecode(byte[] bytes, int offset, int count, Encoding encoding)
        {
            if (!ValidateUrlEncodingParameters(bytes, offset, count))
                return null;

            UrlDecoder decoder = new UrlDecoder(count, encoding);
            for (int i = 0; i < count; ++i)
            {
                int pos = offset + i;
                byte b = bytes[pos];
                // The ASCII '+' becomes a space.
                if (b == 43)
                {
                    b = 32;
                }
                else if (b == 37 && i < count - 2)
                {
                    // The form "%uXXXX" carries one UTF-16 code unit as four hex digits and needs
                    // five bytes after the '%'.
                    if (bytes[pos + 1] == 117 && i < count - 5)
                    {
                        int h1 = HexConverter.FromChar(bytes[pos + 2]);
                        int h2 = HexConverter.FromChar(bytes[pos + 3]);
                        int h3 = HexConverter.FromChar(bytes[pos + 4]);
                        int h4 = HexConverter.FromChar(bytes[pos + 5]);
                        // FromChar gives 0xFF for a non-hex byte, so an invalid escape leaves the
                        // '%' as a literal byte.
                        if ((h1 | h2 | h3 | h4) != byte.MaxValue)
                        {
                            char ch = (char) (h1 << 12 | h2 << 8 | h3 << 4 | h4);
                            i += 5;
                            decoder.AddChar(ch);
                            continue;
                        }
                    }
                    else
                    {
                        int high = HexConverter.FromChar(bytes[pos + 1]);
                        int low = HexConverter.FromChar(bytes[pos + 2]);
                        if ((high | low) != byte.MaxValue)
                        {
                            b = (byte) (high << 4 | low);
                            i += 2;
                        }
                    }
                }

                decoder.AddByte(b);
            }

            // The "%u" form can produce lone surrogates; these are replaced with U+FFFD.
            return Utf16StringValidator.ValidateString(decoder.GetString());
        }

        /// <summary>
        /// Decodes a string, where null gives null.
        /// </summary>
        public static string UrlDecode(string value, Encoding encoding)
        {
            if (value == null)
                return null;

            int len = value.Length;
            var target = new UrlDecoder(len, encoding);
            for (int i = 0; i < len; i++)
            {
                char ch = value[i];
                if (ch == '%' && i < len - 2)
                {
                    int p = HexConverter.HexToInt(value[i + 1]);
                    int q = HexConverter.HexToInt(value[i + 2]);
                    if (p >= 0 && q >= 0)
                    {
                        i += 2;
                        byte b = (byte) ((p << 4) | q);
                        target.AddByte(b);
                        continue;
                    }
                }
                else if (ch == '+')
                    ch = ' ';

                // ASCII characters go in as bytes, so they join the %-escaped bytes into one byte
                // run decoded with the given encoding. For example, "%D0%B0" in UTF-8 yields one
                // Cyrillic letter. Other characters are added as they are.
                if ((ch & 0xFF80) == 0)
                    target.AddByte((byte) ch);
                else
                    target.AddChar(ch);
            }

            return target.GetString();
        }
    }

    /// <summary>
    /// Replaces unpaired UTF-16 surrogates with U+FFFD and keeps valid pairs.
    /// </summary>
    internal static class Utf16StringValidator
    {
        private const char UnicodeReplacementChar = '\uFFFD';

        internal static string ValidateString(string input)
        {
            // If string is null or empty, quit early.
            if (String.IsNullOrEmpty(input))
            {
                return input;
            }

            // Find the first instance of an unpaired surrogate, if any.
            int unpairedSurrogateIdx = -1;
            for (int i = 0; i < input.Length; i++)
            {
                if (Char.IsSurrogate(input[i]))
                {
                    unpairedSurrogateIdx = i;
                    break;
                }
            }

            // If we didn't find any invalid characters, eject.
            if (unpairedSurrogateIdx < 0)
            {
                return input;
            }

            // A copy is made only when a surrogate is present, otherwise the input string itself
            // is returned.
            var allChars = input.ToCharArray();

            // Scan for unpaired surrogates.
            for (; unpairedSurrogateIdx < allChars.Length; unpairedSurrogateIdx++)
            {
                char thisChar = allChars[unpairedSurrogateIdx];

                if (Char.IsLowSurrogate(thisChar))
                {
                    // unpaired low surrogate - replace this character
                    allChars[unpairedSurrogateIdx] = UnicodeReplacementChar;
                }
                else if (Char.IsHighSurrogate(thisChar))
                {
                    // might be a high surrogate followed by a low surrogate
                    var nextCharIndex = unpairedSurrogateIdx + 1;
                    if (nextCharIndex < allChars.Length && Char.IsLowSurrogate(allChars[nextCharIndex]))
                    {
                        // surrogate pair - skip both chars
                        unpairedSurrogateIdx = nextCharIndex;
                    }
                    else
                    {
                        // unpaired high surrogate - replace the high surrogate
                        allChars[unpairedSurrogateIdx] = UnicodeReplacementChar;
                    }
                }
            }

            return new string(allChars);
        }
    }
}
