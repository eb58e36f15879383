// Stand-in for RtspClientSharp's RtspRequestParams: the clock that frame times start from, and the
// token that ends the connect.
namespace RtspClientSharp.Rtsp;

public class RtspRequestParams
{
    /// <summary>
    /// The time of the first frame; later frames add their RTP time to it.
    /// </summary>
    public DateTime InitialTimestamp { get; set; } = DateTime.Now;

    /// <summary>
    /// True: frames are stamped with the local clock when they arrive, not from InitialTimestamp.
    /// </summary>
    public bool IsSetTimestampInClock { get; set; }

    public CancellationToken Token { get; set; }
}
