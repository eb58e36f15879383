namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Each certification run is keyed by the id given to every member. GetStatus is synchronous and
/// RemoveStatus drops that run's state, so status has to be read before it is removed. The template
/// upload and video source members are documented as preparing for identification, so they come
/// before StartIdentificationAsync. The type and mode codes are plain Int32 values, so the compiler
/// does not hold them to the documented 0–2 and 0–1.
/// </summary>
public interface IFaceRecognitionCertificationService
{
    /// <summary>
    /// Устанавливает путь до папки с конфигурационными файлами
    /// </summary>
    /// <param name="id">Уникальный индентификатор для отслеживания процесса сертификации</param>
    /// <param name="configDirPath">Путь до папки с файлами</param>
    /// <returns></returns>
    Task SetConfigDirAsync(UInt32 id, String configDirPath);

    /// <summary>
    /// Преобразует все изображения из директории в шаблон для идентификации
    /// </summary>
    /// <param name="id">Уникальный индентификатор для отслеживания процесса сертификации</param>
    /// <param name="sourceDirPath">Путь до папки с изображениями</param>
    /// <param name="targetDirPath">Путь до папки, куда будут сохранены полученные шаблоны </param>
    /// <param name="logFilePath">Путь до файла, куда будет записана подробная информация о преобразовании</param>
    /// <returns></returns>
    Task StartMassConvertImageToIdentifyTemplateAsync(UInt32 id, String sourceDirPath, String targetDirPath, String logFilePath);

    /// <summary>
    /// Очищает временные массивы данных
    /// </summary>
    /// <param name="id">Уникальный индентификатор для отслеживания процесса сертификации</param>
    /// <returns></returns>
    Task ClearTemplatesAsync(UInt32 id);

    /// <summary>
    /// Подгружает шаблоны искомых персон для дальнейшей идентификации при помощи UEngine
    /// </summary>
    /// <param name="id">Уникальный индентификатор для отслеживания процесса сертификации</param>
    /// <param name="targetDirPath">Путь до папки с шаблонами идентификации </param>
    /// <param name="type">Тип шаблонов: 0 - паспортные фотографии, 1 - дескриптивные фотографии, 2 - видео фиксации</param>
    /// <returns></returns>
    Task UploadTemplatesAsync(UInt32 id, String targetDirPath, Int32 type);

    /// <summary>
    /// Открывает видео-источник на считывание для дальнейшей идентификации объектов
    /// </summary>
    /// <param name="id">Уникальный индентификатор для отслеживания процесса сертификации</param>
    /// <param name="videoSourcePath">Путь до видео-файла для открытия</param>
    /// <param name="mode">Режим детекции: 0 - только лица, 1 - лица и тела</param>
    /// <returns></returns>
    Task InitVideoSourceAsync(UInt32 id, String videoSourcePath, Int32 mode);
    
    /// <summary>
    /// Производит идентификацию объектов в загруженном видео-файле, сохраняет результаты в .log файл, соответсвующий паспортному фото,
    /// и сохраняет фотографии видимых объектов
    /// </summary>
    /// <param name="id">Уникальный индентификатор для отслеживания процесса сертификации</param>
    /// <param name="logFilePath">Путь до папки куда будет записан результат идентификации</param>
    /// <param name="imagesDirPath">Путь до папки куда будут записаны фотографии найденных объектов</param>
    /// <param name="listLength">Длина списка объектов для которых производится поиск</param>
    /// <returns></returns>
    Task StartIdentificationAsync(UInt32 id, String logFilePath, String imagesDirPath, Int32 listLength);
    
    /// <summary>
    /// Возвращает состояние сертификации
    /// </summary>
    /// <param name="id">Уникальный индентификатор для отслеживания процесса сертификации</param>
    /// <returns></returns>
    String GetStatus(UInt32 id);

    /// <summary>
    /// Удаляет информацию о статусе задачи
    /// </summary>
    /// <param name="id">Уникальный индентификатор для отслеживания процесса сертификации</param>
    void RemoveStatus(UInt32 id);

    /// <summary>
    /// Производит детекцию объектов в загруженном видео-файле, сохраняет результаты в .log файл, соответсвующий паспортному фото,
    /// и сохраняет фотографии видимых объектов
    /// </summary>
    /// <param name="id">Уникальный индентификатор для отслеживания процесса сертификации</param>
    /// <param name="logFilePath">Путь до папки куда будет записан результат детекции</param>
    /// <param name="imagesDirPath">Путь до папки куда будут записаны фотографии найденных объектов</param>
    /// <returns></returns>
    Task StartDetectionAsync(UInt32 id, String logFilePath, String imagesDirPath);
}
