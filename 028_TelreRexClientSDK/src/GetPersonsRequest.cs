namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос на поиск контрольных списков
	/// </summary>
	public class GetPersonsRequest
	{
		/// <summary>
		/// Загружать фотографии
		/// </summary>
		public bool WithPhoto { get; }

		/// <summary>
		/// Properties are get-only, so the flag is fixed when the request is built.
		/// </summary>
		public GetPersonsRequest(bool withPhoto)
		{
			WithPhoto = withPhoto;
		}
	}
}
