using System.Windows.Media;

namespace TelreRex.Play.Decoding.HeatMap;

/// <summary>
/// Colorize by some percent
/// </summary>
public delegate Color PickColorDelegate(float percent);
