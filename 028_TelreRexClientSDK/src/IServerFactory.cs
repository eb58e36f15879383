namespace TelreRex.Client.SDK;

/// <summary>
/// Сервер, созданный из диск дескриптора
/// 
/// Асинхронный конструктор сервера
/// 
/// ВНИМАНИЕ!! Данный интерфейс помечен внутренний специально. Для того, чтобы указать фабрику, которая создает сервер
/// используйте метку. указав ей суффикс :xxx где "xxx" - это ваш пользовательский суффикс.
/// для сервером у которых есть модуль аналитики, используется метка, указывающая его тип ("sane", "asan")
/// </summary>
public interface IServerFactory {
    /// <summary>
    /// Схема диск дескриптора - например, "asan" => "asan:203.0.113.78:1234"
    /// Пользователь может использовать неуникальные суффиксы, например "sane"
    /// После этого их можно будет корректно использовать, как стиль, например для метки карты
    /// </summary>
    string Scheme { get; }  
    /// <summary>
    /// Схема диск дескриптора - например, "asan:A588222C-F283-4EC9-B98E-9D7070717CB8" => "asan:203.0.113.78:1234"
    /// Пользователь может указать только уникальные суффиксы, например GUID (как в примере)
    /// После этого их можно будет корректно использовать, как стиль, например для метки карты
    /// </summary>
    string UniqueScheme { get; }
    /// <summary>
    /// Сортировочный порядок в списке фабрик
    /// </summary>
    int SortOrder { get; }

    /// <summary>
    /// Описание, которое выбирает пользователь при добавлении сервера
    /// </summary>
    string AddServerDescription { get; }

    /// <summary>
    /// Хост по умолчанию
    /// </summary>
    string DefaultHost { get; }

    /// <summary>
    /// Порт по умолчанию
    /// </summary>
    ushort DefaultPort { get; }

    /// <summary>
    /// Запуск создания сервера
    /// </summary>
    /// <param name="marker">Диск дескриптор</param>
    /// <param name="reporter">Оповещатель для фабрики</param>
    /// <param name="cancellationToken"></param>
    Task<IServer>? TryCreateServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken);
}
