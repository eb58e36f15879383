namespace TelreRex.Client.SDK;

// Where and in which colour IChannelAppearanceManager.ShowText puts its text on the picture.

public enum ChannelPlacement
{
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    Center
}

public enum ChannelColor
{
    White,
    Red,
    Green,
    Yellow
}
