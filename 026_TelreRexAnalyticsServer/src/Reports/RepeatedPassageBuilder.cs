using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer.Reports;

/// <summary>
/// Построитель отчетов по событиям неоднократного прохода.
/// </summary>
public class RepeatedPassageBuilder: IRepeatedPassage
{
    /// <summary>
    /// Таймаут запроса.
    /// </summary>
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);
    
    /// <summary>
    /// Сервер серверной аналитики.
    /// </summary>
    private AnalyticsServer Server { get; }

    /// <summary>
    /// Сервис для вызова HTTP-методов.
    /// </summary>
    private Analytics.SDK.Http.AnalyticServiceHttp HttpService { get; }


    /// <summary>
    /// Создает экземпляр <see cref="RepeatedPassageBuilder"/>.
    /// </summary>
    /// <param name="server">Сервер серверной аналитики.</param>
    /// <param name="httpService">Сервис для вызова HTTP-методов.</param>
    public RepeatedPassageBuilder(AnalyticsServer server,
        Analytics.SDK.Http.AnalyticServiceHttp httpService)
    {
        this.Server = server;
        this.HttpService = httpService;
    }

    /// <summary>
    /// Получает последние по дате и времени события неоднократного прохода.
    /// </summary>
    /// <param name="idsTraces">Идентификаторы след проходов, которые надо проверить на предмет нарушения правила.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task<IReadOnlyList<string>> GetRecentRepeatedPassageEventsAsync(IEnumerable<string> idsTraces, CancellationToken cancellationToken)
    {
        // The trace ids are enumerated once here. Images are not requested because only trace ids
        // are read from the answer.
        var request = new Analytics.SDK.GetTracesRequest
        {
            Traces = idsTraces.ToList(),
            WithImages = false
        };
        // The parameters carry only the address and a 10-second timeout, with no user. Exceptions
        // are not wrapped here and reach the caller as thrown.
        var events =
            await this.HttpService.RepeatedPassage.GetPassageExceededEventsAsync(request, GetParameters(),
                cancellationToken);
        // Only the ids of traces the server reports for the passage rule are returned, not the
        // events themselves.
        return events.TraceIds;
    }

    /// <summary>
    /// Параметры запроса.
    /// </summary>
    private Analytics.SDK.Http.RequestParameters GetParameters() =>
        new Analytics.SDK.Http.RequestParameters
        {
            ServerAddress = Server.ServerUri, Timeout = RequestTimeout
        };
}
