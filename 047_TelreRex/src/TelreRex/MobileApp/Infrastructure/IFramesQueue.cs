namespace TelreRex.MobileApp.Infrastructure
{
    /// <summary>
    /// The queue of frames and decoder commands that a video view renders from.
    /// </summary>
    public interface IFramesQueue
    {
    }
}
