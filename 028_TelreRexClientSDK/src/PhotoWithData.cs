namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Фотографий для отображения в таблице бесед
	/// </summary>
	public class PhotoWithData
	{
		/// <summary>
		/// Кадр с лицом
		/// </summary>
		public VideoMessage Frame { get; set; }

		/// <summary>
		/// Порог уверенности
		/// </summary>
		public int Confidence { get; set; }
	}
}
