using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Ответ от сервера о идентификаторах появлений объекта
	/// </summary>
	public class ObjectAppearanceIdResponse
	{
		/// <summary>
		/// Идентификаторы появлений
		/// </summary>
		public IReadOnlyList<string> Ids { get; set; }
	}
}
