using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Данные по персоне
    /// </summary>
    public class PersonData
    {
        /// <summary>
        /// Идентификатор персоны
        /// </summary>
        [JsonProperty("id")]
        public string PersonID { get; set; }
        /// <summary>
        /// Фамилия
        /// </summary>
        [JsonProperty("lastname")]
        public string LastName { get; set; }
        /// <summary>
        /// Имя
        /// </summary>
        [JsonProperty("firstname")]
        public string FirstName { get; set; }
        /// <summary>
        /// Отчество
        /// </summary>
        [JsonProperty("middlename")]
        public string MiddleName { get; set; }
        /// <summary>
        /// Пол
        /// </summary>
        [JsonProperty("gender")]
        public Gender Gender { get; set; }
        /// <summary>
        /// День рождения
        /// </summary>
        [JsonProperty("birthdate")]
        public DateTime Birthdate { get; set; }
        /// <summary>
        /// Дополнительная информация
        /// </summary>
        [JsonProperty("info")]
        public string Information { get; set; }
        /// <summary>
        /// Дата и время добавления
        /// </summary>
        [JsonProperty("added")]
        public DateTime AddedAt { get; set; }
        /// <summary>
        /// True - персона отключена
        /// </summary>
        [JsonProperty("deleted")]
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Фото
        /// </summary>
        [JsonProperty("photo")]
        public byte[] Photo { get; set; }
        /// <summary>
        /// Группы, в которых состоит персона
        /// </summary>
        [JsonProperty("groups")]
        public List<PersonGroup> Groups { get; set; }
        /// <summary>
        /// Метаданные классификатора
        /// </summary>
        [JsonProperty("class_source")]
        public ClassSource ClassSource { get; set; }
    }

    /// <summary>
    /// Метаданные классификатора
    /// </summary>
    public class ClassSource
    {
        /// <summary>
        /// Исходные данные классификатора
        /// </summary>
        [JsonProperty("source_name")]
        public string SourceName { get; set; }
        /// <summary>
        /// Шаблон, созданный классификатором
        /// </summary>
        [JsonProperty("source_data")]
        public byte[] SourceData { get; set; }
    }

    /// <summary>
    /// Группа
    /// </summary>
    public class PersonGroup
    {
        /// <summary>
        /// Идентификатор группы
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }
        /// <summary>
        /// Название группы
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Цвет группы для отображения
        /// </summary>
        [JsonProperty("color")]
        public uint Color { get; set; }
    }

    /// <summary>
    /// Запрос для поиска лиц
    /// </summary>
    public class FindPersonRequest : VersionedRequest
    {
        /// <summary>
        /// ID базы персона
        /// </summary>
        [JsonProperty("object")]
        public string ObjectID { get; set; }
        /// <summary>
        /// Дата и время начала периода поиска
        /// </summary>
        [JsonProperty("start")]
        public DateTime StartTime { get; set; }
        /// <summary>
        /// Дата и время окончания периода поиска
        /// </summary>
        [JsonProperty("end")]
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Возвращать ли фотографии
        /// </summary>
        [JsonProperty("with_images")]
        public bool? WithImages { get; set; }
    }

    /// <summary>
    /// Поиск лиц по фильтрам
    /// </summary>
    /// <remarks>Все фильтры применяются таким образом, что объект должен подходить под
    /// все фильтры, выстроенные как логическое "И".
    ///
    /// Исключительно данные по опознанию лица распространяются Аналитикой в общем
    /// случае. Если распространение данной информации недопустимо политиками
    /// конфиденциальности или чем ещё, стоит явно определить сохраняемость
    /// данных по опознанию в настройках фоновой обработки. В таком случае
    /// в фильтрах будет смысл использовать только идентификаторы базы и персон.</remarks>
    public class FindFacesRequest
    {
        /// <summary>
        /// Время начала периода поиска (UTC)
        /// </summary>
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// Время окончания периода поиска (UTC)
        /// </summary>
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Камеры, по которым нужно выполнить поиск
        /// </summary>
        [JsonProperty("cameras", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IReadOnlyList<string> Markers { get; set; }

        /// <summary>
        /// Признак того, что выводу подлежит сортированный по убыванию список из таблицы лиц
        /// Необходимо для обработки больших таблиц лиц.
        /// </summary>
        [JsonProperty("descending", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? OrderByDescending { get; set; }

        /// <summary>
        /// Требуемое количество точек в результате. Необходимо для обработки больших таблиц лиц.
        /// </summary>
        [JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Count { get; set; }

        /// <summary>
        /// Фильтры
        /// </summary>
        [JsonProperty("filters", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public FindFaceFilters Filters { get; set; }

        /// <summary>
        /// Уникальный идентификатор базы лиц для поиска лица
        /// </summary>
        [JsonProperty("object", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ObjectID { get; set; }
    }

    /// <summary>
    /// Each filter is left out of the JSON when null, so only the filters actually set are sent in
    /// the request.
    /// </summary>
    public class FindFaceFilters
    {
        /// <summary>
        /// Cписок идентификаторов персон, которых нужно включить или исключить из результата
        /// </summary>
        [JsonProperty("persons", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<string> Persons { get; set; }

        /// <summary>
        /// Интервал предполагаемого возраста 
        /// </summary>
        [JsonProperty("age", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<IntInterval> Age { get; set; }

        /// <summary>
        /// Пол предполагаемый.
        /// Учитывается только флаг include, для exclude результат будет пустым.
        /// </summary>
        [JsonProperty("gender", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<Gender> Gender { get; set; }
        /// <summary>
        /// Эмоция предполагаемая.
        /// Учитывается только флаг include, для exclude результат будет пустым.
        /// </summary>
        [JsonProperty("emotion", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<Emotion> Emotion { get; set; }
        /// <summary>
        /// Фильтрация по наличию маски.
        /// Учитывается только флаг include, для exclude результат будет пустым.
        /// </summary>
        [JsonProperty("mask", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<Maybe> Mask { get; set; }  //Maybe means Yes of No and the latter is better to write for mask
    }


    /// <summary>
    /// Класс для хранения результата запроса статистики по распознаванию лиц
    /// </summary>
    public class FaceRecognitionLicenseInfo
    {
        /// <summary>
        ///  кол-во лиц в базе
        /// </summary>
        [JsonProperty("maxpersons", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MaxPersons { get; set; }
        /// <summary>
        /// флаг просроченного лицензирования
        /// </summary>
        [JsonProperty("islicenseexpired", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsLicenseExpired { get; set; }

        /// <summary>
        /// disabledByLicense  0 or not enabled in service
        /// 1 - ok
        /// 2 - licence is enabled, but not allowed
        /// </summary>
        [JsonProperty("hasAgeEstimator")]
        public int LeftAgeEstimator { get; set; }
        /// <summary>
        /// disabledByLicense  0 or not enabled in service
        /// 1 - ok
        /// 2 - licence is enabled, but not allowed
        /// </summary>
        [JsonProperty("hasGenderEstimator")]
        public int LeftGenderEstimator { get; set; }
        /// <summary>
        /// disabledByLicense  0 or not enabled in service
        /// 1 - ok
        /// 2 - licence is enabled, but not allowed
        /// </summary>
        [JsonProperty("hasEmotionsEstimator")]
        public int LeftEmotionsEstimator { get; set; }
        /// <summary>
        /// disabledByLicense  0 or not enabled in service
        /// 1 - ok
        /// 2 - licence is enabled, but not allowed
        /// </summary>
        [JsonProperty("hasProcessorDetector")]
        public int LeftProcessorDetector { get; set; }
    }

    /// <summary>
    /// Запрос для получения информации о появлениях объекта по странично
    /// </summary>
    public class ObjectByPageAppearanceRequest : VersionedRequest
    {
        /// <summary>
        /// Список идентификаторов появлений объектов
        /// </summary>
        [JsonProperty("traces")]
        public List<string> Traces { get; set; }
        /// <summary>
        /// Возвращать ли фотографии
        /// </summary>
        [JsonProperty("with_images")]
        public bool WithImages { get; set; }
    }

    /// <summary>
    /// Ответ с идентификаторами найденных появлений объектов в базе
    /// </summary>
    public class FindFaceTracesResponse
    {
        /// <summary>
        /// Список идентификаторов объектов
        /// </summary>
        [JsonProperty("traces")]
        public List<string> Traces { get; set; }
    }

    /// <summary>
    /// Ответ с информацией об объектах
    /// </summary>
    public class GetFaceTracesResponse
    {
        /// <summary>
        /// Список найденных лиц
        /// </summary>
        [JsonProperty("traces")]
        public List<ObjectAppearance> Traces { get; set; }
    }

    /// <summary>
    /// Запрос на поиск объектов
    /// </summary>
    public class ObjectSearchRequest : VersionedRequest
    {
        /// <summary>
        /// Идентификатор появления объекта на видео
        /// </summary>
        [JsonProperty("trace", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TrajectoryID { get; set; }
        /// <summary>
        /// Фотография, распознанная
        /// </summary>
        [JsonProperty("photo", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public byte[] Photo { get; set; }
        /// <summary>
        /// Формат фотографии
        /// </summary>
        [JsonProperty("photo_format", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PhotoFormat { get; set; }
        /// <summary>
        /// Начало периода поиска
        /// </summary>
        [JsonProperty("start")]
        public DateTime StartTime { get; set; }
        /// <summary>
        ///  Окончание периода поиска
        /// </summary>
        [JsonProperty("end")]
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Минимальный порог достоверности
        /// </summary>
        [JsonProperty("confidence")]
        public int Confidence { get; set; } //0..100
        /// <summary>
        /// Камеры, по которым нужно выполнить поиск
        /// </summary>
        [JsonProperty("cameras")]
        public IReadOnlyList<string> Markers { get; set; }
        /// <summary>
        /// Возвращать ли фотографии
        /// </summary>
        [JsonProperty("with_images")]
        public bool? WithImages { get; set; }
    }

    /// <summary>
    /// Информация об объекте
    /// </summary>
    public class ObjectAppearance
    {
        /// <summary>
        /// Идентификатор появления объекта на видео
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }
        /// <summary>
        /// Камера, с которой поступило изображение (маркер камеры)
        /// </summary>
        [JsonProperty("marker", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Marker { get; set; }
        /// <summary>
        /// Время обнаружения объекта на видео
        /// </summary>
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime StartTime { get; set; }
        /// <summary>
        /// Время окончания появления объекта на видео
        /// </summary>
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Был ли объект распознан
        /// </summary>
        [JsonProperty("changed", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsChanged { get; set; }
        /// <summary>
        /// Данные о распознавнии
        /// </summary>
        [JsonProperty("recognition", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public FaceRecognitionData Recognition { get; set; }
        /// <summary>
        /// Данные о параметрах
        /// </summary>
        [JsonProperty("estimation", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public FaceEstimationData Estimation { get; set; }
        /// <summary>
        /// Данные об атрибутах
        /// </summary>
        [JsonProperty("attributes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public FaceAttributesData Attributes { get; set; }
        /// <summary>
        /// Данные по фотографии
        /// </summary>
        [JsonProperty("frames", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<PhotoWithData> Frames { get; set; }
        /// <summary>
        /// метаинформация об отчете по уникальности
        /// </summary>
        [JsonProperty("unique_report", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public UniqueReportProperties Unique { get; set; }
        /// <summary>
        /// признак фэйкового обнаружения
        /// </summary>
        [JsonProperty("fake", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsFake { get; set; }
    }
    /// <summary>
    /// Кадр изображения
    /// </summary>
    public class PhotoWithData
    {
        /// <summary>
        /// Порог достоверности кадра
        /// </summary>
        [JsonProperty("confidence")]
        public int Confidence { get; set; }
        /// <summary>
        /// Идентификатор кадра
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// Формат изображения
        /// </summary>
        [JsonProperty("mediatype")]
        public string MediaType { get; set; }
        /// <summary>
        /// Изображения, данные из базы данных
        /// </summary>
        [JsonProperty("bytes")]
        public byte[] Bytes { get; set; }
    }
    /// <summary>
    /// Запрос на перенос распознавания
    /// </summary>
    public class ModifyAppearanceRequest
    {
        /// <summary>
        /// Идентификатор объекта появления на виде
        /// </summary>
        [JsonProperty("appearance")]
        public string AppearanceID { get; set; }
        /// <summary>
        /// Идентификатор нового объекта
        /// </summary>
        [JsonProperty("object")]
        public string NewObjectID { get; set; }
    }

    /// <summary>
    /// Запрос на модификацию атрибутов
    /// </summary>
    public class ModifyAttributesRequest
    {
        /// <summary>
        /// Each field below is nullable and has no Ignore setting. With default Newtonsoft.Json
        /// settings, an unset field is still written as null.
        /// </summary>
        [JsonProperty("trace")]
        public string TraceID { get; set; }
        /// <summary>
        /// Есть ли маска
        /// </summary>
        [JsonProperty("mask")]
        public bool? Mask { get; set; }
        /// <summary>
        /// Пол
        /// </summary>
        [JsonProperty("gender")]
        public Gender? Gender { get; set; }    //female=0x01, male=0x02
        /// <summary>
        /// Эмоции
        /// </summary>
        [JsonProperty("emotion")]
        public Emotion? Emotion { get; set; }  //angry=0x01, disgust=0x02, fear=0x04, happy=0x08, sad=0x10, surprised=0x20, neutral=0x40
        /// <summary>
        /// Возраст
        /// </summary>
        [JsonProperty("age")]
        public float? Age { get; set; }
    }
    /// <summary>
    /// запрос последнего снимка времени за определенную дату
    /// </summary>
    public class RecentEventsRequest : VersionedRequest
    {
        /// <summary>
        /// Камеры, по которым нужно выполнить поиск
        /// </summary>
        [JsonProperty("cameras")]
        public IReadOnlyList<string> Markers { get; set; }

        /// <summary>
        /// Количество
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }
        /// <summary>
        /// Нужны ли фото
        /// </summary>
        [JsonProperty("with_images")]
        public bool? WithImages { get; set; }
    }

    /// <summary>
    /// запрос для поиска номера
    /// </summary>
    public class FindNumberRequest
    {
        /// <summary>
        /// Камеры, по которым нужно выполнить поиск
        /// </summary>
        [JsonProperty("cameras")]
        public IReadOnlyList<string> Markers { get; set; }
        /// <summary>
        /// Номер
        /// </summary>
        [JsonProperty("number")]
        public string Number { get; set; }
        /// <summary>
        /// Направление
        /// </summary>
        [JsonProperty("direction")]
        public MovingDirection? Direction { get; set; }
        /// <summary>
        /// Начало периода поиска
        /// </summary>
        [JsonProperty("start")]
        public DateTime StartTime { get; set; }
        /// <summary>
        ///  Окончание периода поиска
        /// </summary>
        [JsonProperty("end")]
        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// запрос на задачу мержить два объекта в один
    /// </summary>
    public class ModifyObjectRequest
    {
        /// <summary>
        /// object guid
        /// </summary>
        [JsonProperty("object")]
        public string ObjectID { get; set; }
    }

    /// <summary>
    /// запрос на получение фото по идентификатору личности
    /// ключ "objects" : список айдишников
    /// в ответ приходит перечень из идентификатора и фото
    /// </summary>
    public class GetPersonsPhotoRequest  
    {
        /// <summary>
        /// список айдишников
        /// </summary>
        [JsonProperty("objects")]
        public IReadOnlyList<string> Objects { get; set; }
    }

    /// <summary>
    /// запрос на получение данных по персоне по ID
    /// ключ "personId" это его ID
    /// "with_photo" - есть ли фото
    /// в ответ приходит объект <see cref="PersonData"/> 
    /// </summary>
    public class GetPersonRequest
    {
        /// <summary>
        /// ID 
        /// </summary>
        [JsonProperty("personId")]
        public string PersonId { get; set; }
        /// <summary>
        /// есть ли фото
        /// </summary>
        [JsonProperty("with_photo")]
        public bool WithPhoto { get; set; }
    }

    /// <summary>
    /// метаинформация о записи о лице в процессе построения отчета уникальности
    /// </summary>
    public class UniqueReportProperties 
    {
        /// <summary>
        /// признак уникальности лица
        /// </summary>
        [JsonProperty("unique")]
        public bool IsUnique { get; set; }

        /// <summary>
        /// запись в экслюжн листе
        /// </summary>
        [JsonProperty("excluded")]
        public bool IsInExclusionList { get; set; }
    }

    /// <summary>
    /// Класс описывает интервал чисел, сериализуемый и десериализуемый в виде JSON-объекта
    /// </summary>
    public class IntInterval
    {
        /// <summary>
        /// Нижняя граница интервала
        /// </summary>
        [JsonProperty("min")]
        public int? Min { get; }
        /// <summary>
        /// Верхняя граница интервала
        /// </summary>
        [JsonProperty("max")]
        public int? Max { get; }

        /// <summary>
        /// Get-only properties are filled through this constructor when reading JSON, with min and
        /// max bound to the "min" and "max" fields. A null bound leaves that side open.
        /// </summary>
        public IntInterval(int? min, int? max)
        {
            Min = min;
            Max = max;
        }
        
        /// <summary>
        /// Проверяет, лежит ли указанный возраст в интервале
        /// </summary>
        public bool IsInRange(int age)
        {
            // Comparing with a null bound gives false, so a null Min sets no lower limit. Bounds
            // are inclusive: with Min 18 and Max 30, ages 18 and 30 pass and 17 fails.
            if (age < Min)
                return false;
            // The same holds for Max: with Max null no age is too large, and with Max 30 age 31
            // fails.
            if (age > Max)
                return false;
            // With both bounds null every age passes. If Min is above Max nothing passes: with Min
            // 50 and Max 20, age 30 is below 50 and age 60 is above 20.
            return true;
        }
    }

    public class UniquePersonReportRequest
    {
        /// <summary>
        /// The property is named Cameras, but its JSON name is "markers".
        /// </summary>
        [JsonProperty("markers")]
        public string[] Cameras { get; set; }

        [JsonProperty("start")]
        public DateTime StartTime { get; set; }

        [JsonProperty("end")]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Sent as TimeSpan text, so 15 minutes becomes "00:15:00".
        /// </summary>
        [JsonProperty("interval")]
        public TimeSpan Interval { get; set; }

        [JsonProperty("detailed")]
        public bool Detailed { get; set; }
        
        /// <summary>
        /// This rule has no Ignore setting, so under default settings an unset rule is written as
        /// null.
        /// </summary>
        [JsonProperty("groups")]
        public IncludeExcludeRule<string> Groups { get; set; }

        /// <summary>
        /// Добавляем в запрос еще отчестко. На стороне сервера он опциональный. Если нет, то 15 отчесток
        /// По-умолчанию стоит 15 как в старом клиенте
        /// </summary>
        [JsonProperty("similarity")]
        public double Similarity { get; set; } = 15;
    }
}
