/*
 * Delivers decoded frames to a render target by queuing each update on a WPF Dispatcher at Render
 * priority. It picks the image holder type for the base renderer, builds FrameRenderingData from
 * the holder's image and the frame's statistics on the dispatcher thread, and times the gap
 * between consecutive deliveries.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Play.Decoding;
using TelreRex.Play.Rendering.Images;
using TelreRex.Play.Video;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TelreRex.Play.Rendering
{
  /// <summary>
  /// Image render для прокидывания фрейма с использованием Dispatcher'а
  /// </summary>
  // ReSharper disable once UnusedType.Global
  [UsedImplicitly]
  public class DispatcherRenderer : BaseFrameRenderer<BitmapSource>
  {
    // ReSharper disable once InconsistentNaming
    protected Dispatcher Dispatcher { get; }
   
    /// <summary>
    /// Measures the time between frame updates on the dispatcher; it is restarted in each callback,
    /// so the first delay counts from construction.
    /// </summary>
    protected readonly Stopwatch _delayWatch = Stopwatch.StartNew();

    public DispatcherRenderer([NotNull] Dispatcher dispatcher, [NotNull] IVideoStatisticAccumulator videoStatisticAccumulator, bool useSafeRender)
      : base(videoStatisticAccumulator, GetImageHolder(useSafeRender))
    {
      Dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
    }

    public override IImageHolder<BitmapSource> CreateHolder()
    {
      // Extra holders are always the plain ImageHolder, whatever useSafeRender was.
      return GetImageHolder(false);
    }

    private static IImageHolder<BitmapSource> GetImageHolder(bool useSafeRender)
    {
      if(useSafeRender)
        return new SafeMmfImageHolder();
      return new ImageHolder();
    }

    protected override Task RenderFrameOnTargetAsync(IImageHolder<BitmapSource> frameImage, IRenderTarget<BitmapSource> renderTarget, IDecodedFrame frameData, CancellationToken cancellationToken)
    {
      cancellationToken.ThrowIfCancellationRequested();
      // Reading frameImage.Image inside the callback means the holder's bitmap is created or
      // refreshed on the dispatcher thread. The returned task finishes when the callback has run,
      // and cancelling before then aborts the queued operation.
      var task = Dispatcher.InvokeAsync(() => 
      {
        frameData.RenderingStatistic.Delay = _delayWatch.Elapsed;

        _delayWatch.Restart();

        var frameRenderingData = new FrameRenderingData<BitmapSource>
        {
          Image = frameImage.Image,
          OriginalImageSize = frameData.OriginalFrameSize,
          VideoStatistic = VideoStatisticAccumulator.GetVideoStatistic(),
          RenderingStatistic = frameData.RenderingStatistic,
          DecodingStatistic = frameData.DecodingStatistic,
          FrameSourceStatistic = frameData.FrameSourceStatistic,
          FrameTimestamp = frameData.RawFrame.Timestamp,
          HasAlarm = frameData.RawFrame.HasAlarm,
          IsKeyFrame = frameData.RawFrame.IsKeyFrame,
          Tag = frameData.RawFrame.Tag
        };
        renderTarget.Update(frameRenderingData);
      }, DispatcherPriority.Render, cancellationToken);

      return task.Task;
    }
  }
}
