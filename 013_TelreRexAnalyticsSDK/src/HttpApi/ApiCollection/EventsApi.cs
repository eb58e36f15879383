/*
 * Searches and lists events and builds counter, heat map and device activity reports by posting
 * JSON requests to routes formed from one base route. Sub-routes are appended with no separator,
 * so the base has to end with a slash, and plain event listing posts to the base itself. Obsolete
 * overloads take RequestParameters on each call, current ones use those stored by ApiBase, and the
 * device activity report has only the current form.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;

public class EventsApi : ApiBase
{
    private readonly HttpMethods _httpMethods;

    public EventsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<FindEventsResponse> FindEventsAsync(FindEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // With a base of "api/events/" this gives "api/events/find"; without the trailing slash it
        // would read "api/eventsfind".
        var route = $"{BaseRoute}find";
        return _httpMethods.JsonPostAsync<FindEventsRequest, FindEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<GetEventsResponse> GetEventsAsync(GetEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonPostAsync<GetEventsRequest, GetEventsResponse>(request, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<CounterReport> GetCounterReportAsync(DateTime date, string channelID, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Keeps the clock reading but drops any Utc or Local marker, so the serializer sees a
        // value with no zone attached.
        date = DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
        // The window is one day long in one-hour steps and starts at the given time, which is not
        // rounded. A midnight date gives a window that ends at the next midnight and splits into
        // 24 intervals, while 10:30 gives a window from 10:30 to 10:30 on the following day.
        var request = new CounterReportRequest { DateTimeFrom = date, DateTimeTo = date.AddDays(1), Interval = TimeSpan.FromHours(1), ChannelID = channelID };
        var route = $"{BaseRoute}report/counter/";
        return _httpMethods.JsonPostAsync<CounterReportRequest, CounterReport>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<HeatMapReport> GetHeatMapReportAsync(HeatMapReportRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}report/heatmap/";
        return _httpMethods.JsonPostAsync<HeatMapReportRequest, HeatMapReport>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<FindEventsResponse> FindEventsAsync(FindEventsRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}find";
        return _httpMethods.JsonPostAsync<FindEventsRequest, FindEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<GetEventsResponse> GetEventsAsync(GetEventsRequest request, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonPostAsync<GetEventsRequest, GetEventsResponse>(request, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<CounterReport> GetCounterReportAsync(DateTime date, string channelID, CancellationToken cancellationToken)
    {
        // Uses the same one-day window and zone handling as the obsolete overload above.
        date = DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
        var request = new CounterReportRequest { DateTimeFrom = date, DateTimeTo = date.AddDays(1), Interval = TimeSpan.FromHours(1), ChannelID = channelID };
        var route = $"{BaseRoute}report/counter/";
        return _httpMethods.JsonPostAsync<CounterReportRequest, CounterReport>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<HeatMapReport> GetHeatMapReportAsync(HeatMapReportRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}report/heatmap/";
        return _httpMethods.JsonPostAsync<HeatMapReportRequest, HeatMapReport>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    /// <summary>
    /// Posts to "&lt;base&gt;report/device/"; unlike the other reports, it has no obsolete overload
    /// that takes per-call parameters.
    /// </summary>
    public Task<DeviceActivityReport> GetDeviceActivityReportAsync(DeviceActivityReportRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}report/device/";
        return _httpMethods.JsonPostAsync<DeviceActivityReportRequest, DeviceActivityReport>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }
}
