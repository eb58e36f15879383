/*
 * Adds a minimum and a maximum size to the 3D depth settings. The base constructor runs first, so
 * Engine and the depth bounds are already set when these sizes get their defaults of 0.05 and
 * 0.25.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public abstract class DetectorSizeSettings3D : DetectorSettings3D
{
    public SizeF MinSize { get; set; }

    public SizeF MaxSize { get; set; }

    public DetectorSizeSettings3D()
    {
        MinSize = new SizeF(0.05f, 0.05f);
        MaxSize = new SizeF(0.25f, 0.25f);
    }
}
