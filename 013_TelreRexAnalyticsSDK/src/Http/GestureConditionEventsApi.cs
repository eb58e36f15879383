/*
 * Wraps two gesture-condition event queries, each sending its request object as a JSON POST
 * through the shared HttpMethods helper. The route, serializer settings and constructor request
 * parameters go to ApiBase, which supplies BaseRoute and JsonSerializerSettings. Each call appends
 * its own path to BaseRoute and passes its own parameters argument and cancellation token straight
 * through, not the parameters given to the constructor.
 */
using TelreRex.Analytics.SDK.HttpApi.ApiCollection;
using Newtonsoft.Json;

using HttpMethods = TelreRex.Analytics.SDK.Http.HttpMethods;

namespace TelreRex.Analytics.SDK.Http;

public class GestureConditionEventsApi(
    string route,
    JsonSerializerSettings jsonSerializerSettings,
    RequestParameters requestParameters,
    HttpMethods httpMethods)
    : ApiBase(route, requestParameters, jsonSerializerSettings)
{
    /// <summary>
    /// Captured from the primary constructor so both query methods send through the same helper
    /// instance.
    /// </summary>
    private readonly HttpMethods httpMethods = httpMethods;

    /// <summary>
    /// 根据客户端的请求查询历史手势事件
    /// </summary>
    /// <param name="request">保存客户端请求的对象</param>
    /// <param name="parameters">参数对象</param>
    /// <param name="cancellationToken">取消操作的标记</param>
    /// <returns>GetGestureConditionEventsResponse</returns>
    public Task<GetGestureConditionEventsResponse> GetEventsAsync(
        GetGestureConditionEventsRequest request,
        RequestParameters parameters,
        CancellationToken cancellationToken)
    {
        // Plain string concatenation: a BaseRoute of "/base" gives "/base/events", so a trailing
        // slash on BaseRoute would produce a double slash.
        var url = BaseRoute + "/events";
        return httpMethods.JsonPostAsync<
            GetGestureConditionEventsRequest,
            GetGestureConditionEventsResponse>(
            request,
            url,
            parameters,
            JsonSerializerSettings,
            cancellationToken);
    }

    /// <summary>
    /// 根据客户端的请求查询历史手势事件
    /// </summary>
    /// <param name="request">保存客户端请求的对象</param>
    /// <param name="parameters">参数对象</param>
    /// <param name="cancellationToken">取消操作的标记</param>
    /// <returns>FindAlarmEventsResponse</returns>
    public Task<FindAlarmEventsResponse> FindEventsAsync(
        FindGestureConditionEventsRequest request,
        RequestParameters parameters,
        CancellationToken cancellationToken)
    {
        // Same concatenation with "/events/find"; the reply is deserialized into the second
        // generic type, so its JSON shape must match that type.
        var url = BaseRoute + "/events/find";
        return httpMethods.JsonPostAsync<
            FindGestureConditionEventsRequest,
            FindAlarmEventsResponse>(
            request,
            url,
            parameters,
            JsonSerializerSettings,
            cancellationToken);
    }
}
