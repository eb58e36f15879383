/*
 * Sends a server restart command, choosing between POST and GET by the server version passed to
 * the constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;

public class CommandsApi : ApiBase
{
    private readonly HttpMethods _httpMethods;
    private readonly Version _version;

    public CommandsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods, Version version)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
        _version = version;
    }

    public Task SendRebootServerAsync(CancellationToken cancellationToken)
    {
        // Resolved against the server address into an absolute Uri, because the GET branch takes a
        // Uri and a timeout instead of a route plus RequestParameters.
        var route = new Uri(RequestParameters.ServerAddress, $"{BaseRoute}/restart");
        // The GET branch's string result is dropped, since the method returns only a Task.
        return ServerFeatures.IsRestartViaPostSupported(_version)
            ? _httpMethods.PostAsync(route.ToString(), RequestParameters, cancellationToken)
            : _httpMethods.HttpGetStringAsync(route, RequestParameters.Timeout, cancellationToken);
    }
}
