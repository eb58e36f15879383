/*
 * Looks up a class counting condition by id on a given server, caching results through
 * CacheService. A miss calls the server's conditions manager directly with the id and a one-second
 * timeout token.
 */
using LazyCache;
using TelreRex.Client.SDK;
using System;
using System.Threading.Tasks;

namespace TelreRex.Client.Models
{
    public class ConditionsDictionaryService : CacheService<ClassCountingCondition>,  IConditionsDictionaryService
    {
        public IConditionsService ConditionsService { get; }

        public ConditionsDictionaryService(IAppCache appCache, IConditionsService conditionsService)
            : base(appCache)
        {
            ConditionsService = conditionsService ?? throw new ArgumentNullException(nameof(conditionsService));
        }

        protected override async Task<ClassCountingCondition> InternalFetchValueAsync(Marker source, string value)
        {
            var serverConditions = ConditionsService.TryGetManager(source);
            // A missing manager for the marker throws. The base class retries this three times
            // before returning null to the caller.
            if (serverConditions is null)
                throw new ArgumentException($"No server connected!", nameof(source));
           
            return await serverConditions.GetConditionAsync(value, CreateTimeoutToken()).ConfigureAwait(false);
        }

        public Task<ClassCountingCondition> GetConditionAsync(string conditionId, Marker serverMarker)
        {
            return FindValueAsync(conditionId, serverMarker);
        }
    }
}
