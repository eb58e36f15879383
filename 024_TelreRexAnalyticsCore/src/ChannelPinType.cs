/*
 * Direction of a channel pin; In is the zero default.
 */
namespace TelreRex.Analytics.Core
{
    public enum ChannelPinType
    {
        In,
        Out
    }
}
