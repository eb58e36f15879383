/*
 * Queues images for storage through a bounded channel drained by one background loop started in
 * the constructor. The loop skips an image whose ID was saved within the last three minutes, using
 * a memory cache. Every dequeued image is released after handling, whether or not it was saved.
 * Reads go straight to the repository. ImagesServiceStub returns empty results and ignores saves.
 */
using System.Threading.Channels;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core.Services;

public class ImagesService : IImagesService, IDisposable
{
    private IImagesRepository StorageService { get; }
    private ILogger<IImagesService> Logger { get; }
    private readonly CancellationTokenSource _cts = new();

    private MemoryCache AlreadySavedImagesCache { get; } = new(new MemoryCacheOptions());

    /// <summary>
    /// Holds up to 3000 images; with the default Wait mode TryWrite returns false when full and the
    /// image is dropped and released.
    /// </summary>
    private readonly Channel<AnalyticsImageData> _channel = Channel.CreateBounded<AnalyticsImageData>(
            new BoundedChannelOptions(3000)
            {
                SingleReader = true, 
                SingleWriter = false,
                AllowSynchronousContinuations = false
            });
    
    public ImagesService([NotNull] IImagesRepository storageService, [NotNull] ILogger<IImagesService> logger) 
    {
        StorageService = storageService ?? throw new ArgumentNullException(nameof(storageService));
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        
        // The returned task is not awaited; the loop keeps reading until Dispose cancels the
        // token.
        ReadChannel(_cts.Token);
    }

    private async Task ReadChannel(CancellationToken cancellationToken)
    {
        // Restarts the enumeration if it ends while the token is still live.
        while (! cancellationToken.IsCancellationRequested)
        {
            await foreach (var imageData in _channel.Reader.ReadAllAsync(cancellationToken))
            {
                try
                {
                    // A missing ID gets a placeholder of false with a one-minute sliding expiry;
                    // true means this loop saved that ID recently.
                    var alreadySaved = await AlreadySavedImagesCache.GetOrCreateAsync(imageData.Image.Id, entry =>
                    {
                        entry.SetSlidingExpiration(TimeSpan.FromMinutes(1));
                        return Task.FromResult(false);
                    });

                    if (!alreadySaved)
                    {
                        await StorageService.SaveImage(imageData, cancellationToken);
                        // Replaces the placeholder with true for 3 minutes, so the same image ID
                        // queued twice within that span is stored once.
                        AlreadySavedImagesCache.Set(imageData.Image.Id, true, TimeSpan.FromMinutes(3));
                    }
                }
                catch(Exception e)
                {
                    // A failed save leaves the ID unmarked, so a later copy with the same ID is
                    // tried again.
                    Logger.LogError(e, e.Message);
                }
                finally
                {
                    // Releases the image whether it was saved, skipped or failed.
                    imageData.Release();
                }
            }
        }
    }
    
    public void SaveImage(AnalyticsImageData data)
    {
        try
        {
            // A write refused because the queue is full or completed drops the image, which is
            // released here.
            if (!_channel.Writer.TryWrite(data))
                data.Release();
        }
        catch(Exception e)
        {
            Logger.LogError(e, e.Message);
        }
    }
    
    public async Task<ImageData> GetImageAsync(Guid guidImageId, CancellationToken cancellationToken = default)
    {
        return await StorageService.GetImageAsync(guidImageId, cancellationToken);
    }
    
    public async Task<ImageData> GetImageAsync(string imageId, CancellationToken cancellationToken = default)
    {
        // Null or blank input throws; any other string that is not a GUID returns ImageData.Empty
        // without calling the repository.
        ArgumentException.ThrowIfNullOrWhiteSpace(imageId);
        var parsed = Guid.TryParse(imageId, out var id);
        if (!parsed)
            return ImageData.Empty;
        return await StorageService.GetImageAsync(id, cancellationToken);
    }
    
    public async Task<IReadOnlyDictionary<Guid, ImageData>> GetImagesAsync(IReadOnlyList<Guid> imageIds, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(imageIds);
        return await StorageService.GetImagesAsync(imageIds, cancellationToken);
    }

    public void Dispose()
    {
        // Cancelling ends the reading loop; completing the writer afterwards makes later TryWrite
        // calls fail, so SaveImage releases those images.
        _cts.Cancel();
        _cts.Dispose(); 
        _channel.Writer.Complete();
    }
}

public class ImagesServiceStub : IImagesService
{
    public Task<ImageData> GetImageAsync(string imageId, CancellationToken cancellationToken)
    {
        return Task.FromResult(ImageData.Empty);
    }

    public Task<IReadOnlyDictionary<Guid, ImageData>> GetImagesAsync(IReadOnlyList<Guid> imageIds, CancellationToken cancellationToken)
    {
        IReadOnlyDictionary<Guid, ImageData> emptyData = new Dictionary<Guid, ImageData>();
        return Task.FromResult(emptyData);
    }

    public void SaveImage(AnalyticsImageData imageData)
    {
    }
}
