/*
 * Extension methods that shift a time by the video server offset for a channel.
 * GetNowWithOffsetAsync applies it to local now. If the offset cannot be fetched for any reason,
 * the input time is returned unchanged. For example, an offset of +3h turns 10:00 into 13:00.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public static class ServerTimeOffsetManagerEx
{
    public static Task<DateTime> GetNowWithOffsetAsync(
        this IServerTimeOffsetManager service,
        ChannelMarker marker,
        CancellationToken cancellationToken)
    {
        return service.GetServerTimeWithOffsetAsync(marker, DateTime.Now, cancellationToken);
    }

    public static async Task<DateTime> GetServerTimeWithOffsetAsync(
        this IServerTimeOffsetManager service,
        ChannelMarker channelMarker,
        DateTime dateTime,
        CancellationToken cancellationToken)
    {
        try
        {
            var videoServerOffset = await service.GetOffsetAsync(channelMarker, cancellationToken);
            return dateTime.Add(videoServerOffset);
        }
        catch (Exception)
        {
            return dateTime;
        }
    }
}
