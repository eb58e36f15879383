/*
 * Base for the three fisheye modes, each reporting virtual PTZ as available; SetRatio removes them
 * together.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public abstract class FisheyeZoomMode : DigitalZoomModeBase
{
    public override bool IsVirtualPtzAvailable { get; } = true;

    protected FisheyeZoomMode(IZoomPosition position) : base(position)
    {
    }
}
