using System.Drawing;

namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// A virtual test overlaid on a channel: the test's id and where it is drawn, as fractions of the frame.
/// </summary>
public class VirtualTestConfigSection
{
    public string Id { get; set; }

    public RectangleF Dest { get; set; }
}
