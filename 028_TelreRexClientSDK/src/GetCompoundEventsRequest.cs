using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос к чату для получения события
	/// </summary>
	public class GetCompoundEventsRequest :BaseRequest
	{
		/// <summary>
		/// Ids are handled by BaseRequest, and this type adds no members of its own.
		/// </summary>
		public GetCompoundEventsRequest(IReadOnlyList<string> ids) : base(ids)
		{
		}
	}

	/// <summary>
	/// Результат от чата с идентификаторами найденных событий 
	/// </summary>
	public class FindCompoundEventsResponse : BaseRequest
	{
		/// <summary>
		/// This response reuses BaseRequest only to carry the list of found ids.
		/// </summary>
		public FindCompoundEventsResponse(IReadOnlyList<string> ids) : base(ids)
		{
		}
	}
}
