using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Ответ от сервера о появлениях объекта
	/// </summary>
	public class GroupListResponse
	{
		/// <summary>
		/// Появления
		/// </summary>
		public IReadOnlyList<GroupList> Groups { get; set; }
	}
}
