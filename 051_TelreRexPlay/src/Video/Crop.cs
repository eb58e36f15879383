/*
 * Plain settable holder for a crop rectangle, a scale factor and a square-crop flag.
 */
using System.Drawing;
using System.Numerics;

namespace TelreRex.Play.Video;

public class Crop
{
    public RectangleF Bounds { get; set; }

    public float ScaleFactor { get; set; }

    public bool SquareCrop { get; set; }
}
