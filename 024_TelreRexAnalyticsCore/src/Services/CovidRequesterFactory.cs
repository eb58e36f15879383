/*
 * Picks the requester subclass for a certificate link by matching it against a fixed table of
 * prefixes, one per supported link format. It then builds that subclass from the full link.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Services
{
    public class CovidRequesterFactory
    {
        private const string BaseServerUrl = @"https://www.gosuslugi.ru/";
        private const string BaseUrlV1 = BaseServerUrl + @"vaccine/cert/verify/";
        private const string BaseUrlV3 = BaseServerUrl + @"covid-cert/status/";
        private const string BaseUrlV4 = BaseServerUrl + @"covid-cert/verify/";

        private static readonly Dictionary<string, Func<string, CovidRequesterBase>> CovidRequesters = new()
        {
            [BaseUrlV1] = source => new CovidRequesterV1(source),
            [BaseUrlV3] = source => new CovidRequesterV3(source),
            [BaseUrlV4] = source => new CovidRequesterV4(source),
        };

        public static CovidRequesterBase Create(string url)
        {
            foreach (var requester in CovidRequesters)
            {
                // No prefix is the start of another, so at most one matches and the table order
                // doesn't matter. An unmatched link falls through to the throw.
                if (url.StartsWith(requester.Key))
                    return requester.Value(url);
            }

            throw new ArgumentNullException($"Unknown url {url}!");
        }
    }
}
