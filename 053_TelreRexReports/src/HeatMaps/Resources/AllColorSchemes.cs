/*
 * Keeps a fixed list of three named heat-map colour schemes, each an ordered array of WPF colours,
 * and hands that list out. The schemes are static readonly fields of a nested class, so every
 * instance lists the same ColorScheme objects.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace TelreRex.Reports.HeatMaps.Resources
{
  public class AllColorSchemes
  {
    private readonly List<ColorScheme> _allColorSchemes = new List<ColorScheme>
    {
      ColorSchemes.Default,
      ColorSchemes.Greyscale,
      ColorSchemes.BlackGreen
    };


    /// <summary>
    /// Returns the field itself, not a copy, so a caller that adds or removes entries changes what
    /// later calls on this instance see.
    /// </summary>
    public List<ColorScheme> GetAllColorSchemes()
    {
      return _allColorSchemes;
    }

    static class ColorSchemes
    {
      public static readonly ColorScheme Default = new ColorScheme(
        "Default",
        new[]
        {
          Colors.Blue,
          Colors.Cyan,
          Colors.Lime,
          Colors.Yellow,
          Colors.Red
        }
      );

      public static readonly ColorScheme Greyscale = new ColorScheme(
        "Greyscale",
        new[]
        {
          Colors.Black,
          Colors.White
        }
      );

      public static readonly ColorScheme BlackGreen = new ColorScheme(
        "BlackGreen",
        new[]
        {
          Colors.Black,
          Colors.Lime
        }
      );
    }
  }
}
