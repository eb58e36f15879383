using System.Drawing;

namespace TelreRex.Client.SDK;

/// <summary>
/// The icon and its colour that a channel's cell is marked with, as the channel's server keeps
/// them.
/// </summary>
public class ChannelAppearance(Color color, int iconIndex)
{
    public Color Color { get; private set; } = color;

    public ChannelIcon Icon { get; private set; } = ChannelIconFactory.FromIndex(iconIndex);

    public void Update(Color color, ChannelIcon icon)
    {
        Color = color;
        Icon = icon ?? ChannelIconFactory.Empty();
    }
}
