/*
 * Reuses the V3 requester unchanged except for the check endpoint, which points at version 4, and
 * the converter, which reads V4 responses.
 */
using System;
using Newtonsoft.Json;
using TelreRex.Analytics.Core.AlarmEvents;

namespace TelreRex.Analytics.Core.Services;

public class CovidRequesterV4(string sourceUrl) : CovidRequesterV3(sourceUrl)
{
    protected override Uri RequestUrl => new ("https://www.gosuslugi.ru/api/covid-cert/v4/cert/check/");
    
    public override QrResponseJsonConverter Converter => new QrResponseVerifyV4JsonConverter();
}
