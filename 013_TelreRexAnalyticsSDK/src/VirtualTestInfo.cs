namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Информация о тесте
	/// </summary>
	public class VirtualTestInfo
	{
		/// <summary>
		/// Идентификатор
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// Описание
		/// </summary>
		public string Description { get; }

		/// <summary>
		/// Количество кадров в секунду
		/// </summary>
		public int FPS { get; }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <param name="description">Описание. Если null или пустое то будет использован идентификатор</param>
		/// <param name="fps">Скорость отправки сцен</param>
		public VirtualTestInfo(string id, string description, int fps)
		{
			// The id is not checked and may be null.
			Id = id;
			// When the description is null or empty, the id is used instead. For example, ("t1",
			// "", 25) gives the description "t1".
			Description = string.IsNullOrEmpty(description) ? id : description;
			// The fps value is stored unchecked, so zero or negative values are kept.
			FPS = fps;
		}
	}
}
