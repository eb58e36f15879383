/*
 * Fetches a code group by id from a given server's code recognition client and caches it through
 * CacheService. Each miss requests only that one id, under a one-second timeout token.
 */
using LazyCache;
using TelreRex.Client.SDK;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Client.Models
{
    public class CodeGroupsDictionaryService : CacheService<CodesGroup>, ICodeGroupsDictionaryService
    {
        private ICodeRecognitionService CodeRecognitionService { get; }

        public CodeGroupsDictionaryService(IAppCache cache, ICodeRecognitionService codeRecognitionService)
            : base(cache)
        {
            CodeRecognitionService = codeRecognitionService ?? throw new ArgumentNullException(nameof(codeRecognitionService));
        }

        protected override async Task<CodesGroup> InternalFetchValueAsync(Marker source, string value)
        {
            var codeRecognition = CodeRecognitionService.TryGetCodeRecognition(source);
            // A server without a code recognition client throws here. After the base class's three
            // attempts, FindValueAsync turns this into null.
            if (codeRecognition is null)
                throw new ArgumentException($"No server connected!", nameof(source));
            var codeGroupRequest = new GetCodeGroupRequest(new[] { value });
            var res = await codeRecognition.GetCodeGroupsAsync(codeGroupRequest, CreateTimeoutToken()).ConfigureAwait(false);
            // Only the first group of the reply is kept, and an empty reply gives null.
            return res.Groups.FirstOrDefault();
        }

        public Task<CodesGroup> GetCodeGroupsAsync(string codeGroupID, Marker source)
        {
            return FindValueAsync(codeGroupID, source);
        }
    }
}
