using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Пока что решил сделать так, чтобы фабрика генерировала полный аналитический
/// ивент, а отправка (проверка SDK, MQ) разгружалась отдельно
/// </summary>
public interface IAnalyticsEventFactory
{
    /// <summary>
    /// The parser comes with each call, so one factory serves any element type.
    /// </summary>
    AggregatedEvent Create<T>(T element, IMeldarixEventParser<T> parser);
}
