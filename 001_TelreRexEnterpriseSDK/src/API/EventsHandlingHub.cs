using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.SDK.Core;
using static TelreRex.Enterprise.SDK.API.UsersApi;
using TelreRex.Client.ViewModels;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Хаб для операторских интерфейсов обработки событий.
/// </summary>
public class EventsHandlingHub : IAsyncDisposable
{
    /// <summary>
    /// Путь к хабу обработки событий.
    /// </summary>
    public const string UriPath = "/hub/EventsHandling";

    /// <summary>
    /// This value stands in for the operator when a record arrives without one, so the non-null
    /// Operator members of notifications are always filled.
    /// </summary>
    private static readonly UserDescription OperatorStub = new(
        new UserId(Guid.Empty),
        UserName.Empty);

    private readonly HubConnection _hub;
    
    private readonly List<IDisposable> _handlers;
    /// <summary>
    /// Set to 1 once disposal begins, and never reset.
    /// </summary>
    private int _disposed;

    private EventsHandlingHub(HubConnection hub, Action<string> onError)
    {
        _hub = hub;
        // The subscriptions are kept so that DisposeAsync can remove them. Apart from Error, each
        // handler ignores its payload. Status changes reach callers through StreamEvents, not
        // through these callbacks.
        _handlers =
        [
            _hub.On("Error", onError),
            _hub.On<EventMarkedAsFalseNotification>("EventMarkedAsFalse", (@event) => { }),
            _hub.On<EventMarkedAsDoubleNotification>("EventMarkedAsDouble", (@event) => { }),
            _hub.On<CapturedEventNotification>("EventCaptured", (@event) => { }),
            _hub.On<ReleasedEventNotification>("EventReleased", (@event) => { }),
            _hub.On<ProcessingEventNotification>("EventProcessing", (@event) => { }),
            _hub.On<HandledEventNotification>("EventHandled", (@event) => { }),
            _hub.On<ExpiredEventNotification>("EventExpired", (@event) => { }),
            _hub.On<EscalatedEventNotification>("EventEscalated", (@event) => { }),
            _hub.On<PushedOutEventNotification>("EventPushedOut", (@event) => { }),
        ];
    }

    /// <inheritdoc />
    public async ValueTask DisposeAsync()
    {
        // Only the first call gets past this check, so repeated or concurrent calls do nothing and
        // return at once. The connection is stopped before the handlers are removed, so no handler
        // runs on a half-torn-down object. Only after that is the connection disposed.
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
        {
            return;
        }

        await _hub.StopAsync();
        _handlers.ForEach(h => h.Dispose());
        _handlers.Clear();
        await _hub.DisposeAsync();
    }

