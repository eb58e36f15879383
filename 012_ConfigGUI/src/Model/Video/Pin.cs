using ConfigGUI.Model.Data;

namespace ConfigGUI.Model.Video;

/// <summary>
/// An input or output pin of a video-server channel, as the source editors list it for the
/// reaction on pin state.
/// </summary>
public sealed class Pin
{
    public Pin(int pinIndex, string name, ReactionOnPinStateSettings.ChannelPinType pinType)
    {
        PinIndex = pinIndex;
        Name = name;
        PinType = pinType;
    }

    public int PinIndex { get; }

    public string Name { get; }

    public ReactionOnPinStateSettings.ChannelPinType PinType { get; }

    public override string ToString() => Name;
}
