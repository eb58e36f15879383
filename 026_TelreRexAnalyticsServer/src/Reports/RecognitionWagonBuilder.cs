/*
 * Queries and edits wagon number recognition events on one analytics server through the HTTP
 * service's wagon recognition client. Each public method converts a client-side request into its
 * Analytics.SDK counterpart, sends it with parameters from GetParameters (20-second timeout, user
 * omitted when the server supports JWT), and maps the reply back through one
 * AnalyticsEventConverter. GetRecentEventsAsync chains FindEventsAsync and GetEventsAsync, so
 * fetching the latest events costs two round trips: ids first, then full events. Every public
 * method catches any exception and rethrows it through AnalyticsExceptionEx.WrapException.
 */
using TelreRex.AnalyticsServer.Properties;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer.Reports;

/// <summary>
/// Строит отчеты с маркированными в видеопотоке событиями.
/// </summary>
public class RecognitionWagonBuilder : IWagonRecognition
{
    /// <summary>
    /// Таймаут запроса.
    /// </summary>
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Конвертор событий.
    /// </summary>
    private readonly AnalyticsEventConverter _eventConverter;

    /// <summary>
    /// Текущий сервер.
    /// </summary>
    private AnalyticsServer Server { get; }

    /// <summary>
    /// Http-сервис.
    /// </summary>
    private Analytics.SDK.Http.AnalyticServiceHttp HttpService { get; }

    /// <summary>
    /// Создает экземпляр <see cref="RecognitionWagonBuilder"/>.
    /// </summary>
    /// <param name="server">Сервер серверной аналитики.</param>
    /// <param name="httpService">Http-сервис для управления событиями.</param>
    public RecognitionWagonBuilder(AnalyticsServer server,
        Analytics.SDK.Http.AnalyticServiceHttp httpService)
    {
        // Both dependencies are checked here so later methods can use Server and HttpService
        // without null checks.
        Server = server ?? throw new ArgumentNullException(nameof(server));
        HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
        // The converter is built once for this server and reused for every event conversion below.
        _eventConverter = new AnalyticsEventConverter(server);
    }

