namespace TelreRex.Client.SDK;

public static class ServerChannelHelper
{
    /// <summary>
    /// A channel that a user may put in a widget's channel list: one whose live video the user may
    /// see, and not an ADAM input/output module (which has no video).
    /// </summary>
    public static bool CanAddChannelInUserListNoAdam(this IServerChannel channel)
    {
        return channel != null && channel.CanRealtimeVideo && !channel.IsAdam;
    }
}
