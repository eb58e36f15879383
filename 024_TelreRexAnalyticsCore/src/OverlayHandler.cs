/*
 * Supplies overlay frames for a channel's virtual test and picks a 3D or plain overlay media
 * source depending on the video source. SetOverlay stores the source, subscribes to its 3D change
 * event if it has one, and builds the overlay source when the channel has a virtual test id.
 * QueryFrame forwards to that overlay source and returns null until one exists. A 3D change
 * rebuilds the overlay source for the sender, and each created source is added to the shared
 * disposables.
 */
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Services;
using System;
using System.Drawing;

namespace TelreRex.Analytics.Core;

internal class OverlayHandler : IFrameSource
{
    /// <summary>
    /// Kept so the overlay can be rebuilt with the same id and destination when the 3D flag
    /// changes.
    /// </summary>
    private record VirtualTestInfo(string ID, RectangleF Rect);
    
    private readonly CompositeDisposable _disposables;
    private OverlayMediaSource _overlayMediaSource;
    private VirtualTestInfo _virtualTestInfo;
    private IVideoSource _source;
    
    public OverlayHandler(CompositeDisposable disposables)
    {
        _disposables = disposables;
    }

    public void SetOverlay(IVideoSource source, Channel channel)
    {
        _source = source;
        // The subscription happens before the id check, so it stays in place without a virtual
        // test; the event handler then does nothing because _virtualTestInfo is null.
        if (_source is I3DTelreRexSource source3d)
        {
            source3d.Is3DSourceChanged += MediaSourceOnIs3DSourceChanged;
        }
        var virtualTestSection = channel.Source.VirtualTest;
        if (string.IsNullOrEmpty(virtualTestSection?.Id))
        {
            return;
        }

        _virtualTestInfo = new VirtualTestInfo(virtualTestSection.Id, virtualTestSection.Dest);
        SetOverlayMediaSource(_source, _virtualTestInfo);
    }

    public VideoFrame QueryFrame()
    {
        return _overlayMediaSource?.QueryFrame();
    }
    
    private void MediaSourceOnIs3DSourceChanged(object sender, EventArgs e)
    {
        if (_virtualTestInfo != null && sender is IVideoSource source)
            SetOverlayMediaSource(source, _virtualTestInfo);
    }
    
    private void SetOverlayMediaSource(IVideoSource source, VirtualTestInfo virtualTestInfo)
    {
        if (string.IsNullOrEmpty(virtualTestInfo.ID))
            return;
        // The previous overlay source is disposed before its replacement is created.
        _overlayMediaSource?.Dispose();
        _overlayMediaSource = CreateOverlayMediaSource(source, virtualTestInfo.ID, virtualTestInfo.Rect);
        _disposables.Add(_overlayMediaSource);
    }
    
    private static OverlayMediaSource CreateOverlayMediaSource(IVideoSource source, string id, RectangleF dest)
    {
        return Is3D(source) 
            ? new OverlayMediaSource3D(source, id, dest) 
            : new OverlayMediaSource(source, id, dest);
    }    
    
    private static bool Is3D(IVideoSource mediaSource)
    {
        // A TelreRex source counts as 3D only with Is3DSource true, unless it also implements
        // I3DSource; any other I3DSource always does.
        return mediaSource switch
        {
            I3DTelreRexSource { Is3DSource: true } _ => true,
            I3DSource _ => true,
            _ => false
        };
    }

    public void Dispose()
    {
        // The handler is detached through the stored source, so this must run before _source is
        // cleared.
        if (_source is I3DTelreRexSource telreRexSource3D)
        {
            telreRexSource3D.Is3DSourceChanged -= MediaSourceOnIs3DSourceChanged;
        }
        _source = null;
        _overlayMediaSource?.Dispose();
    }
}
