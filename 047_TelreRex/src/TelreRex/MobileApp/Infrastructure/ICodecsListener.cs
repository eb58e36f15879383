namespace TelreRex.MobileApp.Infrastructure
{
    /// <summary>
    /// Told by a video view when its decoders change.
    /// </summary>
    public interface ICodecsListener
    {
    }
}
