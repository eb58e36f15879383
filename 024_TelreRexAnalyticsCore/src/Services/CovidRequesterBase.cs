/*
 * Turns a certificate page link into an API request URI. The constructor accepts only absolute
 * https links. GetApiUri appends the link's last path segment to the subclass's RequestUrl and
 * applies the subclass's query.
 */
using System;
using System.Linq;
using System.Net.Http;
using JetBrains.Annotations;
using TelreRex.Analytics.Core.AlarmEvents;

namespace TelreRex.Analytics.Core.Services
{
    public abstract class CovidRequesterBase
    {
        protected abstract Uri RequestUrl { get; }
        public abstract QrResponseJsonConverter Converter { get; }
        protected Uri SourceUrl { get; }

        protected CovidRequesterBase([NotNull] string sourceUrl)
        {
            // A relative link, a non-https scheme or null lands here, with the source text as the
            // exception message.
            if (!CheckUrlValid(sourceUrl))
                throw new UriFormatException(sourceUrl);

            SourceUrl = new Uri(sourceUrl);
        }

        private static bool CheckUrlValid(string source)
        {
            return Uri.TryCreate(source, UriKind.Absolute, out var result)
                   && result.Scheme == Uri.UriSchemeHttps;
        }

        private string GetCodeNumber()
        {
            return SourceUrl.Segments.Last();
        }

        protected abstract string GetQuery();

        public Uri GetApiUri()
        {
            var id = GetCodeNumber();
            var query = GetQuery();
            
            // Because RequestUrl ends with a slash, a source ending in /verify/abc yields
            // RequestUrl plus "abc", not a replaced segment.
            UriBuilder builder = new(new Uri(RequestUrl, id))
            {
                Query = query
            };

            return builder.Uri;
        }
    }
}
