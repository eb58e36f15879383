using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using Catel.Services;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models.Analytics;

/// <summary>
/// Decodes each picture of an event once: every view model that shows the same message gets the
/// same bitmap, made on the UI thread when decoded synchronously. A failed or cancelled decode is
/// not kept.
/// </summary>
internal sealed class CachingBitmapSourceDecoder(IBitmapSourceDecoder decoder, IDispatcherService dispatcherService) : IBitmapSourceDecoder
{
    private readonly ConditionalWeakTable<IVideoMessage, Task<BitmapSource>> _cache = new();

    private IBitmapSourceDecoder Decoder { get; } = decoder ?? throw new ArgumentNullException(nameof(decoder));

    private IDispatcherService DispatcherService { get; } = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));

    public Task<BitmapSource> DecodeAsync(IVideoMessage? encodedImage, TaskFactory bitmapSourceTaskFactory, CancellationToken cancellationToken)
    {
        if (encodedImage is null)
        {
            return Decoder.DecodeAsync(null, bitmapSourceTaskFactory, cancellationToken);
        }

        lock (_cache)
        {
            if (_cache.TryGetValue(encodedImage, out var cached) && !cached.IsFaulted && !cached.IsCanceled)
            {
                return cached;
            }

            var task = Decoder.DecodeAsync(encodedImage, bitmapSourceTaskFactory, cancellationToken);
            _cache.AddOrUpdate(encodedImage, task);
            return task;
        }
    }

    public BitmapSource Decode(IVideoMessage? encodedImage)
    {
        BitmapSource result = null!;
        DispatcherService.Invoke(() => result = Decoder.Decode(encodedImage));
        return result;
    }
}
