using System.ComponentModel;
using System.Windows.Media.Imaging;
using TelreRex.Client.SDK;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.Models;

/// <summary>
/// The player of one video cell: it shows the cell's channel through a processing that cells of
/// the same channel may share (PlayerBase).
/// </summary>
public interface IVideoPlayer : INotifyPropertyChanged
{
    Marker Marker { get; }

    IServerChannel Channel { get; }

    bool IsRequestingAudio { get; }

    event EventHandler<IErrorDescriptor>? Error;

    /// <summary>
    /// Starts showing the channel on the render target, with its errors on the diagnostic target.
    /// </summary>
    void Start(IRenderTarget<BitmapSource> renderTarget, IDiagnosticTarget diagnosticTarget);

    void Stop();

    void Suspend();

    void Unsuspend();
}
