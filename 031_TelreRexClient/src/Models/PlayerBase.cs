using System.Windows.Media.Imaging;
using Catel.IoC;
using TelreRex.Client.Models.Audio;
using TelreRex.Client.SDK;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.Models;

/// <summary>
/// The base of the realtime and archive players. Start adds the cell to the render targets of the
/// processing, Stop takes it away; the players of one processing share its decoding. Audio errors of
/// the sound output are reported while the output plays this player's audio.
/// </summary>
public abstract class PlayerBase : NotifyObject, IVideoPlayer
{
    private IRenderTarget<BitmapSource>? _renderTarget;

    protected PlayerBase(IVideoProcessing videoProcessing)
    {
        if (videoProcessing == null)
            throw new ArgumentNullException(nameof(videoProcessing));

        Channel = videoProcessing.Channel;
        SoundManager = this.GetDependencyResolver().Resolve<ISoundManager>();
    }

    public IServerChannel Channel { get; }

    public abstract Marker Marker { get; }

    protected abstract IVideoProcessing VideoProcessing { get; }

    protected ISoundManager SoundManager { get; }

    public bool IsStarted { get; private set; }

    public bool IsRequestingAudio => VideoProcessing.AudioProvider?.IsRequestingAudio == true;

    public event EventHandler<IErrorDescriptor>? Error;

    public void Start(IRenderTarget<BitmapSource> renderTarget, IDiagnosticTarget diagnosticTarget)
    {
        if (IsStarted)
            return;

        _renderTarget = renderTarget ?? throw new ArgumentNullException(nameof(renderTarget));
        IsStarted = true;
        VideoProcessing.RenderTargets.Add(renderTarget);
        SoundManager.DecoderChanged += SoundManager_DecoderChanged;
        SoundManager.Error += SoundManager_Error;
        OnStarted(diagnosticTarget);
    }

    public void Stop()
    {
        if (!IsStarted)
            return;

        IsStarted = false;
        SoundManager.DecoderChanged -= SoundManager_DecoderChanged;
        SoundManager.Error -= SoundManager_Error;
        if (_renderTarget != null)
            VideoProcessing.RenderTargets.Remove(_renderTarget);
        _renderTarget = null;
        OnStopped();
    }

    public abstract void Suspend();

    public abstract void Unsuspend();

    protected virtual void OnStarted(IDiagnosticTarget diagnosticTarget)
    {
    }

    protected virtual void OnStopped()
    {
    }

    private void SoundManager_DecoderChanged(object? sender, EventArgs e) => OnPropertyChanged(nameof(IsRequestingAudio));

    private void SoundManager_Error(object? sender, AudioErrorEventArgs e)
    {
        if (SoundManager.Decoder == VideoProcessing.AudioProvider)
            Error?.Invoke(this, new UnknownErrorDescriptor(e.Message));
    }
}
