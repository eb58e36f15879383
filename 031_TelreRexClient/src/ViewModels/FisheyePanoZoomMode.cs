/*
 * Fisheye panorama mode; CellDigitalZoom keys its position as fisheye_pano.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public class FisheyePanoZoomMode : FisheyeZoomMode
{
    public override string Name { get; } = "Fisheye Panorama";

    public FisheyePanoZoomMode(IZoomPosition position) : base(position)
    {
    }
}
