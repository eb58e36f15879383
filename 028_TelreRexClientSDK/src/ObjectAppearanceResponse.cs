using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Поиск появлений людей
	/// </summary>
	public class ObjectAppearanceResponse
	{
		/// <summary>
		/// Появления
		/// </summary>
		public IReadOnlyList<ObjectAppearance> Appearances { get; set; }
	}
}
