/*
 * Converts native NUL-terminated UTF-8 strings into .NET strings, and uses this to turn FFmpeg
 * error codes into text through av_strerror and a 1024-byte stack buffer.
 */
using System.Runtime.InteropServices;
using System.Text;
using FFmpeg.AutoGen;

namespace TelreRex.Analytics.Sources.Decoders;

internal static class StringHelper
{
    public static unsafe string Utf8ToString(this nint pointer)
    {
        var length = 0;

        // Counts bytes up to the first zero, so the pointer must reference a terminated string;
        // the terminator is not copied.
        while (Marshal.ReadByte(pointer, length) != 0)
        {
            length++;
        }
        var array = new byte[length];
        Marshal.Copy(pointer, array, 0, length);
        return Encoding.UTF8.GetString(array);
    }

    public static unsafe string DecodeMessage(int errorCode)
    {
        const int maxStringLength = 1024;
        var message = stackalloc byte[maxStringLength];
        ffmpeg.av_strerror(errorCode, message, maxStringLength);
        return Utf8ToString(new(message));
    }
}
