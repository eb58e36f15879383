using System.Text;

namespace TelreRex.Utils;

/// <summary>
/// The servers' text encoding: code page 1251. The Reencode methods reinterpret the bytes of a
/// text read in one encoding as text of another.
/// </summary>
internal static class TelreRexEncoding
{
    static TelreRexEncoding()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Encoding1251 = Encoding.GetEncoding(1251);
        Instance = Encoding1251;
    }

    public static Encoding Instance { get; }

    public static Encoding Encoding1251 { get; }

    /// <summary>
    /// The text of the bytes, up to the first zero byte (a counted terminator) if there is one.
    /// </summary>
    public static string GetString1251(byte[] data, int index, int count)
    {
        var end = Array.IndexOf(data, (byte)0, index, count);
        return Encoding1251.GetString(data, index, end < 0 ? count : end - index);
    }

    public static string ReencodeTo1251(string value) => Reencode(value, Instance, Encoding1251);

    public static string ReencodeFrom1251(string value) => Reencode(value, Encoding1251, Instance);

    public static string ReencodeToUtf8(string value) => Reencode(value, Instance, Encoding.UTF8);

    public static string ReencodeFromUtf8(string value) => Reencode(value, Encoding.UTF8, Instance);

    /// <summary>
    /// The text's bytes after <paramref name="reserved"/> leading zero bytes; null for an empty
    /// text with nothing reserved.
    /// </summary>
    public static byte[] ObsoleteEncodeString(string value, int reserved)
    {
        if (string.IsNullOrEmpty(value))
            return reserved == 0 ? null : new byte[reserved];
        var result = new byte[reserved + Instance.GetByteCount(value)];
        Instance.GetBytes(value, 0, value.Length, result, reserved);
        return result;
    }

    private static string Reencode(string value, Encoding from, Encoding to)
        => value == null ? null : to.GetString(from.GetBytes(value));
}
