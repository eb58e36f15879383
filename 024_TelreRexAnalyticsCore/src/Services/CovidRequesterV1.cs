/*
 * Requester for the verify link format: the link's last segment goes to its verify endpoint with
 * an empty query, and the V1 converter reads replies.
 */
using System;
using TelreRex.Analytics.Core.AlarmEvents;

namespace TelreRex.Analytics.Core.Services
{
    public class CovidRequesterV1 : CovidRequesterBase
    {
        protected override Uri RequestUrl => new("https://www.gosuslugi.ru/api/vaccine/v1/cert/verify/");
        
        public override QrResponseJsonConverter Converter => new QrResponseVerifyV1JsonConverter();

        public CovidRequesterV1(string sourceUrl) : base(sourceUrl)
        {
        }

        protected override string GetQuery() => string.Empty;
    }
}
