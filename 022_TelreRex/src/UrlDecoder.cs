using System.Text;

namespace TelreRex
{
    /// <summary>
    /// Collects the characters and bytes of a URL-decoded text; runs of bytes are decoded with the
    /// given encoding when a character follows them or the text is taken.
    /// </summary>
    internal sealed class UrlDecoder
    {
        private readonly Encoding _encoding;
        private readonly StringBuilder _chars;
        private readonly List<byte> _bytes = new();

        public UrlDecoder(int bufferSize, Encoding encoding)
        {
            _encoding = encoding;
            _chars = new StringBuilder(bufferSize);
        }

        public void AddChar(char ch)
        {
            FlushBytes();
            _chars.Append(ch);
        }

        public void AddByte(byte b) => _bytes.Add(b);

        public string GetString()
        {
            FlushBytes();
            return _chars.ToString();
        }

        private void FlushBytes()
        {
            if (_bytes.Count == 0)
                return;
            _chars.Append(_encoding.GetString(_bytes.ToArray()));
            _bytes.Clear();
        }
    }

    /// <summary>
    /// Hexadecimal digits: FromChar gives 0xFF and HexToInt -1 for anything else.
    /// </summary>
    internal static class HexConverter
    {
        public static int FromChar(int c)
        {
            return c switch
            {
                >= '0' and <= '9' => c - '0',
                >= 'a' and <= 'f' => c - 'a' + 10,
                >= 'A' and <= 'F' => c - 'A' + 10,
                _ => 0xFF,
            };
        }

        public static int HexToInt(char c)
        {
            var value = FromChar(c);
            return value == 0xFF ? -1 : value;
        }
    }
}
