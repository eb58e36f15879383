/*
 * Pin-reaction record; CreateDefault gives a disabled reaction on pin 0 of channel 0, pin type In.
 */
namespace TelreRex.Analytics.Core;

public record ReactionOnPinStateSettings(bool IsEnabled, int ChannelId, int PinId, ReactionOnPin CurrentReaction, ChannelPinType PinType)
{
    public static ReactionOnPinStateSettings CreateDefault() => new(
        false, 0, 0, ReactionOnPin.NotSendEventsDuringOff, ChannelPinType.In);
}
