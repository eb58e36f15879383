/*
 * Parses comma-separated text into System.Drawing PointF, SizeF and Color values, falling back to
 * a default value instead of throwing when the text does not parse.
 */
namespace TelreRex.Analytics.SDK.JsonConverters;

using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using JetBrains.Annotations;

internal static class Converters
{
    private const char Separator = ',';

    public static PointF ConvertToPointF(string serializedPointF)
    {
        string[] args = serializedPointF.Split(Separator);
        
        // At least two parts are needed and any after the second are ignored, so "1.5, 2,9" gives
        // (1.5, 2), since NumberStyles.Any allows the space, and "3" gives the default (0, 0).
        if(args.Length > 1
           && float.TryParse(args[0], NumberStyles.Any, CultureInfo.InvariantCulture, out float x)
           && float.TryParse(args[1], NumberStyles.Any, CultureInfo.InvariantCulture, out float y))
        {
            return new PointF(x, y);
        }

        return default(PointF);
    }

    public static SizeF ConvertToSizeF(string serializedSizeF)
    {
        string[] args = serializedSizeF.Split(Separator);
        
        // Same rule as for points: "4,3" gives width 4 and height 3, and any unparsable part
        // yields the default SizeF.
        if(args.Length > 1
           && float.TryParse(args[0], NumberStyles.Any, CultureInfo.InvariantCulture, out float width)
           && float.TryParse(args[1], NumberStyles.Any, CultureInfo.InvariantCulture, out float height))
        {
            return new SizeF(width, height);
        }

        return default(SizeF);
    }

    [SuppressMessage("ReSharper", "IdentifierTypo")]
    public static Color ConvertToColor(string serializedColor)
    {
        string[] colorComponents = serializedColor.Split(Separator);

        // Exactly three parts, each 0 to 255, are required, so "255,128,0" becomes an opaque color
        // with alpha 255, while "256,0,0" or "1,2,3,4" returns Color.Empty.
        if(colorComponents.Length == 3
           && byte.TryParse(colorComponents[0], NumberStyles.Any, CultureInfo.InvariantCulture, out byte clrR)
           && byte.TryParse(colorComponents[1], NumberStyles.Any, CultureInfo.InvariantCulture, out byte clrG)
           && byte.TryParse(colorComponents[2], NumberStyles.Any, CultureInfo.InvariantCulture, out byte clrB))
        {
            return Color.FromArgb(clrR, clrG, clrB);
        }

        return Color.Empty;
    }
}
