using System;
using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос на поиск контрольных списков
	/// </summary>
	public class GetEventsRequest
	{
		/// <summary>
		/// Начало интервала
		/// </summary>
		public IReadOnlyList<string> Ids {get;}

		/// <summary>
		/// Загружать фотографии
		/// </summary>
		public bool WithImages {get;}

		/// <summary>
		/// Ids must not be null, while an empty list is accepted.
		/// </summary>
		public GetEventsRequest(IReadOnlyList<string> ids, bool withImages)
		{
			// The list is stored by reference, so later changes by the caller show up in the
			// request.
			Ids = ids ?? throw new ArgumentNullException(nameof(ids));
			WithImages = withImages;
		}
	}
}
