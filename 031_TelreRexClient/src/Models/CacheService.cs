/*
 * Base for lookup services that fetch one item by string id from a connected server and keep it in
 * the shared LazyCache for two minutes. A derived class supplies InternalFetchValueAsync.
 * FindValueAsync builds a key from the runtime type and the id, and on a miss the cache runs
 * FetchAsync, which makes up to three attempts. Derived fetches take a one-second token from
 * CreateTimeoutToken, linked to this service's lifetime token.
 */
using LazyCache;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// Простейший в реализации сервис кэширования запросов и результатов от
    /// подключенных серверов. 
    /// </summary>
    /// <typeparam name="TResult">Тип стоимого значения.</typeparam>
    public abstract class CacheService<TResult> : IDisposable where TResult : class
    {
        private IAppCache AppCache { get; }
        private readonly Lifetime _lifeTime = new ();
        private CancellationTokenSource _cts;
        private TimeSpan CachePeriod { get; } = TimeSpan.FromMinutes(2);

        protected CacheService(IAppCache appCache)
        {
            AppCache = appCache ?? throw new ArgumentNullException(nameof(appCache));
        }

        /// <summary>
        /// A null or empty id throws before the try block, so the caller sees that error. Any
        /// failure that remains after all retries is swallowed and reported as null.
        /// </summary>
        protected async Task<TResult> FindValueAsync(string value, Marker source)
        {
            if(string.IsNullOrEmpty(value))
                throw new ArgumentException("Empty value is not allowed!", nameof(value));
            try
            {
                var key = GetCacheKey(value);
                return await AppCache.GetOrAddAsync(key, () =>
                    FetchAsync(source, value), CachePeriod).ConfigureAwait(false);
            }
            catch
            {/* ignored*/}

            return null;
        }

        /// <summary>
        /// Создает токен отмены выполнения операции, с учетом глобального токена жизни данного сервиса.
        /// Используется для асинхронных операций.
        /// </summary>
        protected CancellationToken CreateTimeoutToken()
        {
            _cts?.Dispose();
            // Each call gets a fresh one-second window. The previous linked source is disposed
            // first, so only the latest one is held.
            var timeout = new CancellationTokenSource(1000);
            _cts = CancellationTokenSource.CreateLinkedTokenSource(Token, timeout.Token);
            return _cts.Token;
        }

        private CancellationToken Token => _lifeTime.Token;

        private string GetCacheKey(string value)
        {
            // The runtime type keeps derived services apart in the shared cache. For example,
            // CodeDictionaryService with id 7 gives
            // "TelreRex.Client.Models.CodeDictionaryService-7".
            return $"{GetType()}-{value}";
        }

        private async Task<TResult> FetchAsync(Marker source, string value)
        {
            int NUMBER_OF_RETRIES = 3;
            int retryCount = 0;

            while (true)
            {
                retryCount++;
                try
                {
                    return await InternalFetchValueAsync(source, value).ConfigureAwait(false);
                }
                catch
                {
                    // With three attempts allowed, failures on attempts one and two loop again at
                    // once, with no delay. The third failure is rethrown.
                    if(retryCount <  NUMBER_OF_RETRIES)
                        continue;
                    throw;
                }
            }
        }

        private void ForgetValue(string id)
        {
            if (id is null)
                return;
            var key = GetCacheKey(id);
            AppCache.Remove(key);
        }

        protected abstract Task<TResult> InternalFetchValueAsync(Marker source, string value);

        public void Dispose()
        {
            _lifeTime?.Dispose();
            _cts?.Dispose();
        }
    }
}
