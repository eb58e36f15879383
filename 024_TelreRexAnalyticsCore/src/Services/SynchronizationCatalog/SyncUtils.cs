/*
 * Converts catalog values: an int into a Guid, and hex color text into a 32-bit ARGB value with
 * alpha in the top byte. ParseHexColor wraps TryParseHexColor and gives 0 when parsing fails.
 */
namespace TelreRex.Analytics.Core.Services.SynchronizationCatalog;

internal static class SyncUtils
{
    public static Guid ConvertIntToGuid(int value)
    {
        // The int's bytes fill the first four of sixteen and the rest stay zero, so distinct ints
        // give distinct Guids.
        var bytes = new byte[16];
        BitConverter.GetBytes(value).CopyTo(bytes, 0);
        return new Guid(bytes);
    }

    public static uint ParseHexColor(this string externalColor)
        => TryParseHexColor(externalColor, out var color) ? (uint)color : 0;

    public static bool TryParseHexColor(string hexColor, out uint color)
    {
        color = 0;
        if (string.IsNullOrWhiteSpace(hexColor))
            return false;

        hexColor = hexColor.Trim();

        // Only one prefix is removed; "#" alone leaves an empty string, which matches no length
        // and returns false.
        if (hexColor.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ||
            hexColor.StartsWith("&H", StringComparison.OrdinalIgnoreCase))
        {
            hexColor = hexColor.Substring(2);
        }
        else if (hexColor.StartsWith("#", StringComparison.OrdinalIgnoreCase))
        {
            hexColor = hexColor.Substring(1);
        }

        foreach (var c in hexColor)
        {
            if (!Uri.IsHexDigit(c))
                return false;
        }

        switch (hexColor.Length)
        {
            // Each digit is doubled into a full byte with opaque alpha, e.g. "F80" gives
            // 0xFFFF8800.
            case 3:
                color = (uint)(0xFF000000 |
                               (Convert.ToInt32(hexColor[0].ToString(), 16) * 0x110000) |
                               (Convert.ToInt32(hexColor[1].ToString(), 16) * 0x1100) |
                               (Convert.ToInt32(hexColor[2].ToString(), 16) * 0x11));
                return true;
            case 4:
                // Four digits are read as ARGB, e.g. "8F80" gives 0x88FF8800; a first digit of 8
                // or above makes the int product wrap past int.MaxValue in an unchecked context,
                // and the uint cast keeps the intended bits.
                color = (uint)((Convert.ToInt32(hexColor[0].ToString(), 16) * 0x11000000) |
                               (Convert.ToInt32(hexColor[1].ToString(), 16) * 0x110000) |
                               (Convert.ToInt32(hexColor[2].ToString(), 16) * 0x1100) |
                               (Convert.ToInt32(hexColor[3].ToString(), 16) * 0x11));
                return true;
            case 6:
                // Six digits get an opaque alpha of FF added; eight digits are taken as given. A
                // non-hex digit returns false.
                color = 0xFF000000 | Convert.ToUInt32(hexColor, 16);
                return true;
            case 8:
                color = Convert.ToUInt32(hexColor, 16);
                return true;
        }

        return false;
    }
}
