/*
 * Reads one line of text from a BinaryReader one character at a time, in the reader's own
 * encoding. A \n or a \r\n ends the line, and neither terminator is returned. A \r at the very end
 * of the stream also ends the line.
 */
using System.IO;
using System.Text;

namespace TelreRex.Analytics.SDK;

internal static class BinaryReaderExtension
{
    public static string ReadLine(this BinaryReader reader)
    {
        var sb = new StringBuilder();
        var lineEnded = false;
        while (!lineEnded)
        {
            char c;
            try
            {
                c = reader.ReadChar();
            }
            catch (EndOfStreamException)
            {
                // At end of stream, text already gathered comes back as the last unterminated
                // line. With nothing gathered, null signals that no lines remain.
                if (sb.Length == 0)
                    return null;
                break;
            }
            switch (c)
            {
                case '\r':
                    try
                    {
                        if (reader.ReadChar() == '\n')
                            lineEnded = true;
                    }
                    catch (EndOfStreamException)
                    {
                        lineEnded = true;
                    }
                    break;
                case '\n':
                    lineEnded = true;
                    break;
                default:
                    sb.Append(c);
                    break;
            }
        }
        return sb.ToString();
    }
}
