/*
 * Keeps images in a process-local memory cache keyed by image ID for 60 minutes and encodes JPEG
 * bytes on every read. An eviction callback releases images that expire, are pushed out by
 * capacity or are replaced.
 */
using Microsoft.Extensions.Caching.Memory;

namespace TelreRex.Analytics.Core.Services;

public class InMemoryImagesService : IImagesService
{
    private readonly MemoryCache _globalCache = new(new MemoryCacheOptions());
    public int CountOfRemovedFromCache { get; set; }

    public int CountInGlobalCache => _globalCache.Count;

    public Task<ImageData> GetImageAsync(string id, CancellationToken cancellationToken)
    {
        // Guid.Parse throws FormatException for a string that is not a GUID.
        return GetImageAsync(Guid.Parse(id), cancellationToken);
    }

    public Task<IReadOnlyDictionary<Guid, ImageData>> GetImagesAsync(IReadOnlyList<Guid> imageIds,
        CancellationToken cancellationToken)
    {
        Dictionary<Guid, ImageData> images = new();
        
        foreach (var id in imageIds)
        {
            // IDs that are missing or hold null are left out, so the result can hold fewer entries
            // than were asked for.
            if (!_globalCache.TryGetValue(id, out AnalyticsImageData analyticsImageData) || analyticsImageData == null)
            {
                continue;
            }
            
            // The JPEG is encoded anew on each read rather than cached.
            var data = analyticsImageData.Image.Image.Value.GetJpeg();
            images[id] = new ImageData(data , 1, DateTime.Now);
        }
        
        IReadOnlyDictionary<Guid, ImageData> imagesData = images;
        return Task.FromResult(imagesData);
    }

    public Task<ImageData> GetImageAsync(Guid id, CancellationToken cancellationToken)
    {
        if (_globalCache.TryGetValue(id, out AnalyticsImageData analyticsImageData) && analyticsImageData != null)
        {
            var data = analyticsImageData.Image.Image.Value.GetJpeg();
            ImageData imageData = new(data, 1, DateTime.Now);
            return Task.FromResult(imageData);
        }

        // A miss returns null rather than ImageData.Empty.
        return Task.FromResult<ImageData>(null);
    }

    public void SaveImage(AnalyticsImageData imageData)
    {
        MemoryCacheEntryOptions options = new()
            { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(60) };
        options.RegisterPostEvictionCallback(Callback);
        // Saving an existing ID replaces the entry; the callback releases the replaced image.
        _globalCache.Set(imageData.Image.Id, imageData, options);
    }

    private static void ReleaseImageData(AnalyticsImageData imageData)
    {
        imageData.ReleaseAction.Invoke();
    }

    private void Callback(object key, object value, EvictionReason reason, object state)
    {
        switch (reason)
        {
            // Expiry, capacity and replacement release the image; explicit removal leaves release
            // to the caller.
            case EvictionReason.Expired:
            case EvictionReason.TokenExpired:
            case EvictionReason.Capacity:
            case EvictionReason.Replaced:
                {
                    // Only a Guid key with an AnalyticsImageData value is released.
                    if (key is Guid guid && value is AnalyticsImageData analyticsImageData)
                    {
                        ReleaseImageData(analyticsImageData);
                    }
                    break;
                }
            
            case EvictionReason.Removed:
                break;
            
            case EvictionReason.None:
                break;
        }
    }
}
