/*
 * Default zoom mode with a fixed display name; IsVirtualPtzAvailable is never assigned, so it
 * stays false.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public class PanZoomMode : DigitalZoomModeBase
{
    public override string Name { get; } = "Цифровой зум";
    public override bool IsVirtualPtzAvailable { get; }

    public PanZoomMode(IZoomPosition position) : base(position)
    {
    }
}
