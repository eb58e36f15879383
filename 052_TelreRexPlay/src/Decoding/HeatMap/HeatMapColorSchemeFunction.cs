/*
 * Maps a value from 0 to 1 to a colour by linear interpolation between evenly spaced colour stops.
 * The constructor places the stops from 0 to 1, and PickColor finds the segment that holds a value
 * and blends its two end colours channel by channel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using JetBrains.Annotations;

namespace TelreRex.Play.Decoding.HeatMap
{
  public class HeatMapColorSchemeFunction
  {
    // ReSharper disable once UnassignedField.Global
    private static readonly Color Transparent;

    public HeatMapColorSchemeFunction([NotNull] IReadOnlyList<Color> colors)
    {
      if (colors == null)
        throw new ArgumentNullException(nameof(colors));

      int colorsCount = colors.Count;

      if (colorsCount == 0)
        throw new ArgumentException($"Value cannot be an empty collection.", nameof(colors));

      if (colorsCount == 1)
        throw new ArgumentException($"Value should contain more than 1 color.", nameof(colors));

      // Five colours give a step of 0.25 and stops at 0, 0.25, 0.5, 0.75 and 1.
      float step = 1f / (colorsCount - 1);
      float current = 0;
      _function.Clear();
      foreach (var color in colors)
      {
        _function.Add(new ColorLinePoint(current, color));
        current += step;
      }
    }

    public Color PickColor(float percent)
    {
      // Values below 0.00001 return the Transparent field instead of a blend.
      if (percent < 0.00001)
        return Transparent;

      var p1 = new ColorLinePoint(0);
      var p2 = new ColorLinePoint(0);

      for(int i = 1; i < _function.Count; ++i)
      { 
        // Later matches overwrite earlier ones, so a value exactly on a stop takes the segment
        // that starts there; both segments give the same colour at that point.
        if (_function [i - 1].Percent <= percent && _function [i].Percent >= percent)
        {
          p1 = _function [i - 1];
          p2 = _function [i];
        }
      }

      byte r = InterpolateColor(percent, p1.Percent, p2.Percent, p1.R, p2.R);
      byte g = InterpolateColor(percent, p1.Percent, p2.Percent, p1.G, p2.G);
      byte b = InterpolateColor(percent, p1.Percent, p2.Percent, p1.B, p2.B);

      // FromRgb makes the colour opaque. Example: 0.6 lies between Lime (0,255,0) at 0.5 and
      // Yellow (255,255,0) at 0.75, so red is 0 + 255/0.25 × 0.1, about 102, giving (102,255,0).
      return Color.FromRgb(r, g, b);
    }

    private static byte InterpolateColor(float x, float x1, float x2, float y1, float y2)
    {
      return (byte)Math.Floor(y1 + (y2 - y1) / (x2 - x1) * (x - x1));
    }

    #region Fields

    private readonly List<ColorLinePoint> _function = new();

    #endregion
  }

  internal struct ColorLinePoint : IComparable<ColorLinePoint>
  {
    public readonly float Percent;
    public readonly float R;
    public readonly float G;
    public readonly float B;

    public ColorLinePoint(float percent, Color inColor)
    {
      Percent = percent;
      R = inColor.R;
      G = inColor.G;
      B = inColor.B;
    }

    public ColorLinePoint(float percent)
    {
      Percent = percent;
      R = 0f;
      G = 0f;
      B = 0f;
    }

    public int CompareTo(ColorLinePoint second)
    {
      if (Percent > second.Percent)
        return 1;

      if (Percent < second.Percent)
        return -1;

      return 0;
    }
  }
}
