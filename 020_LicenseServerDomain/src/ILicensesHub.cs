namespace LicenseServer.Domain;

/// <summary>
/// Типизированный контракт хаба,
/// раскрывающий лицензирование модулей медиа-трансляции
/// </summary>
public interface ILicensesHub
{
    #region Триггеры

    /// <summary>
    /// Подтвердить наличие лицензии на включение модуля триггеров
    /// и подписаться на изменения
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля триггеров</param>
    /// <param name="cancellationToken">Знак отмены асинхронной операции</param>
    /// <returns>Асинхронно перечисляемые ответы на подтверждение наличия лицензии на включение модуля триггеров</returns>
    IAsyncEnumerable<TriggersLicenseResponse> AcquireTriggersModuleLicense(TriggersLicenseRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Обновить запрос на подтверждение наличия лицензии на включение модуля триггеров.
    /// Лицензии более не требуется
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля триггеров</param>
    /// <returns>Ответ на подтверждение наличия лицензии на включение модуля триггеров</returns>
    TriggersLicenseResponse UpdateTriggersModuleLicense(TriggersLicenseRequest request);

    #endregion

    #region Радиоэфир

    /// <summary>
    /// Подтвердить наличие лицензии на включение модуля радарных приёмников
    /// и подписаться на изменения
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля радарных приёмников</param>
    /// <param name="cancellationToken">Знак отмены асинхронной операции</param>
    /// <returns>Асинхронно перечисляемые ответы на подтверждение наличия лицензии на включение радарных приёмников</returns>
    IAsyncEnumerable<RadarsLicenseResponse> AcquireRadarsModuleLicense(RadarsLicenseRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Обновить запрос на подтверждение наличия лицензии на включение модуля радарных приёмников.
    /// Лицензии более не требуется
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля радарных приёмников</param>
    /// <returns>Ответ на подтверждение наличия лицензии на включение модуля радарных приёмников</returns>
    RadarsLicenseResponse UpdateRadarsModuleLicense(RadarsLicenseRequest request);

    #endregion

    #region Обработка событий

    /// <summary>
    /// Подтвердить наличие лицензии на включение модуля обработки событий
    /// и подписаться на изменения
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля обработки событий</param>
    /// <param name="cancellationToken">Знак отмены асинхронной операции</param>
    /// <returns>Асинхронно перечисляемые ответы на подтверждение наличия лицензии на включение обработчика событий</returns>
    IAsyncEnumerable<EventHandlingLicenseResponse> AcquireEventsHandlingModuleLicense(EventHandlingLicenseRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Обновить запрос на подтверждение наличия лицензии на включение модуля обработки событий.
    /// Лицензии более не требуется
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля обработки событий</param>
    /// <returns>Ответ на подтверждение наличия лицензии на включение модуля обработки событий</returns>
    EventHandlingLicenseResponse UpdateEventsHandlingModuleLicense(EventHandlingLicenseRequest request);

    #endregion

    #region Протоколирование действий пользователей

    /// <summary>
    /// Подтвердить наличие лицензии на включение модуля протоколирования действий пользователей
    /// и подписаться на изменения
    /// </summary>
    /// <param name="request">
    /// Запрос на подтверждение наличия лицензии на включение модуля протоколирования действий пользователей
    /// </param>
    /// <param name="cancellationToken">Знак отмены асинхронной операции</param>
    /// <returns>Асинхронно перечисляемые ответы на подтверждение наличия лицензии на включение модуля протоколирования действий пользователей</returns>
    IAsyncEnumerable<UsersActionsLoggingLicenseResponse> AcquireUsersActionsLoggingModuleLicense(UsersActionsLoggingLicenseRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Обновить запрос на подтверждение наличия лицензии на включение модуля протоколирования действий пользователей.
    /// Лицензии более не требуется
    /// </summary>
    /// <param name="request">
    /// Запрос на подтверждение наличия лицензии на включение модуля протоколирования действий пользователей
    /// </param>
    /// <returns>
    /// Ответ на подтверждение наличия лицензии на включение
    /// модуля протоколирования действий пользователей
    /// </returns>
    UsersActionsLoggingLicenseResponse UpdateUsersActionsLoggingModuleLicense(UsersActionsLoggingLicenseRequest request);

    #endregion

    #region Резервирование каналов

    /// <summary>
    /// Подтвердить наличие лицензии на включение модуля резервирования медиа потоков
    /// и подписаться на изменения
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля резервирования медиа потоков</param>
    /// <param name="cancellationToken">Знак отмены асинхронной операции</param>
    /// <returns>Асинхронно перечисляемые ответы на подтверждение наличия лицензии на включение медиа потоков</returns>
    IAsyncEnumerable<ChannelsReservationLicenseResponse> AcquireChannelsReservationModuleLicense(ChannelsReservationLicenseRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Обновить запрос на подтверждение наличия лицензии на включение модуля резервирования медиа потоков.
    /// Лицензии более не требуется
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля резервирования медиа потоков</param>
    /// <returns>Ответ на подтверждение наличия лицензии на включение модуля резервирования медиа потоков</returns>
    ChannelsReservationLicenseResponse UpdateChannelsReservationModuleLicense(ChannelsReservationLicenseRequest request);

    #endregion

    #region Трекинг

    /// <summary>
    /// Подтвердить наличие лицензии на включение модуля трекинга
    /// и подписаться на изменения
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля трекинга</param>
    /// <param name="cancellationToken">Знак отмены асинхронной операции</param>
    /// <returns>Асинхронно перечисляемые ответы на подтверждение наличия лицензии на включение модуля трекинга</returns>
    IAsyncEnumerable<TrackingLicenseResponse> AcquireTrackingModuleLicense(TrackingLicenseRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Обновить запрос на подтверждение наличия лицензии на включение модуля трекинга.
    /// Лицензии более не требуется
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на включение модуля трекинга</param>
    /// <returns>Ответ на подтверждение наличия лицензии на включение трекинга</returns>
    TrackingLicenseResponse UpdateTrackingModuleLicense(TrackingLicenseRequest request);

    #endregion

    #region Трассир

    /// <summary>
    /// Подтвердить наличие лицензии на подключение к серверу видеоаналитики
    /// и подписаться на изменения
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на подключение к серверу видеоаналитики</param>
    /// <param name="cancellationToken">Знак отмены асинхронной операции</param>
    /// <returns>Асинхронно перечисляемые ответы на подтверждение наличия лицензии на подключение к серверу видеоаналитики</returns>
    IAsyncEnumerable<TrassirLicenseResponse> AcquireTrassirLicense(TrassirLicenseRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Обновить запрос на подтверждение наличия лицензии на подключение к серверу видеоаналитики.
    /// Лицензии более не требуется
    /// </summary>
    /// <param name="request">Запрос на подтверждение наличия лицензии на подключение к серверу видеоаналитики</param>
    /// <returns>Ответ на подтверждение наличия лицензии на подключение к серверу видеоаналитики</returns>
    TrassirLicenseResponse UpdateTrassirLicense(TrassirLicenseRequest request);

    #endregion
}
