using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Every property is omitted from the JSON when it holds its default value. An unset filter
	/// therefore never reaches the request body, not even as null.
	/// </summary>
	public class FindAutoAlarmEventsRequest
	{
		/// <summary>
		/// search events with UTC time after utc
		/// </summary>
		[JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DateTime? StartTime { get; set; }

		/// <summary>
		/// search events with UTC time before utc
		/// </summary>
		[JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DateTime? EndTime { get; set; }

		/// <summary>
		/// Sort by UTC time descending (true) or ascending (false/null/absent). By default "false"
		/// </summary>
		[JsonProperty("descending", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool? OrderByDescending { get; set; }

		/// <summary>
		/// limit the number of results from above
		/// </summary>
		[JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int? Count { get; set; }

		/// <summary>
		/// filtering events by condition. If null, not used
		/// </summary>
		[JsonProperty("conditionId", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public IReadOnlyList<string> ConditionsIds { get; set; }

		/// <summary>
		/// filtering events by auto id. If null, not used
		/// </summary>
		[JsonProperty("autoId", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public IReadOnlyList<string> AutoIds { get; set; }
	}

	public class GetAutoAlarmEventsResponse
	{
		/// <summary>
		/// Events has no DefaultValueHandling, so it is read and written as null when absent
		/// instead of being dropped.
		/// </summary>
		[JsonProperty("events")]
		public IReadOnlyList<AutoAlarmEvent> Events { get; set; }
	}

	/// <summary>
	/// Marker is always written, even when it is null.
	/// </summary>
	public class GetSourceUniqueMarkerResponse
	{
		[JsonProperty("marker")]
		public string Marker { get; set; }
	}

	/// <summary>
	/// This request adds no members of its own. It takes its whole shape from
	/// GetAlarmEventsRequestBase.
	/// </summary>
	public class GetGestureConditionEventsRequest : GetAlarmEventsRequestBase { }

	public class GetGestureConditionEventsResponse
	{
		[JsonProperty("events")]
		public IReadOnlyList<GestureConditionEvent> Events { get; set; }
	}

	/// <summary>
	/// This mirrors FindAutoAlarmEventsRequest but has no sort order and no auto id filter.
	/// Defaults are dropped from the JSON in the same way.
	/// </summary>
	public class FindGestureConditionEventsRequest
	{
		/// <summary>
		/// search events with UTC time after utc
		/// </summary>
		[JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DateTime? StartTime { get; set; }

		/// <summary>
		/// search events with UTC time before utc
		/// </summary>
		[JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DateTime? EndTime { get; set; }

		/// <summary>
		/// filtering events by condition. If null, not used
		/// </summary>
		[JsonProperty("conditionId", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public IReadOnlyList<string> ConditionsIds { get; set; }

		/// <summary>
		/// limit the number of results from above
		/// </summary>
		[JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int? Count { get; set; }
	}

	/// <summary>
	/// AreaFilter may be null. In that case it is left out of the JSON and no area filtering is
	/// requested.
	/// </summary>
	public class FindChannelFilter
	{
		[JsonProperty("marker", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Marker { get; set; }

		[JsonProperty("areaFilter", DefaultValueHandling = DefaultValueHandling.Ignore)]
		[CanBeNull]
		public AreaFilter AreaFilter { get; set; }
	}

	public class AreaFilter
	{
		[JsonProperty("area", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Polygon Area { get; set; }

		/// <summary>
		/// AreaMode is not nullable, so DefaultValueHandling.Ignore drops it whenever it holds the
		/// enum's default value. The receiver then sees no mode at all, rather than that default.
		/// </summary>
		[JsonProperty("mode", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public AreaMode AreaMode { get; set; }
	}

    public class GestureCondition : AlarmConditionDescription
    {
        /// <summary>
        /// The request is stored as given, with no null check, and is never replaced afterwards.
        /// </summary>
        public GestureCondition(string id, string name, string description, GestureConditionRequest request) : base(id, name, description)
            => Request = request;

        public GestureConditionRequest Request { get; }

        /// <summary>
        /// Gesture and the other forwarding members below read through Request on every access. If
        /// Request is null, each of them throws NullReferenceException.
        /// </summary>
        public PersonGesture Gesture => Request.Gesture;

        public IReadOnlyList<PersonGroup> PersonGroups => Request.PersonGroups;
        public IReadOnlyList<ChannelsGroup> ChannelGroups => Request.ChannelGroups;
        public TimeSpan ReactionTime => Request.ReactionTime;

        public bool IsDeleted => Request.IsDeleted;

        /// <summary>
        /// The id is the all-zero Guid string, so a condition built here carries no real identifier
        /// of its own. Use the constructor when the id is already known.
        /// </summary>
        public static GestureCondition Create(string name, string description, GestureConditionRequest request) =>
            new GestureCondition(Guid.Empty.ToString(), name, description, request);
    }

    /// <summary>
    /// This type is immutable once built, because every property is get-only and set only by this
    /// constructor. The two lists are kept as references, not copied.
    /// </summary>
    public class GestureConditionRequest
    {
        public GestureConditionRequest(PersonGesture gesture, IReadOnlyList<PersonGroup> personGroups, IReadOnlyList<ChannelsGroup> channelGroups, TimeSpan reactionTime, bool isDeleted)
        {
            Gesture = gesture;
            PersonGroups = personGroups;
            ChannelGroups = channelGroups;
            ReactionTime = reactionTime;
            IsDeleted = isDeleted;
        }

        public PersonGesture Gesture { get; }

        public IReadOnlyList<PersonGroup> PersonGroups { get; }
        public IReadOnlyList<ChannelsGroup> ChannelGroups { get; }
        public TimeSpan ReactionTime { get; }
        public bool IsDeleted { get; }
    }

    /// <summary>
    /// Запрос статистики для генерации тепловой карты
    /// </summary>
    public class HeatMapReportRequest
	{
		/// <summary>
		/// Идентификатор канала для наблюдения
		/// </summary>
		[JsonProperty(Required = Required.Always)]
		public string ChannelID { get; set; }
		/// <summary>
		/// Дата начала отрезка времени наблюдаемого периода
		/// </summary>
		public DateTime StartDate { get; set; }
		/// <summary>
		/// Дата окончания отрезка времени наблюдаемого периода
		/// </summary>
		public DateTime EndDate { get; set; }
		/// <summary>
		/// Длительность временного интервала для наблюдения
		/// </summary>
		public TimeSpan Period { get; set; }
		/// <summary>
		/// Относительное время начала события за день
		/// </summary>
		public TimeSpan StartTimeOfDay { get; set; }
		/// <summary>
		/// Относительное время окончания события за день
		/// </summary>
		public TimeSpan EndTimeOfDay { get; set; }
		/// <summary>
		/// Фильтр дней недели за наблюдаемый отрезок времени
		/// </summary>
		public DaysOfWeek DaysOfWeek { get; set; }
	}

	/// <summary>
	/// Отчетные данные в интервале
	/// </summary>
	public class HeatMapIntervalReport
	{
		/// <summary>
		/// Дата начала отрезка времени наблюдаемого периода
		/// </summary>
		public DateTime StartDateTime { get; set; }
		/// <summary>
		/// Дата окончания отрезка времени наблюдаемого периода
		/// </summary>
		public DateTime EndDateTime { get; set; }
		/// <summary>
		/// Интервал пропущен согласно фильтру дней недели или интервалов
		/// </summary>
		public bool IgnoredByRequest { get; set; }
		/// <summary>
		/// Метка, что в наблюдаемом отрезке времени нет данных
		/// </summary>
		public bool IsNoData { get; set; }
		/// <summary>
		/// Рассчитанная продолжительность интервала
		/// </summary>
		/// <remarks>Разность между началом и концом интервала</remarks>
		[JsonIgnore]
		public TimeSpan Duration => EndDateTime - StartDateTime;
		/// <summary>
		/// Данные
		/// </summary>
		public IntensityMatrix IntensityMatrix { get; set; }
	}

	/// <summary>
	/// Результат отчета для построения тепловой карты
	/// </summary>
	public class HeatMapReport
	{
		/// <summary>
		/// Запрос
		/// </summary>
		/// <remarks>В том числе фильтр для дней недели</remarks>
		public HeatMapReportRequest Request { get; set; }
		/// <summary>
		/// Отчеты по интервалам
		/// </summary>
		public List<HeatMapIntervalReport> Results { get; set; }
	}

	/// <summary>
	/// Данные в виде двухмерного массива
	/// </summary>
	public class IntensityMatrix
	{
		/// <summary>
		/// Безопасный вариант создания матрицы
		/// </summary>
		/// <returns>Матрицу с данными (0, 0), где Data - пустой массив</returns>
		public static IntensityMatrix Empty() { return Empty(0, 0); }
		/// <summary>
		/// Безопасный вариант создания матрицы
		/// </summary>
		/// <param name="width">Ширина-X матрицы</param>
		/// <param name="height">Высота-Y матрицы</param>
		/// <returns>Матрицу с данными (width, height), где Data - не NULL, 
		/// но содержит нулевые значения с типом float</returns>
		public static IntensityMatrix Empty(int width, int height)
		{
			// Width * Height is int arithmetic, so a large pair can overflow, and a negative size
			// throws when the array is allocated. For example, Empty(4, 3) gives 12 zero floats,
			// and the cell x = 1, y = 2 sits at offset 2 * 4 + 1 = 9.
			return new IntensityMatrix { Data = new float[width * height], Height = height, Width = width };
		}
		/// <summary>
		/// Данные представлены в виде float, построчно.
		/// </summary>
		/// <remarks>Для преобразования координат x, y в смещение используется формула:
		/// int offset = y * Width + x;
		/// float val = Data[offset];
		/// </remarks>
		[JsonConverter(typeof(JsonConverters.DeflateFloatArrayConverter))]
		public float[] Data { get; set; }
		/// <summary>
		/// Ширина матрицы x
		/// </summary>
		public int Width { get; set; }
		/// <summary>
		/// Высота матрицы y
		/// </summary>
		public int Height { get; set; }
	}
}
