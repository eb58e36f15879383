/*
 * Holds the route, JSON settings and default RequestParameters that each API class reads when
 * building requests. Only requestParameters is null-checked; the route and serializer settings are
 * stored as given.
 */
using System;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    public abstract class ApiBase
    {
        protected ApiBase(string route, RequestParameters requestParameters, JsonSerializerSettings jsonSerializerSettings)
        {
            BaseRoute = route;
            JsonSerializerSettings = jsonSerializerSettings;
            RequestParameters = requestParameters ?? throw new ArgumentNullException(nameof(requestParameters));
        }

        protected string BaseRoute { get; }
        protected JsonSerializerSettings JsonSerializerSettings { get; }
        
        protected RequestParameters RequestParameters { get; }
    }
}
