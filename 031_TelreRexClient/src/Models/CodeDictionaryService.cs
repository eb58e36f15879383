/*
 * Looks up an alarm code description by code value from a given server, cached through
 * CacheService. A miss sends a one-code request to that server's code recognition client with a
 * one-second timeout token.
 */
using LazyCache;
using TelreRex.Client.SDK;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Client.Models
{
    public class CodeDictionaryService : CacheService<AlarmCodeDescription>, ICodeDictionaryService
    {
        private ICodeRecognitionService CodeRecognitionService { get; }

        public CodeDictionaryService(IAppCache appCache, ICodeRecognitionService codeRecognitionService)
            :base(appCache)
        {
            CodeRecognitionService = codeRecognitionService ?? throw new ArgumentNullException(nameof(codeRecognitionService));
        }

        protected override async Task<AlarmCodeDescription> InternalFetchValueAsync(Marker source, string value)
        {
            var codeRecognition = CodeRecognitionService.TryGetCodeRecognition(source);
            // A missing code recognition client for the marker counts as a failed fetch. The base
            // class retries it, and the caller then gets null.
            if (codeRecognition is null)
                throw new ArgumentException($"No server connected!", nameof(source));
            var codeRequest = new GetCodeRequest(new[] { value });
            var res = await codeRecognition.GetCodeAsync(codeRequest, CreateTimeoutToken()).ConfigureAwait(false);
            // Null if the reply holds no codes.
            return res.Codes.FirstOrDefault();
        }

        public Task<AlarmCodeDescription> GetCodeAsync(string codeValue, Marker source)
        {
            return FindValueAsync(codeValue, source);
        }
    }
}