    /// <summary>
    /// Создать хаб с авторизацией по JWT.
    /// </summary>
    /// <param name="uri">Базовый адрес сервера вебификации.</param>
    /// <param name="accessTokenProvider">Источник токена авторизации.</param>
    /// <param name="configure">Хак конфигурации клиента.</param>
    /// <param name="onError">Обработчик получения ошибки от сервера.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public static Task<EventsHandlingHub> CreateWithJWTAuthenticationAsync(
        Uri uri,
        Func<Task<string?>> accessTokenProvider,
        Func<IHubConnectionBuilder, IHubConnectionBuilder> configure,
        Action<string> onError,
        CancellationToken cancellationToken)
    {
        // The token provider is invoked by the connection whenever it needs a token, including on
        // reconnect. It is not invoked only once at creation.
        return CreateInternalAsync(uri, options => options.AccessTokenProvider = accessTokenProvider, configure,
            onError,
            cancellationToken);
    }

    private static async Task<EventsHandlingHub> CreateInternalAsync(Uri uri,
        Action<HttpConnectionOptions> configureHttp,
        Func<IHubConnectionBuilder, IHubConnectionBuilder> configure,
        Action<string> onError,
        CancellationToken cancellationToken)
    {
        var uriBuilder = new UriBuilder(uri)
        {
            Path = UriPath
        };

        var builder = new HubConnectionBuilder().WithUrl(uriBuilder.Uri, configureHttp)
            .AddJsonProtocol(options =>
            {
                // Enums travel as their names under the JSON protocol, so the names of
                // HandlingEventKind and ServerKind must match the server's names.
                options.PayloadSerializerOptions.Converters.Add(new JsonStringEnumConverter());
            })
            .AddMessagePackProtocol();

        // The caller's hook runs after the JSON and MessagePack protocols are added, so it can add
        // to or replace them. The connection is built from the builder it returns.
        builder = configure(builder);

        var hub = builder.Build();
        var result = new EventsHandlingHub(hub, onError);

        // The object is built and its handlers registered before the connection starts. This way
        // no server message is missed between start and subscription. If StartAsync throws or is
        // cancelled, the exception propagates and the built connection is not disposed here.
        await hub.StartAsync(cancellationToken);

        return result;
    }

    /// <summary>
    /// Вид обработки события.
    /// </summary>
    public enum HandlingEventKind
    {
        /// <summary>
        /// Новый
        /// </summary>
        New,

        /// <summary>
        /// Объявлен ложным
        /// </summary>
        MarkedAsFalse,

        /// <summary>
        /// Объявлен сдвоенным
        /// </summary>
        MarkedAsDouble,

        /// <summary>
        /// Захвачен
        /// </summary>
        Captured,

        /// <summary>
        /// Освобождён
        /// </summary>
        Released,

        /// <summary>
        /// Обработка начата
        /// </summary>
        Processing,

        /// <summary>
        /// Обработка выполнена
        /// </summary>
        Handled,

        /// <summary>
        /// Просрочен
        /// </summary>
        Expired,

        /// <summary>
        /// Отеск
        /// </summary>
        Escalated,

        /// <summary>
        /// Вытесен
        /// </summary>
        PushedOut
    }

    /// <summary>
    /// Вид источника обработки.
    /// </summary>
    public enum ServerKind
    {
        /// <summary>
        /// Сервер доминирования.
        /// </summary>
        Domination,

        /// <summary>
        /// Сервер аналитики.
        /// </summary>
        Analytics
    }

    /// <summary>
    /// Описание источника обработки события в формате DTO.
    /// </summary>
    /// <param name="ServerKind">Вид сервера-источника ошибки.</param>
    /// <param name="ServerId">Сервер-источник ошибки.</param>
    /// <param name="ChannelIndex">Номер источника на сервере.</param>
    /// <param name="ChannelName">Имя источника на сервере.</param>
    public record SourceDescriptionDTO(
        ServerKind ServerKind,
        string ServerId,
        uint ChannelIndex,
        string ChannelName);

    /// <summary>
    /// Описание события обработки в формате DTO.
    /// </summary>
    /// <param name="Kind">Вид обработки события.</param>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    /// <param name="EscalateTime">Интервал высвечивания.</param>
    /// <param name="Source">Источник события (канал детектора).</param>
    /// <param name="EventId">Идентификатор события на аналитике.</param>
    /// <param name="EventKind">Вид события на аналитике.</param>
    /// <param name="Trigger">Тригтер, сгенерировавший событие.</param>
    /// <param name="Severity">Категория события.</param>
    /// <param name="ToDoListId">Идентификатор назначенного алгоритма.</param>
    /// <param name="Operator">Оператор подтверждавший ложное событие.</param>
    /// <param name="OperatorComment">Комментарий оператора подтвердившего ложное событие.</param>
    public record HandlingEventDTO(
        HandlingEventKind Kind,
        HandlingEventId Id,
        DateTime TimeStamp,
        TimeSpan? EscalateTime,
        SourceDescriptionDTO Source,
        AnalyticsEventId EventId,
        AnalyticsEventKind EventKind,
        TriggerIdentity Trigger,
        HandlingEventSeverity Severity,
        ToDoListId? ToDoListId,
        UserDescription? Operator,
        string? OperatorComment
    );

    /// <summary>
    /// Описание источника обработки события.
    /// </summary>
    /// <param name="ServerId">Сервер-источник ошибки.</param>
    /// <param name="ChannelIndex">Номер источника на сервере.</param>
    /// <param name="ChannelName">Имя источника на сервере.</param>
    public record SourceDescription(
        IServerId ServerId,
        uint ChannelIndex,
        string ChannelName);

    /// <summary>
    /// Описание события.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    /// <param name="Source">Источник события (канал детектора).</param>
    /// <param name="EventId">Идентификатор события на аналитике.</param>
    /// <param name="EventKind">Вид события на аналитике.</param>
    /// <param name="Trigger">Тригтер, сгенерировавший событие.</param>
    /// <param name="Severity">Категория события.</param>
    /// <param name="EscalateTime">Интервал высвечивания.</param>
    /// <param name="ToDoListId">Идентификатор назначенного алгоритма.</param>
    public record NewEventDescription(
        HandlingEventId Id,
        DateTime TimeStamp,
        SourceDescription Source,
        AnalyticsEventId EventId,
        AnalyticsEventKind EventKind,
        TriggerIdentity Trigger,
        HandlingEventSeverity Severity,
        TimeSpan? EscalateTime,
        ToDoListId? ToDoListId
    ) : IEventBaseInfo;

    /// <summary>
    /// Полное описание события обработки: событие и список уведомлений.
    /// </summary>
    /// <param name="NewEventDescription">События.</param>
    /// <param name="Notifications">Уведомления.</param>
    public record EventFullDescription(
        NewEventDescription NewEventDescription,
        IReadOnlyList<EventNotification> Notifications);

    /// <summary>
    /// Базовые характеристики события обработки.
    /// </summary>
    public interface IEventBaseInfo
    {
        /// <summary>
        /// Идентификатор обработки события.
        /// </summary>
        HandlingEventId Id { get; }

        /// <summary>
        /// Отметка времени.
        /// </summary>
        DateTime TimeStamp { get; }
    }

    /// <summary>
    /// Уведомление о событии обработки.
    /// </summary>
    public abstract record EventNotification(
        HandlingEventId Id,
        DateTime TimeStamp
    ) : IEventBaseInfo;

    /// <summary>
    /// Уведомление о событии, объявленным ложным.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="Operator">Оператор подтверждавший ложное событие.</param>
    /// <param name="OperatorComment">Комментарий оператора подтвердившего ложное событие.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    public record EventMarkedAsFalseNotification(
        HandlingEventId Id,
        DateTime TimeStamp,
        UserDescription Operator,
        string OperatorComment
    ) : EventNotification(Id, TimeStamp);

    /// <summary>
    /// Уведомление о событии, объявленным сдвоенным.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="Operator">Оператор подтверждавший сдвоенное событие.</param>
    /// <param name="OperatorComment">Комментарий оператора подтвердившего сдвоенное событие.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    public record EventMarkedAsDoubleNotification(
        HandlingEventId Id,
        DateTime TimeStamp,
        UserDescription Operator,
        string OperatorComment
    ) : EventNotification(Id, TimeStamp);

    /// <summary>
    /// Уведомление о захвате события.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="Operator">Оператор захвативший событие.</param>
    /// <param name="OperatorComment">Комментарий оператора захватившего событие.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    public record CapturedEventNotification(
        HandlingEventId Id,
        DateTime TimeStamp,
        UserDescription Operator,
        string OperatorComment
    ) : EventNotification(Id, TimeStamp);

    /// <summary>
    /// Уведомление об освобождении события аналитики.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="Source">Источник события (канал детектора).</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    /// <param name="EventId">Идентификатор события на аналитике.</param>
    /// <param name="EventKind">Вид события на аналитике.</param>
    /// <param name="Trigger">Тригтер, сгенерировавший событие.</param>
    /// <param name="Severity">Категория события.</param>
    /// <param name="EscalateTime">Интервал высвечивания.</param>
    /// <param name="ToDoListId">Идентификатор назначенного алгоритма.</param>
    /// <param name="Operator">Оператор Освободивший событие.</param>
    /// <param name="OperatorComment">Комментарий оператора освободившего событие.</param>
    public record ReleasedEventNotification(
        HandlingEventId Id,
        DateTime TimeStamp,
        SourceDescription Source,
        AnalyticsEventId EventId,
        AnalyticsEventKind EventKind,
        TriggerIdentity Trigger,
        HandlingEventSeverity Severity,
        TimeSpan? EscalateTime,
        ToDoListId? ToDoListId,
        UserDescription Operator,
        string OperatorComment
    ) : EventNotification(Id, TimeStamp);

    /// <summary>
    /// Уведомление о начале обработки.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="Operator">Оператор начавший обработку.</param>
    /// <param name="OperatorComment">Комментарий оператора начавший обработку.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    public record ProcessingEventNotification(
        HandlingEventId Id,
        DateTime TimeStamp,
        UserDescription Operator,
        string OperatorComment
    ) : EventNotification(Id, TimeStamp);

    /// <summary>
    /// Уведомление о выполнении обработки события.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="Operator">Оператор завершивший обработку.</param>
    /// <param name="OperatorComment">Комментарий оператора завершившего обработку.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    public record HandledEventNotification(
        HandlingEventId Id,
        DateTime TimeStamp,
        UserDescription Operator,
        string OperatorComment
    ) : EventNotification(Id, TimeStamp);

    /// <summary>
    /// Уведомление о просрочке обработки события.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    public record ExpiredEventNotification(
        HandlingEventId Id,
        DateTime TimeStamp
    ) : EventNotification(Id, TimeStamp);

    /// <summary>
    /// Уведомление об отеске обработки события.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    public record EscalatedEventNotification(
        HandlingEventId Id,
        DateTime TimeStamp
    ) : EventNotification(Id, TimeStamp);

    /// <summary>
    /// Уведомление о вытеске обработки события очередным событием.
    /// </summary>
    /// <param name="Id">Идентификатор обработки события.</param>
    /// <param name="TimeStamp">Отметка времени.</param>
    public record PushedOutEventNotification(
        HandlingEventId Id,
        DateTime TimeStamp
    ) : EventNotification(Id, TimeStamp);

    /// <summary>
    /// Получить новые генерируемые события.
    /// </summary>
    /// <param name="historyDepth">Глубина предварительной истории потока, в сотнях миллисекунд.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async IAsyncEnumerable<IEventBaseInfo> StreamEvents(int historyDepth,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // The hub method name is taken from nameof, so renaming this method changes the name sent
        // to the server. The same applies to every other method below that passes nameof to the
        // hub.
        var dtos = _hub.StreamAsync<HandlingEventDTO>(nameof(StreamEvents), historyDepth, cancellationToken);
        // The enumerator is disposed when the caller stops enumerating, which ends the server
        // stream. Cancellation reaches the server through the token passed to StreamAsync. The
        // EnumeratorCancellation attribute lets a token given to WithCancellation flow into it as
        // well.
        await using var enumerator = dtos.GetAsyncEnumerator();
        while (await enumerator.MoveNextAsync())
        {
            var dto = enumerator.Current;
            // A record whose source server Id cannot be parsed for its server kind is dropped
            // silently. The stream then continues with the next record, and the enumeration is not
            // ended.
            if (!TryConvert(dto.Source, out var source))
            {
                continue;
            }

            // Kind values outside the switch arms give null and are skipped below, so the stream
            // only ever yields the record types listed here. New records come out as
            // NewEventDescription, and every other kind as an EventNotification subtype.
            IEventBaseInfo? notification = dto.Kind switch
            {
                HandlingEventKind.New => new NewEventDescription(dto.Id, dto.TimeStamp, source, dto.EventId,
                    dto.EventKind, dto.Trigger, dto.Severity, dto.EscalateTime, dto.ToDoListId),
                HandlingEventKind.MarkedAsFalse => ToFalse(dto),
                HandlingEventKind.MarkedAsDouble => ToDouble(dto),
                HandlingEventKind.Captured => ToCaptured(dto),
                HandlingEventKind.Released => ToReleased(dto, source),
                HandlingEventKind.Processing => ToProcessing(dto),
                HandlingEventKind.Handled => ToHandled(dto),
                HandlingEventKind.Expired => ToExpired(dto),
                HandlingEventKind.Escalated => ToEscalated(dto),
                HandlingEventKind.PushedOut => ToPushedOut(dto),
                _ => null
            };
            // Records that map to no known kind produce no output, so a single odd record does not
            // end the stream.
            if (notification != null)
            {
              yield return notification;   
            }
        }
    }

    /// <summary>
    /// Получить необработанные события с указанной даты-времени.
    /// </summary>
    /// <param name="startTime">Дата и время начиная с которой нужно выбирать необработанные события.</param>
    /// <param name="count">Количество событий.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task<WebRequiredResult<IReadOnlyList<EventFullDescription>>> GetUnhandledEvents(DateTime startTime,
        int count, CancellationToken cancellationToken)
    {
        // Two failure paths end up in the same result type. A thrown transport or hub exception
        // becomes a failure holding its message. An error result returned by the server is passed
        // on with its own error list.
        WebRequiredResult<IReadOnlyList<HandlingEventDTO>> response;
        try
        {
            response = await _hub.InvokeAsync<WebRequiredResult<IReadOnlyList<HandlingEventDTO>>>(
                nameof(GetUnhandledEvents), startTime, count,
                cancellationToken);
        }
        catch (Exception exception)
        {
            return WebRequiredResult<IReadOnlyList<EventFullDescription>>.OnFailure([exception.Message]);
        }

        // On success the DTO list is converted. Conversion itself never fails the call; records
        // that cannot be converted are only skipped.
        if (!response.TryGetResult(out var dtos, out var errors))
        {
            return WebRequiredResult<IReadOnlyList<EventFullDescription>>.OnFailure(errors);
        }

        var newEvents = new List<NewEventDescription>();
        // Notifications are grouped by event Id, so they can arrive before or after their New
        // record in the batch and still attach to it. Within one Id they keep their arrival order.
        var notifications = new Dictionary<HandlingEventId, List<EventNotification>>();

        foreach (var dto in dtos)
        {
            // As in the stream, records with an unparsable source are skipped. If a New record is
            // skipped this way, the notifications for its Id are still collected but never
            // returned.
            if (!TryConvert(dto.Source, out var source))
            {
                continue;
            }

            // New records start an event and never go into the notification lists.
            if (dto.Kind == HandlingEventKind.New)
            {
                var @event = new NewEventDescription(dto.Id, dto.TimeStamp, source, dto.EventId, dto.EventKind,
                    dto.Trigger, dto.Severity, dto.EscalateTime, dto.ToDoListId);
                newEvents.Add(@event);
                continue;
            }

            // The list for an Id is created on the first non-New record, even if the switch below
            // yields null for that kind. Such an Id then maps to an empty list rather than being
            // absent.
            if (!notifications.TryGetValue(dto.Id, out var parts))
            {
                parts = [];
                notifications.Add(dto.Id, parts);
            }

            // Every kind not listed here, including PushedOut, maps to null and is not added to
            // the event's history. This mapping must be kept in step with the one in StreamEvents.
            EventNotification? notification = dto.Kind switch
            {
                HandlingEventKind.MarkedAsFalse => ToFalse(dto),
                HandlingEventKind.MarkedAsDouble => ToDouble(dto),
                HandlingEventKind.Captured => ToCaptured(dto),
                HandlingEventKind.Released => ToReleased(dto, source),
                HandlingEventKind.Processing => ToProcessing(dto),
                HandlingEventKind.Handled => ToHandled(dto),
                HandlingEventKind.Expired => ToExpired(dto),
                HandlingEventKind.Escalated => ToEscalated(dto),
                _ => null
            };
            if (notification != null)
            {
                parts.Add(notification);
            }
        }

        // Only events whose New record arrived in this batch are returned. Each carries the
        // notifications collected for its Id, or an empty list when none came. Notifications whose
        // Id has no New record in the batch stay in the dictionary and are dropped. The result
        // keeps the order in which New records arrived.
        return WebRequiredResult<IReadOnlyList<EventFullDescription>>.OnSuccess(newEvents.Select(e =>
        {
            IReadOnlyList<EventNotification> n = notifications.TryGetValue(e.Id, out var ns) ? ns : [];
            return new EventFullDescription(e, n);
        }).ToList());
    }

    /// <summary>
    /// Объявить событие ложным.
    /// </summary>
    /// <param name="eventId">Идентификатор обработки события.</param>
    /// <param name="comment">Комментарий оператора зарегистрировавшего ложное событие.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public Task<WebOperationResult> MarkEventAsFalse(HandlingEventId eventId, string comment,
        CancellationToken cancellationToken)
    {
        return InvokeAsync(() => _hub.InvokeAsync<WebOperationResult>(nameof(MarkEventAsFalse), eventId, comment,
            cancellationToken));
    }

    /// <summary>
    /// Объявить событие сдвоенным.
    /// </summary>
    /// <param name="eventId">Идентификатор обработки события.</param>
    /// <param name="comment">Комментарий оператора зарегистрировавшего сдвоенное событие.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public Task<WebOperationResult> MarkEventAsDouble(HandlingEventId eventId, string comment,
        CancellationToken cancellationToken)
    {
        return InvokeAsync(() => _hub.InvokeAsync<WebOperationResult>(nameof(MarkEventAsDouble), eventId, comment,
            cancellationToken));
    }

    /// <summary>
    /// Захватить событие.
    /// </summary>
    /// <param name="eventId">Идентификатор обработки события.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public Task<WebOperationResult> CaptureEvent(HandlingEventId eventId, CancellationToken cancellationToken)
    {
        return InvokeAsync(() => _hub.InvokeAsync<WebOperationResult>(nameof(CaptureEvent), eventId,
            cancellationToken));
    }

    /// <summary>
    /// Освободить событие.
    /// </summary>
    /// <param name="eventId">Идентификатор обработки события.</param>
    /// <param name="comment">Комментарий оператора.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public Task<WebOperationResult> ReleaseEvent(HandlingEventId eventId, string comment,
        CancellationToken cancellationToken)
    {
        return InvokeAsync(() => _hub.InvokeAsync<WebOperationResult>(nameof(ReleaseEvent), eventId, comment,
            cancellationToken));
    }

    /// <summary>
    /// Начать обработку события.
    /// </summary>
    /// <param name="eventId">Идентификатор обработки события.</param>
    /// <param name="comment">Комментарий.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public Task<WebOperationResult> SetEventProcessingStage(HandlingEventId eventId, string comment,
        CancellationToken cancellationToken)
    {
        return InvokeAsync(() => _hub.InvokeAsync<WebOperationResult>(nameof(SetEventProcessingStage), eventId, comment,
            cancellationToken));
    }

    /// <summary>
    /// Завершить обработку события.
    /// </summary>
    /// <param name="eventId">Идентификатор обработки события.</param>
    /// <param name="comment">Комментарий.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    public Task<WebOperationResult> SetEventHandled(HandlingEventId eventId, string comment,
        CancellationToken cancellationToken)
    {
        return InvokeAsync(() => _hub.InvokeAsync<WebOperationResult>(nameof(SetEventHandled), eventId, comment,
            cancellationToken));
    }

    /// <summary>
    /// Any exception thrown by the hub call, including cancellation, is turned into a failed result
    /// carrying its message. Callers therefore get a result instead of an exception.
    /// </summary>
    private async Task<WebOperationResult> InvokeAsync(Func<Task<WebOperationResult>> action)
    {
        try
        {
            return await action();
        }
        catch (Exception exception)
        {
            return WebOperationResult.OnFailure([exception.Message]);
        }
    }

    /// <summary>
    /// The server Id string is parsed with the parser that matches ServerKind: VideoServerId for
    /// Domination and AnalyticsServerId for Analytics. An unknown ServerKind value and a failed
    /// parse both return false with a null description.
    /// </summary>
    private static bool TryConvert(SourceDescriptionDTO dto, [NotNullWhen(true)] out SourceDescription? description)
    {
        switch (dto.ServerKind)
        {
            case ServerKind.Domination:
                if (VideoServerId.TryCreate(dto.ServerId, out var domination))
                {
                    description = new SourceDescription(domination, dto.ChannelIndex, dto.ChannelName);
                    return true;
                }

                break;
            case ServerKind.Analytics:
                if (AnalyticsServerId.TryCreate(dto.ServerId, out var analytics))
                {
                    description = new SourceDescription(analytics, dto.ChannelIndex, dto.ChannelName);
                    return true;
                }

                break;
        }

        description = null;
        return false;
    }

    private static EventMarkedAsFalseNotification ToFalse(HandlingEventDTO dto)
    {
        return new EventMarkedAsFalseNotification(dto.Id, dto.TimeStamp, dto.Operator ?? OperatorStub,
            dto.OperatorComment);
    }

    private static EventMarkedAsDoubleNotification ToDouble(HandlingEventDTO dto)
    {
        return new EventMarkedAsDoubleNotification(dto.Id, dto.TimeStamp, dto.Operator ?? OperatorStub,
            dto.OperatorComment);
    }

    private static CapturedEventNotification ToCaptured(HandlingEventDTO dto)
    {
        return new CapturedEventNotification(dto.Id, dto.TimeStamp, dto.Operator ?? OperatorStub,
            dto.OperatorComment);
    }

    /// <summary>
    /// A released event carries its full description, source included, so a client can put it back
    /// into its list of open events.
    /// </summary>
    private static ReleasedEventNotification ToReleased(HandlingEventDTO dto, SourceDescription source)
    {
        return new ReleasedEventNotification(dto.Id, dto.TimeStamp, source, dto.EventId, dto.EventKind, dto.Trigger,
            dto.Severity, dto.EscalateTime, dto.ToDoListId, dto.Operator ?? OperatorStub, dto.OperatorComment);
    }

    private static ProcessingEventNotification ToProcessing(HandlingEventDTO dto)
    {
        // Only this conversion replaces a missing comment with an empty string. The other
        // conversions pass OperatorComment through as received.
        return new ProcessingEventNotification(dto.Id, dto.TimeStamp, dto.Operator ?? OperatorStub,
            dto.OperatorComment ?? "");
    }

    private static HandledEventNotification ToHandled(HandlingEventDTO dto)
    {
        return new HandledEventNotification(dto.Id, dto.TimeStamp, dto.Operator ?? OperatorStub,
            dto.OperatorComment);
    }

    /// <summary>
    /// Expired, escalated and pushed-out notifications carry only the Id and time stamp, whatever
    /// else the record contains.
    /// </summary>
    private static ExpiredEventNotification ToExpired(HandlingEventDTO dto)
    {
        return new ExpiredEventNotification(dto.Id, dto.TimeStamp);
    }

    private static EscalatedEventNotification ToEscalated(HandlingEventDTO dto)
    {
        return new EscalatedEventNotification(dto.Id, dto.TimeStamp);
    }

    private static PushedOutEventNotification ToPushedOut(HandlingEventDTO dto)
    {
        return new PushedOutEventNotification(dto.Id, dto.TimeStamp);
    }
}
