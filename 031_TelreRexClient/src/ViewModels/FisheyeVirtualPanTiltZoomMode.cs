/*
 * Fisheye virtual pan-tilt-zoom mode; CellDigitalZoom keys its position as fisheye_vptz.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public class FisheyeVirtualPanTiltZoomMode : FisheyeZoomMode
{
    public override string Name { get; } = "Fisheye V-PTZ";

    public FisheyeVirtualPanTiltZoomMode(IZoomPosition position) : base(position)
    {
    }
}
