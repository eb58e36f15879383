/*
 * Looks up one AlarmCodeDetailed record by value with a GET to "<base>/<value>". It comes in an
 * obsolete form that takes RequestParameters on each call and a current form that uses the stored
 * ones.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;

public class CodeRecognizedApi : ApiBase
{
    private readonly HttpMethods _httpMethods;

    public CodeRecognizedApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<AlarmCodeDetailed> ReadAsync(string value, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The value is placed into the path as given, after a slash, so a base of "api/alarm_code"
        // and a value of "A1" yield "api/alarm_code/A1".
        return _httpMethods.JsonGetAsync<AlarmCodeDetailed>($"{BaseRoute}/{value}", parameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<AlarmCodeDetailed> ReadAsync(string value, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonGetAsync<AlarmCodeDetailed>($"{BaseRoute}/{value}", RequestParameters, JsonSerializerSettings, cancellationToken);
    }
}