    /// <summary>
    /// Получает последние по дате и времени распознаннные события вагонов.
    /// </summary>
    /// <param name="request">Запрос для получения последних событий.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task<GetWagonEventsResponse> GetRecentEventsAsync(LastWagonNumberRecognitionRequest request,
        CancellationToken cancellationToken)
    {
        try
        {
            // Descending order plus Count makes the server return at most Count newest events;
            // number, direction and time filters stay at their defaults.
            var findRequest = new FindWagonEventsRequest()
            {
                Markers = request.Markers,
                Count = request.Count,
                OrderByDescending = true
            };
            var findResponse = await FindEventsAsync(findRequest, cancellationToken).ConfigureAwait(false);
            // The ids found in the first call are fed straight into the second call, which loads
            // the events themselves.
            var getRequest = new GetEventsRequest(findResponse.Ids, true);
            return await GetEventsAsync(getRequest, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // The second argument is always false here, even when the token was cancelled, unlike
            // callers that pass the token's cancellation state.
            throw AnalyticsExceptionEx.WrapException(e, false);
        }
    }

    /// <summary>
    /// Получает события распознавания вагонов.
    /// </summary>
    /// <param name="request">Запрос для получение событий.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task<GetWagonEventsResponse> GetEventsAsync(GetEventsRequest request,
        CancellationToken cancellationToken)
    {
        try
        {
            var httpRequest = Convert(request);
            var events = await HttpService.WagonRecognition
                .GetWagonEventsAsync(httpRequest, GetParameters(), cancellationToken)
                .ConfigureAwait(false);
            // Each raw event is wrapped in ReceivedEvent and converted; Cast throws
            // InvalidCastException if any converted event is not a WagonNumberEvent, and the catch
            // below wraps it, so one such event fails the whole batch.
            return new GetWagonEventsResponse()
            {
                Events = events.Events
                    .Select(x => new ReceivedEvent(x))
                    .Select(x => _eventConverter.Convert(x))
                    .Cast<WagonNumberEvent>()
                    .ToList()
            };
        }
        catch (Exception e)
        {
            throw AnalyticsExceptionEx.WrapException(e, false);
        }
    }

    /// <summary>
    /// Находит идентификаторы событий.
    /// </summary>
    /// <param name="request">Запрос для поиска событий.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task<ObjectAppearanceIdResponse> FindEventsAsync(FindWagonEventsRequest request,
        CancellationToken cancellationToken)
    {
        try
        {
            var httpRequest = Convert(request);
            var findResponse = await HttpService.WagonRecognition
                .FindWagonEventsAsync(httpRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
            // Only the event ids are passed on; the caller loads the events with GetEventsAsync.
            return new ObjectAppearanceIdResponse
            {
                Ids = findResponse.Events,
            };
        }
        catch (Exception e)
        {
            throw AnalyticsExceptionEx.WrapException(e, false);
        }
    }

    /// <summary>
    /// Изменяет данные о событии распознавания вагона.
    /// </summary>
    /// <param name="request">Запрос на изменение события.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task<WagonNumberEvent> EditEventAsync(EditNumberRequest request, CancellationToken cancellationToken)
    {
        try
        {
            try
            {
                // Only number and direction are sent as changes; the direction is mapped to the
                // SDK type by DirectionConverters.
                var modifyWagonEventRequest = new Analytics.SDK.ModifyWagonEventRequest()
                {
                    Event = request.ID,
                    Modify = new()
                    {
                        Number = request.Number,
                        Direction = DirectionConverters.Convert(request.MoveDirection)
                    }
                };
                var modifyResponse = await HttpService.WagonRecognition
                    .ModifyWagonEventAsync(modifyWagonEventRequest, GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                // A null reply is treated as a failed edit rather than returned as null.
                if (modifyResponse is null)
                {
                    throw new Exception("Не удалось изменить данные о событии.");
                }

                // The as cast with ?? makes a conversion result that is not a wagon event raise
                // the same message as a null reply.
                return _eventConverter.Convert(new ReceivedEvent(modifyResponse)) as WagonNumberEvent
                       ?? throw new Exception("Не удалось изменить данные о событии.");
            }
            catch (HttpSendErrorException e) when (e.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                // A BadRequest from the server becomes the same edit-failure message with the HTTP
                // error kept as inner exception; other HTTP errors reach the outer catch
                // unchanged.
                throw new Exception("Не удалось изменить данные о событии.", e);
            }
        }
        catch (Exception e)
        {
            throw AnalyticsExceptionEx.WrapException(e, false);
        }
    }

    /// <summary>
    /// Конвертирует запрос для получения событий.
    /// </summary>
    /// <param name="request">Исходный запрос.</param>
    private static Analytics.SDK.GetWagonEventsRequest Convert(GetEventsRequest request)
    {
        // Only the event ids and the images flag are carried over.
        return new Analytics.SDK.GetWagonEventsRequest()
        {
            Events = request.Ids,
            WithImages = request.WithImages
        };
    }

    /// <summary>
    /// Конвертирует запрос для поиска событий.
    /// </summary>
    /// <param name="request">Исходный запрос.</param>
    private static Analytics.SDK.FindWagonEventsRequest Convert(FindWagonEventsRequest request)
    {
        var numberRule = BuilderHelper.ConvertToRule(request.Number);
        // The single requested direction is wrapped in a one-element array, so the rule matches
        // just that direction.
        var movingRule = BuilderHelper.CreateDirectionsRule(new[] { request.Direction });
        // Each client marker is mapped through TypeConverters.ConvertMarker, keeping the list in
        // request order.
        return new Analytics.SDK.FindWagonEventsRequest()
        {
            StartTime = request.StartTime.AsUnspecified(),
            EndTime = request.EndTime.AsUnspecified(),
            Count = request.Count,
            Filters = new()
            {
                Numbers = numberRule,
                Directions = movingRule
            },
            Markers = request.Markers.Select(x => TypeConverters.ConvertMarker(x)).ToList(),
            OrderByDescending = request.OrderByDescending
        };
    }

    /// <summary>
    /// Параметры запроса.
    /// </summary>
    private RequestParameters GetParameters() => this.Server.GetParameters(RequestTimeout);
}
