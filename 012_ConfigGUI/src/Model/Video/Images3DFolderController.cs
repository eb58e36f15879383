/*
 * Extends the image-folder player with a 3D overlay and builds its source as an Images3DSource.
 * When depth display is on and a virtual sample is loaded, each frame is passed with that sample
 * to an OverlayDepthProcess before it is shown. SetVirtualData3D loads the sample and stores the
 * update callback, and ResetVirtualData3DAsync disposes them. Both the overlay step and the reset
 * take a one-slot semaphore, waiting up to a second for it.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Types.RasterImage;
using TelreRex.Analytics.Sources;
using RasterType = TelreRex.Analytics.Core.Types.RasterImage.RasterType;

namespace ConfigGUI.Model.Video;

public class Images3DFolderController : ImagesFolderController, I3DVideoController
{
    private OverlayDepthProcess? OverlayDepthProcess { get; set; }
    private RasterImage? VirtualData3D { get; set; }

    private readonly SemaphoreSlim _virtualImageSemaphore = new SemaphoreSlim(1);

    public Images3DFolderController([NotNull] Uri source, IVisualConnector visualLayer, Dispatcher dispatcher, bool isArm)
        : base(source, visualLayer, dispatcher)
    {
    }

    protected override ImagesSource CreateImageSource(Uri source)
    {
        return new Images3DSource(new SourceSection { Uri = source.ToString() });
    }

    protected override async Task<ProcessResult> ProcessDepth(RasterImage image)
    {
        Stopwatch stopwatch = new Stopwatch();
        if (DisplayDepth3d && VirtualData3D != null!)
        {
            await _virtualImageSemaphore.WaitAsync(1000);
            try
            {
                stopwatch.Restart();
                // The sample is checked again after waiting, because a reset may have cleared it
                // between the outer check and acquiring the semaphore.
                if (VirtualData3D != null!) OverlayDepthProcess!.Processing(image, VirtualData3D!);
                stopwatch.Stop();
                // Only the overlay time is measured; the base loop subtracts it from the frame
                // interval.
                return new ProcessResult(stopwatch.Elapsed);
            }
            finally
            {
                _virtualImageSemaphore.Release();
            }
        }
        
        // ProcessResult.Empty has a zero duration, so the base loop deducts nothing from its
        // delay.
        return ProcessResult.Empty;
    }

    public override void SetVirtualData3D(byte[]? sampleData3D, Action<bool> updateAction)
    {
        if (sampleData3D is null) return;

        // A new OverlayDepthProcess is created on every call, even when no sample raster is built
        // because ImageSource is null.
        OverlayDepthProcess = new OverlayDepthProcess();
        if (ImageSource != null!)
            VirtualData3D = ImagesSource.CreateVirtualSample(sampleData3D, RasterType.Rgb24);

        // The callback is cleared again by the reset, after the semaphore has been released.
        UpdateDisplayDepth3d = updateAction;
    }

    public override async Task ResetVirtualData3DAsync()
    {
        await _virtualImageSemaphore.WaitAsync(1000);

        try
        {
            VirtualData3D?.Dispose();
            VirtualData3D = null;
            OverlayDepthProcess = null;   
        }
        finally
        {
            _virtualImageSemaphore.Release();
        }
        
        UpdateDisplayDepth3d = null;
    }
}
