using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// Интерфейс конвертера событий.
/// </summary>
internal interface IEventConverter
{
    /// <summary>
    /// Тип события, для которых подходит данный конвертер.
    /// </summary>
    Analytics.SDK.EventType EventType { get; }

    /// <summary>
    /// Тип источников для фильтрации которых может подходить данный конвертер.
    /// </summary>
    EventFilterType FilterType { get; }

    /// <summary>
    /// Конвертирует событие аналитики в событие приложения.
    /// </summary>
    /// <param name="source">Маркер камер из фильтра запроса(NVXX или маркер маркер видеосервера).</param>
    /// <param name="originalSource">Маркер камер в оригинальном запросе.</param>
    /// <param name="ev">Событие аналитики.</param>
    AnalyticsEvent Convert(Marker source, Marker originalSource, Analytics.SDK.AnalyticsEvent ev);

    /// <summary>
    /// Конвертирует событие аналитики в событие приложения.
    /// </summary>
    /// <param name="source">Маркер камер из фильтра запроса(NVXX или маркер маркер видеосервера).</param>
    /// <param name="originalSource">Маркер камер в оригинальном запросе.</param>
    /// <param name="ev">Служебное событие аналитики.</param>
    AnalyticsEvent Convert(Marker source, Marker originalSource, Analytics.SDK.ServiceEvent ev);
}

/// <summary>
/// Интерфейс конвертер классов объектов.
/// </summary>
internal interface IObjectConverter
{
    /// <summary>
    /// Тип распознанного объекта.
    /// </summary>
    Analytics.SDK.ObjectClassType ObjectType { get; }

    /// <summary>
    /// Конвертирует класс, распознанного объекта, к сущности аналитики.
    /// </summary>
    /// <param name="source">Тип объекта на источнике.</param>
    /// <param name="target">Тип объекта в событии.</param>
    ObjectClassType Convert(Analytics.SDK.ObjectClassType source, Analytics.SDK.ObjectClassType target);
}

/// <summary>
/// Интерфейс для оправки событий аналитики полученных от сервера
/// </summary>
internal interface IEventStream : IDisposable
{
    /// <summary>
    /// Событие обнаружения нового объекта.
    /// </summary>
    event EventHandler<AnalyticsEvent> NewEvent;

    /// <summary>
    /// Событие о том что данное не может быть получено от сервера.
    /// </summary>
    event EventHandler<Exception> BadEvent;

    /// <summary>
    /// Запускает поток для получения событий
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    Task RunAsync(CancellationToken cancellationToken);
}

/// <summary>
/// Типы фильтров источников.
/// </summary>
[Flags]
internal enum EventFilterType
{
    /// <summary>
    /// Нет фильтра.
    /// </summary>
    None = 0,

    /// <summary>
    /// Объекты.
    /// </summary>
    Object = 1 << 0,

    /// <summary>
    /// Сцены.
    /// </summary>
    Scene = 1 << 1,

    /// <summary>
    /// Оба вида фильтров.
    /// </summary>
    Both = Object | Scene
}
