/*
 * Loads two custom font families from this assembly's Resources folder on first use and caches
 * them, then exposes the road-numbers family to XAML through a markup extension.
 */
using System;
using System.Windows.Markup;
using System.Windows.Media;

namespace TelreRex.EventFeed.Common;

public static class EventFonts
{
    public static FontFamily RoadNumbers
    {
        get { return _roadNumbers.Value; }
    }

    public static FontFamily EuropeanRoadNumbers
    {
        get { return _europeanRoadNumbers.Value; }
    }

    /// <summary>
    /// The pack URI points at this assembly's Resources folder, and the text after '#' picks the
    /// family name from the font files found there. Lazy waits until first access to build the
    /// value and, by default, builds it on only one thread.
    /// </summary>
    private static readonly Lazy<FontFamily> _roadNumbers = new Lazy<FontFamily>(() => new FontFamily(new Uri("pack://application:,,,/TelreRex.EventFeed;component/Resources/"), "./#RoadNumbers"));
    private static readonly Lazy<FontFamily> _europeanRoadNumbers = new Lazy<FontFamily>(() => new FontFamily(new Uri("pack://application:,,,/TelreRex.EventFeed;component/Resources/"), "./#Plat Nomor"));
}

[MarkupExtensionReturnType(typeof(FontFamily))]
public class RoadNumbersFont: MarkupExtension
{
    /// <summary>
    /// Only RoadNumbers can be reached from XAML through this extension, so EuropeanRoadNumbers has
    /// to be read from code.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return EventFonts.RoadNumbers;
    }
}
