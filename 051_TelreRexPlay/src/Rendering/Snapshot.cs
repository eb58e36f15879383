using TelreRex.Play.Video;

namespace TelreRex.Play.Rendering;

/// <summary>
/// A picture of the frame last rendered, with the message it was decoded from.
/// </summary>
public class Snapshot<TImage>
{
    public Snapshot(IVideoMessage videoMessage, TImage image)
    {
        VideoMessage = videoMessage;
        Image = image;
    }

    public IVideoMessage VideoMessage { get; }

    public TImage Image { get; }
}
