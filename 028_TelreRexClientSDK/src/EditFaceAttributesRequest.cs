namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос на выдачу последних событий сделанных объектов
	/// </summary>
	public class EditFaceAttributesRequest
	{
		/// <summary>
		/// TraceID события которое нужно исправить
		/// </summary>
		public string TraceID { get; set; }

		/// <summary>
		/// Маска на лице
		/// </summary>
		public bool? HasMask { get; set; }

		/// <summary>
		/// Пол лица
		/// </summary>
		public Gender? Gender { get; set; }

		/// <summary>
		/// Эмоции лица
		/// </summary>
		public Emotion? Emotion { get; set; }

		/// <summary>
		/// Возраст лица
		/// </summary>
		public float? Age { get; set; }

		/// <summary>
		/// True when at least one attribute is set, which lets a request with no changes be found
		/// and skipped.
		/// </summary>
		public bool HasValue => HasMask.HasValue || Gender.HasValue || Age.HasValue || Emotion.HasValue;
	}
}
