namespace TelreRex.Analytics.Core;

/// <summary>
/// A video source whose frames carry a depth image beside the colour one (014's images3d and
/// camera3d sources).
/// </summary>
public interface I3DSource : IVideoSource
{
    /// <summary>
    /// The number of the last frame handed out.
    /// </summary>
    int FrameID { get; }
}
