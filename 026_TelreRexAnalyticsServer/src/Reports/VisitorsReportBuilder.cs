using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.AnalyticsServer.Reports;

/// <summary>
/// Построитель отчетов по посетителям.
/// </summary>
internal class VisitorsReportBuilder
{
    /// <summary>
    /// Сервер серверной аналитики.
    /// </summary>
    private AnalyticsServer Server { get; }

    /// <summary>
    /// Сервис для вызова HTTP-методов.
    /// </summary>
    private AnalyticServiceHttp HttpService { get; }

    /// <summary>
    /// Кэш максимального числа камер в отчете по посетителям.
    /// </summary>
    private int? _cachedReportCount;

    /// <summary>
    /// Создает экземпляр <see cref="VisitorsReportBuilder"/>.
    /// </summary>
    /// <param name="server">Сервер серверной аналитики.</param>
    /// <param name="httpService">Сервис для вызова HTTP-методов.</param>
    public VisitorsReportBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
        HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
    }

    /// <summary>
    /// Проверяет может ли этот построитель построить данный отчет.
    /// </summary>
    /// <param name="request">Запрос.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task<bool> CanExecuteAsync(VisitorsReportRequest request, CancellationToken cancellationToken)
    {
        try
        {
            // Only a found Visitors limit is cached. A null or empty report list, or a list
            // without Visitors, triggers a new license query on every call. The cached limit is
            // still compared against each new request's channel count.
            if (_cachedReportCount != null)
            {
                return CompareReportDescription(_cachedReportCount.Value);
            }

            // A 2-second timeout bounds the license query. A failure here, timeout included, is
            // wrapped and thrown rather than returned as false.
            var requestParameters = new RequestParameters()
            {
                ServerAddress = Server.ServerUri,
                Timeout = TimeSpan.FromSeconds(2),
                User = Server.ServerUser
            };
            var description = await HttpService.Server.GetServerLicenseInfoAsync(requestParameters, cancellationToken)
                .ConfigureAwait(false);
            var availableReport = description.AvailableReports;

            //Отсутствие интерфейса отчетов в описании акцептует все возможности сервера, что обусловлено безлимитом на функции
            if (availableReport == null ||
                availableReport.Count == 0)
            {
                return true;
            }
            
            // A non-empty report list without a Visitors entry means this report is not available.
            if (!availableReport.TryGetValue(Analytics.SDK.AnalyticsReportType.UniqueReport, out int maxChannel))
            {
                return false;
            }

            _cachedReportCount = maxChannel;
            return CompareReportDescription(_cachedReportCount.Value);
        }
        catch (Exception e)
        {
            throw AnalyticsExceptionEx.WrapException(e, cancellationToken.IsCancellationRequested);
        }

        // For example, a limit of 16 accepts 16 channels and rejects 17.
        bool CompareReportDescription(int maxCount)
        {
            //Лицензия с 0 камер не ограничивает количество камер в запросе
            if (maxCount == 0)
            {
                return true;
            }

            //Количество камер в запросе не превышает допустимое
            return request.Channels.Count <= maxCount;
        }
    }

    /// <summary>
    /// Строит отчет по обнаруженным посетителям.
    /// </summary>
    /// <param name="request">Запрос.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task<UniquePersonReportResponse> GetVisitorsReportAsync(VisitorsReportRequest request,
        CancellationToken cancellationToken)
    {
        try
        {
            var httpRequest = Convert(request);
            // Building the report gets 120 seconds, far longer than the license check.
            var requestParameters = new RequestParameters()
            {
                ServerAddress = Server.ServerUri,
                Timeout = TimeSpan.FromSeconds(120),
                User = Server.ServerUser
            };
            var faceResponse = await HttpService.FaceRecognition.BuildUniquePersonReportAsync(httpRequest,
                requestParameters, cancellationToken).ConfigureAwait(false);
            return Convert(faceResponse);
        }
        catch (Exception e)
        {
            throw AnalyticsExceptionEx.WrapException(e, cancellationToken.IsCancellationRequested);
        }
    }

    /// <summary>
    /// Конвертирует ответ посетителей из представления аналитики к виду ядра прдукта.
    /// </summary>
    /// <param name="response">Ответ об обнаруженных посетителях.</param>
    private UniquePersonReportResponse Convert(Analytics.SDK.UniquePersonReportResponse response)
    {
        // A null Detailed in the response throws NullReferenceException, which is then wrapped.
        // Every appearance is tagged with this server's marker.
        return new UniquePersonReportResponse()
        {
            StartTime = response.StartTime,
            EndTime = response.EndTime,
            Interval = response.Interval,
            Appearances = response.Detailed.Appearances
                .Select(x => RecognitionHelper.ToObjectAppearance(x, Server.Marker)).ToList()
        };
    }

    /// <summary>
    /// Конвертирует запрос посетителей из представления ядра прдукта в вид аналитики.
    /// </summary>
    /// <param name="request">Запрос.</param>
    private static Analytics.SDK.UniquePersonReportRequest Convert(VisitorsReportRequest request)
    {
        // Only exclusion groups are set, and Include stays unset.
        return new Analytics.SDK.UniquePersonReportRequest()
        {
            Cameras = request.Channels
                .Select(x =>
                {
                    // Channels without a marker are dropped, so Cameras can be shorter than
                    // Channels. The license check counts channels, not cameras.
                    var marker = x.GetMarker();
                    if (marker == null)
                    {
                        return null;
                    }

                    return TypeConverters.ConvertMarker(marker);
                })
                .Where(x => x != null)
                .ToArray(),
            Interval = request.Interval,
            StartTime = request.StartTime.AsUnspecified(),
            EndTime = request.EndTime.AsUnspecified(),
            Detailed = request.Detail,
            Groups = new Analytics.SDK.IncludeExcludeRule<string>()
            {
                Exclude = request.ExcludeGroups.ToArray()
            }
        };
    }
}
