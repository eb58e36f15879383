/*
 * Fisheye double panorama mode; CellDigitalZoom keys its position as fisheye_pano2.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public class FisheyeDoublePanoZoomMode : FisheyeZoomMode
{
    public override string Name { get; } = "Fisheye Double Panorama";

    public FisheyeDoublePanoZoomMode(IZoomPosition position) : base(position)
    {
    }
}
