/*
 * Extension helpers that compare a video processing's channel marker with a marker, a server
 * channel or an archive server. They also connect a channel subscription under both the caller's
 * token and a fixed connect timeout.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public static class ServerChannelExtension
{
    public static bool ChannelMatch(this IVideoProcessing videoProcessing, Marker channelMarker)
    {
        return videoProcessing.Channel.Matches(channelMarker);
    }

    public static bool ServerMatch(this IVideoProcessing videoProcessing, IServerChannel channel)
    {
        return Marker.IsSameServer(videoProcessing.Channel.Marker, channel.Marker);
    }

    public static bool ServerMatch(this IVideoProcessing videoProcessing, IArchiveInteraction archiveServer)
    {
        return Marker.IsSameServer(videoProcessing.Channel.Marker, archiveServer.Marker);
    }


    public static async Task ConnectAsync(this IChannelInteraction subscription, CancellationToken cancellationToken)
    {
        using var timeoutCancellation = new CancellationTokenSource(Timeouts.ConnectTimeout);
        // The linked token cancels when either the caller cancels or Timeouts.ConnectTimeout
        // elapses, so the connect is cancelled after the timeout even if the caller never cancels.
        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCancellation.Token);
        try
        {
            var linkedToken = cancellationTokenSource.Token;
            var connectionInfo = new ChannelConnectionInfo(ConnectionReportFactory.Instance);
            // A finished but unsuccessful result is turned into an exception, so it takes the same
            // dispose path as a timeout or a thrown error.
            if (!(await subscription.ConnectAsync(connectionInfo, linkedToken).ConfigureAwait(false)).IsSuccess)
                throw new Exception("Channel connection failed.");

            Trace.WriteLine("Channel connected.");
        }
        catch (Exception)
        {
            // On any failure the subscription is disposed here before rethrowing, so the caller is
            // left without a usable subscription.
            subscription.Dispose();
            throw;
        }
    }
}
