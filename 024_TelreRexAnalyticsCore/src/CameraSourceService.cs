/*
 * Keeps one camera image provider per channel ID, all sharing a single named HttpClient created
 * from the factory. Register connects a provider before storing it and disposes any provider it
 * replaces. Remove and Dispose release providers, and Dispose also releases the shared client.
 */
using System.Collections.Concurrent;

namespace TelreRex.Analytics.Core;

public class CameraSourceService : ICameraSourceService
{
    private readonly HttpClient _httpClient;
    private readonly ConcurrentDictionary<int, ICameraImageProvider> _sources = new();

    public CameraSourceService(IHttpClientFactory httpClientFactory)
    {
        _httpClient = httpClientFactory.CreateClient("CameraSourceHttpClient");
    }

    public void Register(int channelID, ICameraImageProvider imageProvider)
    {
        imageProvider.InitializeConnection(_httpClient);
        // Registering a channel again disposes the old provider, so its keep-alive timer stops.
        _sources.AddOrUpdate(channelID, imageProvider, (_, oldSource) =>
        {
            oldSource.Dispose();

            return imageProvider;
        });
    }

    public void Remove(int channelID)
    {
        if (_sources.TryRemove(channelID, out var source)) source.Dispose();
    }

    public ICameraImageProvider? Find(int channelID)
    {
        if (!_sources.TryGetValue(channelID, out var provider)) return null;


        return provider;
    }

    public void Dispose()
    {
        foreach (var (_, provider) in _sources)
            provider.Dispose();

        _sources.Clear();

        _httpClient.Dispose();
    }
}
