/*
 * Requester for the status link format, which forwards the source link's query string to the API.
 */
using System;
using TelreRex.Analytics.Core.AlarmEvents;

namespace TelreRex.Analytics.Core.Services
{
    public class CovidRequesterV3 : CovidRequesterBase
    {
        protected override Uri RequestUrl => new("https://www.gosuslugi.ru/api/covid-cert-checker/v3/cert/status/");

        public override QrResponseJsonConverter Converter => new QrResponseVerifyV3JsonConverter();

        public CovidRequesterV3(string sourceUrl) : base(sourceUrl)
        {
        }

        /// <summary>
        /// Uri.Query starts with '?', and trimming it leaves a single '?' once UriBuilder sets the
        /// query.
        /// </summary>
        protected override string GetQuery() => SourceUrl.Query.Trim('?');
    }
}
