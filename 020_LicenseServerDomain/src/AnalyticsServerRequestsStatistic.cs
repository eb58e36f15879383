namespace LicenseServer.Domain;

/// <summary>
/// Статистика о поступивших запросах от клиентов (Trassir)
/// </summary>
/// <param name="ReceivedInvalidCaptureRequest">
/// Поступал ли сегодня хотя бы один запрос,
/// для которого не хватило лицензий для захвата ресурса 
/// </param>
/// <param name="ReceivedInvalidReleaseRequest">
/// Поступал ли сегодня хотя бы один запрос,
/// от несуществующего клиента (закрыть поток) 
/// </param>
public record AnalyticsServerRequestsStatistic(bool ReceivedInvalidCaptureRequest, bool ReceivedInvalidReleaseRequest);
