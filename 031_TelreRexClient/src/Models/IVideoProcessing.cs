using System.Windows.Media.Imaging;
using TelreRex.Client.SDK;
using TelreRex.Play.Audio;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.Models;

/// <summary>
/// The decoding of one channel's stream (realtime or archive), shown by all the cells whose players
/// add themselves to its render targets.
/// </summary>
public interface IVideoProcessing
{
    IServerChannel Channel { get; }

    CompositeRenderTarget<BitmapSource> RenderTargets { get; }

    IAudioProvider AudioProvider { get; }

    bool IsDisconnected { get; }
}
