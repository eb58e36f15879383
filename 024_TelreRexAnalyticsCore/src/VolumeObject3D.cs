/*
 * BaseObject3D adds a depth box, area, external area, depth and height statistics to an analytics
 * object; VolumeObject3D further adds surface area and volume.
 */
using Newtonsoft.Json;
using System.Drawing;

namespace TelreRex.Analytics.Core;

public class BaseObject3D : AnalyticsObject
{
    public RectangleF DepthBox;
    public float Area;
    public float ExternalArea;
    public float Depth;
    public float MinHeight;
    public float MaxHeight;
    public float AvgHeight;
}

public class VolumeObject3D : BaseObject3D
{
    public float SurfaceArea;
    public float Volume;
}
