/*
 * Client for service migrations that lists them, reads one migration's status or report, starts it
 * and cancels it. Unlike ImagesApi, each call takes its RequestParameters as an argument instead
 * of using the instance held by ApiBase, while routes and serializer settings still come from the
 * base. Requests go through the HttpMethods instance passed to the constructor.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.HttpApi.ApiCollection;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.SDK.Http;

public class ServiceMigrationsApi: ApiBase
{
    private readonly HttpMethods _httpMethods;

    [PublicAPI]
    public ServiceMigrationsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings) => _httpMethods = httpMethods;

    [PublicAPI]
    public Task<IReadOnlyList<MigrationData>> GetMigrationsAsync(RequestParameters parameters, CancellationToken cancellationToken) =>
        _httpMethods.JsonGetAsync<IReadOnlyList<MigrationData>>(BaseRoute, parameters, JsonSerializerSettings, cancellationToken);

    [PublicAPI]
    public Task<MigrationDataInfo> GetStatusMigrationAsync(string idMigration, RequestParameters parameters, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}{idMigration}/status";
        return _httpMethods.JsonGetAsync<MigrationDataInfo>(route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [PublicAPI]
    public Task<MigrationDataReport> GetReportMigrationsAsync(string idMigration, RequestParameters parameters, CancellationToken cancellationToken, bool needDetail = false)
    {
        // A bool formats as "True" or "False", so id "m1" gives
        // "{BaseRoute}m1/report?needDetail=False" when needDetail is left at its default.
        var route = $"{BaseRoute}{idMigration}/report" + $"?needDetail={needDetail}";
        return _httpMethods.JsonGetAsync<MigrationDataReport>(route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [PublicAPI]
    public Task<bool> RunMigrationsAsync(string idMigration, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Run and cancel share this route and differ only in their verb: a POST with no body here,
        // and a DELETE in CancelMigrationsAsync.
        var route = $"{BaseRoute}{idMigration}";
        return _httpMethods.PostAsync(route, parameters, cancellationToken);
    }

    [PublicAPI]
    public Task<bool> CancelMigrationsAsync(string idMigration, RequestParameters parameters, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}{idMigration}";
        return _httpMethods.JsonDeleteWithoutContentAsync(route, parameters, JsonSerializerSettings, cancellationToken);
    }
}
