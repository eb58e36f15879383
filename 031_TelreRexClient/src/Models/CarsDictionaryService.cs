using System;
using System.Threading.Tasks;
using LazyCache;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.Models;

/// <summary>
/// Caches car details by car ID for two minutes. Failed lookups return null and are not cached.
/// </summary>
public class CarsDictionaryService : ICarsDictionaryService
{
    private readonly Lifetime _lifeTime = new Lifetime();

    public CarsDictionaryService(IAppCache cache, ICarRecognitionService carRecognitionService)
    {
        CarsCache = cache ?? throw new ArgumentNullException(nameof(cache));
        CarRecognitionService = carRecognitionService ?? throw new ArgumentNullException(nameof(carRecognitionService));
    }

    private ICarRecognitionService CarRecognitionService { get; }
    private IAppCache CarsCache {get;}
    private TimeSpan CachePeriod { get; } = TimeSpan.FromMinutes(2);

    public async Task<CarProperties> FindCarAsync(string carID, Marker source)
    {

        // An empty ID would produce the bare key "car-", so it is rejected.
        if (string.IsNullOrEmpty(carID))
            throw new ArgumentException("Empty carID is not allowed!", nameof(carID));

        try
        {
            // The key depends only on carID, so a car already cached from one source is returned
            // for any other source within the cache period.
            string key = GetCacheKey(carID);

            return await CarsCache.GetOrAddAsync(
                key,
                () => FetchCarAsync(source, carID),
                CachePeriod)
                .ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private async Task<CarProperties> FetchCarAsync(Marker source, string carID)
    {
        var carRecognition = CarRecognitionService.TryCarRecognition(source);
        if (carRecognition == null)
            throw new ArgumentException("No server connected!", nameof(source));

        // Two attempts in all: the first failure retries at once, and the second failure is
        // rethrown.
        int retryCount = 0;
        while (true)
        {
            retryCount++;
            try
            {
                return await carRecognition.GetCarAsync(carID, _lifeTime.Token).ConfigureAwait(false);
            }
            catch (Exception)
            {
                if (retryCount >= 2)
                    throw;
            }
        }
    }

    public void ForgetCar(string carID)
    {
        // A null ID is ignored. An empty ID is treated like any other ID here.
        if (carID == null)
            return;
        var key = GetCacheKey(carID);
        CarsCache.Remove(key);
    }

    private static string GetCacheKey(string carID)
        => "car-" + carID;
}
