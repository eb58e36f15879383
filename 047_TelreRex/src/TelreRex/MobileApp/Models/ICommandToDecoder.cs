namespace TelreRex.MobileApp.Models
{
    /// <summary>
    /// A command that travels to the decoder in the frames queue, between the frames.
    /// </summary>
    public interface ICommandToDecoder
    {
    }
}
